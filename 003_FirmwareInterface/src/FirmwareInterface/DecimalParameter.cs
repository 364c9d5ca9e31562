/*
 * Wraps a decimal as a message parameter written as 'd' and its value. The invariant culture keeps
 * '.' as the decimal point under any locale, so 0.45 becomes "d0.45".
 */
using System.Globalization;

namespace FirmwareInterface
{
    public class DecimalParameter : Parameter
    {
        private decimal value;

        public DecimalParameter(decimal value)
        {
            this.value = value;
        }

        public decimal Value
        {
            get { return value; }
        }

        public override char TypeMarker
        {
            get { return 'd'; }
        }

        protected override string ValueText
        {
            get { return value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
