/*
 * Accepts keyboard input as a chip barcode only if the trimmed text is exactly ten characters,
 * each '0' to '9'. For example, " 0123456789 " passes, while "01234a6789" fails with the
 * digits-only message. On failure, errorString says why, and warningString is always null.
 */
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Checks a chip barcode typed on the keyboard: 10 digits, surrounding spaces ignored.
    /// </summary>
    public class BarcodeValidator : IKeyboardValidator
    {
        public bool Validate(string text, out string errorString, out string warningString)
        {
            errorString = null;
            warningString = null;
            text = text.Trim();
            if (text.Length != 10)
            {
                errorString = "The barcode must have 10 digits";
                return false;
            }
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    errorString = "The barcode must contain digits only";
                    return false;
                }
            }
            return true;
        }
    }
}
