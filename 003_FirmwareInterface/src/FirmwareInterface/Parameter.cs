using System;
using System.Globalization;

namespace FirmwareInterface
{
    /// <summary>
    /// Common base of the typed message parameters. On the wire a parameter is its type marker
    /// ('i', 'd' or 'c') followed by its value.
    /// </summary>
    public abstract class Parameter
    {
        public const int MaxLength = 24;

        public abstract char TypeMarker { get; }

        protected abstract string ValueText { get; }

        public override string ToString()
        {
            return TypeMarker + ValueText;
        }

        /// <summary>
        /// Reads one parameter from its wire text; returns null and the error code when the text
        /// is not a valid parameter.
        /// </summary>
        public static Parameter Parse(string text, out MessageErrorCodes errorCode)
        {
            errorCode = MessageErrorCodes.None;
            if (text.Length == 0)
            {
                errorCode = MessageErrorCodes.ParameterMissing;
                return null;
            }
            if (text.Length > MaxLength)
            {
                errorCode = MessageErrorCodes.ParameterTooLong;
                return null;
            }
            if (text.Length == 1 || !Char.IsLetter(text[0]))
            {
                errorCode = MessageErrorCodes.MissingParameterType;
                return null;
            }
            string value = text.Substring(1);
            switch (text[0])
            {
                case 'i':
                    int i;
                    if (Int32.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                        return new IntParameter(i);
                    break;
                case 'd':
                    decimal d;
                    if (Decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                        return new DecimalParameter(d);
                    break;
                case 'c':
                    if (value.Length == 1)
                        return new CharParameter(value[0]);
                    break;
                default:
                    errorCode = MessageErrorCodes.UnknownParameterType;
                    return null;
            }
            errorCode = MessageErrorCodes.InvalidParameterFormat;
            return null;
        }
    }
}
