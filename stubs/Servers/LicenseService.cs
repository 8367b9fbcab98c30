// Stand-in for the licence server that PrinoTia's RemoteLicenseService calls. It refuses every
// activation and every check (406 Not Acceptable), so no licence passes it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Text.Json;

namespace Servers
{
    /// <summary>
    /// Maps the licence server's routes: GET licenses/activate and GET licenses/check.
    /// </summary>
    public static class LicenseService
    {
        public static void Map(WebApplication app)
        {
            // The client reads the body with the default, case-sensitive names.
            var refusal = Results.Json(new { RemainingRunTime = 0, Message = "The licence is not accepted." }, new JsonSerializerOptions(), statusCode: StatusCodes.Status406NotAcceptable);

            app.MapGet("/licenses/activate", () => refusal);
            app.MapGet("/licenses/check", () => refusal);
        }
    }
}
