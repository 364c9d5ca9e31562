namespace MobileUI
{
    /// <summary>
    /// Which keys of the on-screen keyboard can be typed.
    /// </summary>
    public enum KeyboardMode
    {
        /// <summary>Letters, digits and space.</summary>
        Alpha,
        /// <summary>Letters, digits, space and . - _ @</summary>
        AlphaNumeric,
        /// <summary>Digits, . and -</summary>
        Numeric,
        /// <summary>Digits and .</summary>
        IPAddress,
        /// <summary>Every key.</summary>
        Symbolic
    }
}
