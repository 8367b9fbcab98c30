using AccountAlarm.TranslationApi;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    /// <summary>
    /// The older version's invitation client (006) against its own host, which can't be reached
    /// from here (a name under .example).
    /// </summary>
    public class InvitationTests
    {
        [Fact]
        public async Task AccessCodeRequestToAServerOutOfReachFails()
        {
            await Assert.ThrowsAsync<HttpRequestException>(() => LanvenexInvitationApi.Instance.RequestAccessCode("jane.doe@mail.example", "123456"));
        }
    }
}
