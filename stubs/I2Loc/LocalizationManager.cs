// Stand-in for I2 Localization's manager (I2.Loc.LocalizationManager): looks terms up in Resources/I2Languages, else returns the term.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Terms come from a JSON text asset in Resources, mapping language to term to text, unlike I2
    /// Localization, which loads them from a LanguageSource asset.
    /// </summary>
    public static class LocalizationManager
    {
        private static Dictionary<string, Dictionary<string, string>> _languages;
        private static string _currentLanguage;

        /// <summary>
        /// Until set, the first language in the data file.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return _currentLanguage ?? Languages.Keys.FirstOrDefault(); }
            set { _currentLanguage = value; }
        }

        public static string GetTranslation(string term)
        {
            var language = CurrentLanguage;
            if (language != null
                && Languages.TryGetValue(language, out var terms)
                && terms.TryGetValue(term, out var translation))
                return translation;

            return term;
        }

        private static Dictionary<string, Dictionary<string, string>> Languages
        {
            get
            {
                if (_languages == null)
                {
                    var text = Resources.Load<TextAsset>("I2Languages")?.text;
                    _languages = text == null
                        ? new Dictionary<string, Dictionary<string, string>>()
                        : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(text);
                }

                return _languages;
            }
        }
    }
}
