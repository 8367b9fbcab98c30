using AlbeLix.Models.Remote.Models;
using System.Collections.Generic;
using Xunit;

namespace HackCheck.Tests.AlbeLix
{
    public class RemoteEndpointRequestTests
    {
        [Fact]
        public void RequestsWithTheSameRouteAndValuesFindEachOtherInAHashSet()
        {
            var request = new RemoteEndpointRequest("/products/42", new Dictionary<string, string> { { "lang", "en-us" }, { "purpose", "website" } });
            var sameRequest = new RemoteEndpointRequest("/products/42", new Dictionary<string, string> { { "purpose", "website" }, { "lang", "en-us" } });

            Assert.Contains(sameRequest, new HashSet<RemoteEndpointRequest> { request });
        }
    }
}
