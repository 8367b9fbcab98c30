// Stand-in for the maker's AbLanguage library (not available): describes one language.
using System.Globalization;

namespace AbLanguage.Model
{
    public class LanguageMeta
    {
        public CultureInfo CultureInfo { get; set; }

        public string LanguageName { get; set; }
    }
}
