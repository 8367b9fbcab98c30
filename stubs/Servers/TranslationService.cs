// Stand-in for the translation service that 006's TranslationApiAccess calls (POST translate with
// the form field "text"). It translates nothing: it answers the text it got, in the service's JSON
// shape {meta:{status,errorMessage}, data:{translatedText}}.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Text.Json;

namespace Servers
{
    /// <summary>
    /// Maps the translation service's route: POST translate.
    /// </summary>
    public static class TranslationService
    {
        public static void Map(WebApplication app)
        {
            // The outcome is told in meta.status; the HTTP status stays 200 as the client ignores it.
            app.MapPost("/translate", async (HttpRequest request) =>
            {
                var text = request.HasFormContentType ? (await request.ReadFormAsync())["text"].ToString() : string.Empty;
                var reply = text.Length == 0
                    ? new { meta = new { status = 400, errorMessage = "No text given." }, data = new { translatedText = (string)null } }
                    : new { meta = new { status = 200, errorMessage = (string)null }, data = new { translatedText = text } };

                return Results.Json(reply, new JsonSerializerOptions());
            });
        }
    }
}
