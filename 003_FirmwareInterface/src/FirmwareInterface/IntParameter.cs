/*
 * Wraps an int as a message parameter written as 'i' and its value in invariant culture, so 34
 * becomes "i34". Parameter.Parse reads that text back into an IntParameter.
 */
using System.Globalization;

namespace FirmwareInterface
{
    public class IntParameter : Parameter
    {
        private int value;

        public IntParameter(int value)
        {
            this.value = value;
        }

        public int Value
        {
            get { return value; }
        }

        public override char TypeMarker
        {
            get { return 'i'; }
        }

        protected override string ValueText
        {
            get { return value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
