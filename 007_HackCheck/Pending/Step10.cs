// Until step 10: the password generator's types that HackCheck's code calls and step 10 writes
// (PasswordGeneratorOptions, CharacterClasses, PasswordGenerator), declared without the generator
// so that the program builds and starts. Step 10 deletes this file.
using System;
using System.Collections.Generic;

namespace HackCheck.Model.Password
{
    public class PasswordGeneratorOptions
    {
        public int Length { get; set; } = 16;
        public CharacterClass ValidCharacters { get; set; } = CharacterClass.UpperCase | CharacterClass.LowerCase | CharacterClass.Digits;
        public List<CharacterClass> RequiredCharacterClasses { get; set; } = new List<CharacterClass>();
        public bool AllowCharacterRepetition { get; set; } = true;
        public bool ExcludeLookAlikes { get; set; }

        public static PasswordGeneratorOptions Default() => new PasswordGeneratorOptions();
    }

    public static class CharacterClasses
    {
        public const CharacterClass Special = CharacterClass.OtherSpecial;
    }

    public static class PasswordGenerator
    {
        public static string Generate(PasswordGeneratorOptions options)
        {
            throw new NotSupportedException("The password generator comes with step 10.");
        }
    }
}
