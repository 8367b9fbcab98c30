// Stand-in for the maker's AbLanguage library (not available). It serves the English texts of the
// one plain data file that ships with the program (Texts.txt beside the program, "key=text" lines).
using AbLanguage.Interface;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AbLanguage
{
    public class Language : ILanguage
    {
        public const string TextFileName = "Texts.txt";

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public event Action<LanguageMeta> LanguageChanged;

        public LanguageMeta SelectedLanguage { get; private set; }

        /// <summary>
        /// The stand-in has English texts only, so every language code selects English.
        /// </summary>
        public Language(string selectedLanguageCode = null, IAbLog logger = null)
        {
            SelectedLanguage = new LanguageMeta { CultureInfo = CultureInfo.GetCultureInfo("en-US"), LanguageName = "English" };

            var path = Path.Combine(AppContext.BaseDirectory, TextFileName);
            if (!File.Exists(path))
            {
                logger?.Warn("Text file not found: " + path);
                return;
            }

            foreach (var line in File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (separator > 0 && !line.StartsWith("#"))
                    _texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }

        /// <summary>
        /// A key without a text comes back as the key.
        /// </summary>
        public string GetTranslation(string key)
        {
            return key != null && _texts.TryGetValue(key, out var text) ? text : key;
        }

        public string GetTranslation(string module, string key)
        {
            return GetTranslation(key);
        }
    }
}
