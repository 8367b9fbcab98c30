// Stand-in for the maker's AbControlledAccess library (not available). It changes no Windows setting:
// it writes the executables it was given to the log.
using AbControlledAccess.Services.Interfaces;
using AbLog.Commons.Interfaces;
using System.Collections.Generic;

namespace AbControlledAccess.Services
{
    public class RegistryService : IControlledAccessService
    {
        private readonly IAbLog _log;

        public RegistryService(IAbLog log)
        {
            _log = log;
        }

        public void AllowAccessToControlledFolders(IList<string> executables)
        {
            foreach (var executable in executables)
                _log?.Info($"Controlled folder access requested for {executable}");
        }
    }
}
