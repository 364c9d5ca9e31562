/*
 * Enumerates SI prefixes; NONE is the only value defined.
 */
namespace GardeMex
{
    public enum SIPrefixes
    {
        NONE
    }
}
