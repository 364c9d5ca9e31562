/*
 * Turns an SI unit and prefix into the suffix shown after a value, by joining a prefix text and a
 * unit text.
 */
namespace GardeMex
{
    /// <summary>
    /// The text shown after a value, e.g. "°C".
    /// </summary>
    public class UnitHelper
    {
        public static string ToString(SIUnits unit, SIPrefixes prefix)
        {
            string prefixText = "";
            string unitText = "";
            switch (prefix)
            {
                case SIPrefixes.NONE:
                    prefixText = "";
                    break;
            }
            // A unit or prefix without a case adds nothing. For example, DEGREES_CELCIUS with NONE
            // gives "" plus "°C".
            switch (unit)
            {
                case SIUnits.DEGREES_CELCIUS:
                    unitText = "\u00B0C";
                    break;
            }
            return prefixText + unitText;
        }
    }
}
