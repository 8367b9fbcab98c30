// Stand-in for the Lanvenex serial service that MinoDor's LanvenexRegistration.SerialOnlineCheck
// calls. It refuses every serial, so no Lanvenex edition is unlocked through it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    /// <summary>
    /// Maps the Lanvenex serial service's route: POST serials/check.
    /// </summary>
    public static class LanvenexService
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/serials/check", () => Results.Json(new { valid = false }));
        }
    }
}
