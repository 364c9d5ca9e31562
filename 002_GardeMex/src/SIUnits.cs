/*
 * Enumerates SI units; DEGREES_CELCIUS is the only value defined.
 */
namespace GardeMex
{
    public enum SIUnits
    {
        DEGREES_CELCIUS
    }
}
