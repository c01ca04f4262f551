// Replacement for the localization library (SmartLocalization): loads the texts of a language from its file,
// Languages/<code>.txt beside the program, in key=value lines.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
    }

    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        private static readonly string folder = Path.Combine(System.AppContext.BaseDirectory, "Languages");
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        // The system's language when a file for it exists, else null.
        public SmartCultureInfo GetSupportedSystemLanguage()
        {
            string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return File.Exists(Path.Combine(folder, code + ".txt")) ? new SmartCultureInfo(code) : null;
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo) { ChangeLanguage(cultureInfo.languageCode); }

        public void ChangeLanguage(string languageCode)
        {
            texts.Clear();
            foreach (string line in File.ReadAllLines(Path.Combine(folder, languageCode + ".txt")))
            {
                int equals = line.IndexOf('=');
                if (equals > 0) texts[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
        }

        public string GetTextValue(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
