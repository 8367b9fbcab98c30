// Stand-in for the maker's AbControlledAccess library (not available): the contract of the service that
// lets executables write to the folders under Windows' controlled folder access.
using System.Collections.Generic;

namespace AbControlledAccess.Services.Interfaces
{
    public interface IControlledAccessService
    {
        void AllowAccessToControlledFolders(IList<string> executables);
    }
}
