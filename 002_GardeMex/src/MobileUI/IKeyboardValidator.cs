namespace MobileUI
{
    /// <summary>
    /// Checks the keyboard's text when OK is pressed. False keeps the keyboard open and shows
    /// errorString; a warningString is shown without blocking.
    /// </summary>
    public interface IKeyboardValidator
    {
        bool Validate(string text, out string errorString, out string warningString);
    }
}
