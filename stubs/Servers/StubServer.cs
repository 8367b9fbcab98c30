// Part of the stand-in for the remote services that the program talks to: it builds the one web
// application that serves the endpoints of every stand-in service, for Program.cs and for the tests.
using Microsoft.AspNetCore.Builder;

namespace Servers
{
    /// <summary>
    /// Builds the web application with the endpoints of every stand-in service.
    /// </summary>
    public static class StubServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            UpdateService.Map(app);
            RegistrationService.Map(app);
            LicenseService.Map(app);
            PricingService.Map(app);
            LanvenexService.Map(app);
            InvitationService.Map(app);
            BreachService.Map(app);
            TranslationService.Map(app);

            return app;
        }
    }
}
