using System.Collections.Generic;

namespace HackCheck.Model.Password
{
    /// <summary>
    /// The options of the password generator, stored in the settings.
    /// </summary>
    public class PasswordGeneratorOptions
    {
        public int Length { get; set; }

        /// <summary>
        /// The classes whose characters the password may hold.
        /// </summary>
        public CharacterClass ValidCharacters { get; set; }

        /// <summary>
        /// Each entry asks for at least one character of the classes it combines.
        /// </summary>
        public List<CharacterClass> RequiredCharacterClasses { get; set; } = new List<CharacterClass>();

        public bool AllowCharacterRepetition { get; set; }

        /// <summary>
        /// Leaves out characters that are easily taken for one another, such as O and 0.
        /// </summary>
        public bool ExcludeLookAlikes { get; set; }

        /// <summary>
        /// 16 characters of letters, digits and special characters, with one of each letter case and
        /// a digit required.
        /// </summary>
        public static PasswordGeneratorOptions Default()
        {
            return new PasswordGeneratorOptions
            {
                Length = 16,
                ValidCharacters = CharacterClass.UpperCase | CharacterClass.LowerCase | CharacterClass.Digits
                    | CharacterClass.Minus | CharacterClass.Underscore | CharacterClasses.Special,
                RequiredCharacterClasses = new List<CharacterClass>
                {
                    CharacterClass.LowerCase, CharacterClass.UpperCase, CharacterClass.Digits
                },
                AllowCharacterRepetition = true,
                ExcludeLookAlikes = false
            };
        }
    }
}
