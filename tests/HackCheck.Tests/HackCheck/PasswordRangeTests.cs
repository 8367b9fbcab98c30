using HackCheck.Helper;
using HackCheck.Model.HaveIBeenPwned;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    /// <summary>
    /// The password check's range query, as the check popup makes it, against the breach database's
    /// stand-in (its list holds "password" three times).
    /// </summary>
    [Collection("HackCheck statics")]
    public class PasswordRangeTests : IClassFixture<RunningStubServer>
    {
        public PasswordRangeTests(RunningStubServer server)
        {
            HaveIBeenPwnedApi.RemoteBreachHost = server.Address;
        }

        [Fact]
        public void RangeHoldsTheSuffixOfALeakedPassword()
        {
            var leaked = GeneralHelper.GetPasswordHash("password");
            Assert.Contains(leaked.Substring(5) + ":3", HaveIBeenPwnedApi.GetPasswordsForHash(leaked.Substring(0, 5)));
        }
    }
}
