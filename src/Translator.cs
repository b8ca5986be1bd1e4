using System.Text.Json;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Supplies the UI texts in the selected language. The texts come from translation.json in
    /// the program folder, laid out as { "key": { "en": "...", "de": "..." }, ... }.
    /// </summary>
    public class Translator
    {
        /// <summary>
        /// Texts by key, then by language code.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _texts;

        /// <summary>
        /// Path of the translation file, named in the log when a text is missing.
        /// </summary>
        private readonly string _path;

        /// <summary>
        /// Keys already logged as missing, so each one is logged only once.
        /// </summary>
        private readonly HashSet<string> _loggedMissingKeys = new HashSet<string>();

        /// <summary>
        /// Reads the translation file. A missing or broken file leaves the table empty, and every
        /// Translate call then returns its key and logs it as missing. Form1 creates the translator
        /// before LogHelper.SetupLogger runs, so the read error itself does not reach the log file.
        /// </summary>
        /// <param name="path">Full path of translation.json.</param>
        public Translator(string path)
        {
            _path = path;

            try
            {
                _texts = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "Translator: Error reading " + path);
            }

            if (_texts == null)
            {
                _texts = new Dictionary<string, Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// Language code of the returned texts: "en" (default) or "de".
        /// </summary>
        public string Language { get; set; } = "en";

        /// <summary>
        /// Returns the text for key in the current language. A key or language without a text
        /// returns the key itself and is logged once.
        /// </summary>
        /// <param name="key">The translation key.</param>
        /// <returns>The translated text, or the key when no text exists.</returns>
        public string Translate(string key)
        {
            if (_texts.TryGetValue(key, out var texts) && texts.TryGetValue(Language, out var text))
            {
                return text;
            }

            if (_loggedMissingKeys.Add(Language + "|" + key))
            {
                LogHelper.Logger.Error("Translate: No '" + Language + "' text for key '" + key + "' in " + _path);
            }

            return key;
        }
    }
}
