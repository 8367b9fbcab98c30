/*
 * SerialOnlineCheck must return false when the serial service on a RunningStubServer refuses the
 * serial.
 */
using MinoDor.Model.LanvenexRegistration;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.MinoDor
{
    public class LanvenexRegistrationTests
    {
        [Fact]
        public async Task SerialOnlineCheckIsRefusedByTheSerialService()
        {
            // This server is created for this test alone and disposed at its end. The static host
            // is pointed at it before the check.
            using var server = new RunningStubServer();
            LanvenexRegistration.RemoteSerialHost = server.Address;

            Assert.False(await LanvenexRegistration.SerialOnlineCheck("HackCheck", "abcd-efgh-jklm", "user@example.com"));
        }
    }
}
