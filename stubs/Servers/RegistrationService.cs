// Stand-in for the registration server (newsletter sign-in with a double opt-in link) that PrinoTia's
// RemoteRegistrationService calls. A link request for an address is answered Created; from then on
// the address counts as confirmed in the newsletter. The addresses are kept in memory only.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Concurrent;

namespace Servers
{
    /// <summary>
    /// Maps the registration server's routes: POST newsletter/activationlink and GET newsletter/status.
    /// </summary>
    public static class RegistrationService
    {
        public static void Map(WebApplication app)
        {
            var linkRequested = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            app.MapPost("/newsletter/activationlink", async (HttpRequest request) =>
            {
                var email = (await request.ReadFormAsync())["email"].ToString().Trim();
                if (email.Length == 0)
                    return Results.StatusCode(StatusCodes.Status400BadRequest);

                linkRequested[email] = true;
                return Results.Json(new { data = new { email } }, statusCode: StatusCodes.Status201Created);
            });

            app.MapGet("/newsletter/status", ([FromQuery] string email) =>
                linkRequested.ContainsKey(email.Trim())
                    ? Results.Ok()
                    : Results.NotFound());
        }
    }
}
