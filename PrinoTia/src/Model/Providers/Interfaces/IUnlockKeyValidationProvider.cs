/*
 * Checks an unlock key against a name, returning a yes/no result.
 */
namespace PrinoTia.Model.Providers.Interfaces
{
    public interface IUnlockKeyValidationProvider
    {
        bool ValidateUnlockKey(string name, string key);
    }
}
