using PrinoTia.Model.Providers;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.PrinoTia
{
    public class EmailValidationProviderTests
    {
        // The full check also asks DNS for the domain's mail servers, which this machine can't reach.
        [Theory]
        [InlineData("someone@example.com", true)]
        [InlineData(" ", false)]
        [InlineData("someone.example.com", false)]
        [InlineData("someone@example.c", false)]
        [InlineData("some@one@example.com", false)]
        public async Task FastCheckAppliesTheSyntaxRules(string email, bool valid)
        {
            Assert.Equal(valid, await new EmailValidationProvider(null).IsEmailValid(email, true));
        }
    }
}
