// Stand-in for the invitation mail service that HackCheck's LanvenexInvitationApi calls to mail the
// e-mail code of the Lanvenex edition. It sends no mail: it records each request in the server's
// log and answers 200.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Servers
{
    /// <summary>
    /// Maps the invitation service's route: POST invite.php (a form with app, lang, invite_from_name,
    /// invite_to_email and code).
    /// </summary>
    public static class InvitationService
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/invite.php", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var email = form["invite_to_email"].ToString();
                if (email.Length == 0)
                    return Results.StatusCode(StatusCodes.Status400BadRequest);

                app.Logger.LogInformation("Invitation for {Email} with code {Code}", email, form["code"].ToString());
                return Results.Ok();
            });
        }
    }
}
