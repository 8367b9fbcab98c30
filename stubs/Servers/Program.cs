// Stand-in for the remote services that the program talks to. One small ASP.NET Core program serves
// them all; start it with `dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5099`, or
// in-process through StubServer.Create.
using Servers;

var app = StubServer.Create(args);
app.Run();
