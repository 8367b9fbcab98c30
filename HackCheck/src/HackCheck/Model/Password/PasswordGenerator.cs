using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace HackCheck.Model.Password
{
    /// <summary>
    /// Generates random passwords from the generator's options.
    /// </summary>
    public static class PasswordGenerator
    {
        private const string LookAlikes = "O0oIl1|";

        /// <summary>
        /// The characters of each class.
        /// </summary>
        private static readonly Dictionary<CharacterClass, string> _characters = new Dictionary<CharacterClass, string>
        {
            { CharacterClass.UpperCase, "ABCDEFGHIJKLMNOPQRSTUVWXYZ" },
            { CharacterClass.LowerCase, "abcdefghijklmnopqrstuvwxyz" },
            { CharacterClass.Digits, "0123456789" },
            { CharacterClass.Minus, "-" },
            { CharacterClass.Underscore, "_" },
            { CharacterClass.Space, " " },
            { CharacterClass.Brackets, "()[]{}<>" },
            // The printable characters of Latin-1 Supplement (U+00A1 to U+00FF) without the soft hyphen.
            { CharacterClass.Latin1Suppl, new string(Enumerable.Range(0xA1, 0xFF - 0xA1 + 1).Where(c => c != 0xAD).Select(c => (char)c).ToArray()) },
            { CharacterClass.Wildcards, "*?" },
            { CharacterClass.Slashes, "/\\" },
            { CharacterClass.Quotes, "\"'`" },
            { CharacterClass.Dot, "." },
            { CharacterClass.OtherSpecial, "!#$%&+,:;=@^|~" }
        };

        /// <summary>
        /// Returns a password of options.Length characters of the valid classes, holding a character
        /// of each required entry. Returns an empty string when the options can't be met (no valid
        /// character, too few characters for the length without repetition, or more required
        /// entries than the length).
        /// </summary>
        public static string Generate(PasswordGeneratorOptions options)
        {
            var pool = GetCharacters(options.ValidCharacters, options.ExcludeLookAlikes);
            var required = options.RequiredCharacterClasses ?? new List<CharacterClass>();
            if (options.Length <= 0 || pool.Count == 0 || required.Count > options.Length
                || (!options.AllowCharacterRepetition && pool.Count < options.Length))
                return string.Empty;

            var password = new List<char>();
            foreach (var requiredClasses in required)
            {
                // A required class counts only as far as it is valid.
                var candidates = GetCharacters(requiredClasses & options.ValidCharacters, options.ExcludeLookAlikes);
                if (!AddRandomCharacter(password, candidates, options.AllowCharacterRepetition))
                    return string.Empty;
            }

            while (password.Count < options.Length)
                AddRandomCharacter(password, pool, options.AllowCharacterRepetition);

            // The required characters were put first, so the order is mixed.
            var result = password.ToArray();
            RandomNumberGenerator.Shuffle(result.AsSpan());
            return new string(result);
        }

        private static List<char> GetCharacters(CharacterClass classes, bool excludeLookAlikes)
        {
            return _characters.Where(c => classes.HasFlag(c.Key))
                .SelectMany(c => c.Value)
                .Where(c => !excludeLookAlikes || !LookAlikes.Contains(c))
                .ToList();
        }

        /// <summary>
        /// Adds a random character of candidates, without repetition one that the password does not
        /// hold yet. Returns false when there is none.
        /// </summary>
        private static bool AddRandomCharacter(List<char> password, List<char> candidates, bool allowRepetition)
        {
            var choice = allowRepetition ? candidates : candidates.Except(password).ToList();
            if (choice.Count == 0)
                return false;

            password.Add(choice[RandomNumberGenerator.GetInt32(choice.Count)]);
            return true;
        }
    }
}
