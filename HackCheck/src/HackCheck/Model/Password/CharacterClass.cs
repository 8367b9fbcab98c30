using System;

namespace HackCheck.Model.Password
{
    /// <summary>
    /// Enum for the classes of allowed chars
    /// </summary>
    [Flags]
    public enum CharacterClass
    {
        /// <summary>
        /// Powers of two, so classes combine with '|': UpperCase | Digits = 5.
        /// </summary>
        UpperCase = 1,
        LowerCase = 2,
        Digits = 4,
        Minus = 8,
        Underscore = 16,
        Space = 32,
        Brackets = 64,
        Latin1Suppl = 128,
        Wildcards = 256,
        Slashes = 512,
        Quotes = 1024,
        Dot = 2048,
        OtherSpecial = 4096
    }
}
