// Stand-in for the maker's AbLanguage library (not available): the contract of the program's texts.
namespace AbLanguage.Interface
{
    public interface ILanguage
    {
        string GetTranslation(string key);

        string GetTranslation(string module, string key);
    }
}
