using HackCheck.Helper;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    public class AccountInputTests
    {
        [Theory]
        [InlineData("someone@example.com", true)]
        [InlineData("someone.example.com", false)]
        [InlineData("Someone <someone@example.com>", false)]
        [InlineData("someone@.example.com", false)]
        public void AnEmailAddressMustBeAPlainAddress(string email, bool valid)
        {
            Assert.Equal(valid, GeneralHelper.IsValidEmail(email));
        }

        [Theory]
        [InlineData("12345678", true)]
        [InlineData("+49 12345", false)]
        [InlineData(null, false)]
        public void APhoneNumberNeedsAtLeastEightDigits(string number, bool valid)
        {
            Assert.Equal(valid, GeneralHelper.IsValidTelephoneNumber(number));
        }
    }
}
