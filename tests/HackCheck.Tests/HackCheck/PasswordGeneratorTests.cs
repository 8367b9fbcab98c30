/*
 * PasswordGenerator.Generate is checked with options built by a single helper. The tests cover the
 * length and the required classes over many runs, a password without repeated characters when
 * repetition is off, including the empty result when the length exceeds the characters available,
 * and the leaving out of look-alike characters.
 */
using HackCheck.Model.Password;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    public class PasswordGeneratorTests
    {
        /// <summary>
        /// The required classes come last as params, so a call that names none requires no class.
        /// </summary>
        private static PasswordGeneratorOptions Options(int length, CharacterClass valid, bool repetition = true,
            bool excludeLookAlikes = false, params CharacterClass[] required)
        {
            return new PasswordGeneratorOptions
            {
                Length = length,
                ValidCharacters = valid,
                AllowCharacterRepetition = repetition,
                ExcludeLookAlikes = excludeLookAlikes,
                RequiredCharacterClasses = new List<CharacterClass>(required)
            };
        }

        [Fact]
        public void KeepsTheLengthAndHoldsACharacterOfEachRequiredClass()
        {
            // Few of many characters are required, so a run without the rule would miss one now and then.
            var options = Options(6, CharacterClass.LowerCase | CharacterClass.UpperCase | CharacterClass.Digits | CharacterClasses.Special,
                required: new[] { CharacterClass.UpperCase, CharacterClass.Digits, CharacterClasses.Special });
            // Generation is random, so 200 runs make it likely that a password missing a required
            // class would show up.
            for (int i = 0; i < 200; i++)
            {
                var password = PasswordGenerator.Generate(options);
                Assert.Equal(6, password.Length);
                Assert.Contains(password, char.IsUpper);
                Assert.Contains(password, char.IsDigit);
                // A special character is anything that is neither a letter nor a digit.
                Assert.Contains(password, c => !char.IsLetterOrDigit(c));
            }
        }

        [Fact]
        public void RepeatsNoCharacterWhenRepetitionIsOff()
        {
            // Ten characters drawn without repetition from the ten digits must use each digit
            // once, so the sorted password is the full row from 0 to 9.
            var password = PasswordGenerator.Generate(Options(10, CharacterClass.Digits, repetition: false));
            Assert.Equal("0123456789", string.Concat(password.OrderBy(c => c)));

            // Eleven characters can't be had from ten digits without repeating one.
            Assert.Equal(string.Empty, PasswordGenerator.Generate(Options(11, CharacterClass.Digits, repetition: false)));
        }

        [Fact]
        public void LeavesOutLookAlikesWhenAsked()
        {
            var valid = CharacterClass.LowerCase | CharacterClass.UpperCase | CharacterClass.Digits | CharacterClasses.Special;
            // With 300 characters from all classes, any look-alike that was not left out would
            // almost surely appear.
            var password = PasswordGenerator.Generate(Options(300, valid, excludeLookAlikes: true));
            Assert.Equal(300, password.Length);
            Assert.DoesNotContain(password, c => "O0oIl1|".Contains(c));
        }
    }
}
