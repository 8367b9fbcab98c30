namespace HackCheck.Model.Password
{
    /// <summary>
    /// Combinations of character classes that the generator offers as one choice.
    /// </summary>
    public static class CharacterClasses
    {
        /// <summary>
        /// The special characters behind the generator's "special" choice. Minus, Underscore and
        /// Brackets have choices of their own; Space and Latin1Suppl are not part of it.
        /// </summary>
        public const CharacterClass Special = CharacterClass.Wildcards | CharacterClass.Slashes
            | CharacterClass.Quotes | CharacterClass.Dot | CharacterClass.OtherSpecial;
    }
}
