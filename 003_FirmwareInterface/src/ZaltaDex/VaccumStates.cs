/*
 * Three vacuum states; Undefined is zero, so it is the default value.
 */
namespace ZaltaDex
{
    public enum VaccumStates  { Undefined, On, Off };
}
