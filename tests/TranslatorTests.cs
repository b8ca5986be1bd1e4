/*
 * Checks that translation.json has a non-blank English and German text for every key the program
 * asks for. KeysOfTheProgram collects the keys by scanning each .cs file under src with regular
 * expressions, then adds the meter locations and three charging states. A key counts as missing
 * when Translate returns it unchanged or blank.
 */
using System.IO;
using System.Text.RegularExpressions;
using Wallbox_Verwaltungs_Tool;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    public class TranslatorTests
    {
        /// <summary>
        /// Climbs from the build folder to the first ancestor that holds a src folder and returns
        /// the path of that src folder.
        /// </summary>
        private static string SourceFolder()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "src")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return Path.Combine(folder, "src");
        }

        /// <summary>
        /// The keys the program asks for: every literal Translate("...") key, the menu keys of
        /// ApplyTranslations, the meter locations and the charging states a wallbox reports (the
        /// stand-in's A1, B1 and C2), which the overview translates as they come.
        /// </summary>
        private static IEnumerable<string> KeysOfTheProgram()
        {
            var keys = new HashSet<string>(new Meter().GetAllLocations()) { "A1", "B1", "C2" };
            foreach (string file in Directory.GetFiles(SourceFolder(), "*.cs"))
            {
                string code = File.ReadAllText(file);
                // Only literal keys are found: Translate("key") matches, but a call with a
                // variable or a concatenation does not.
                foreach (Match match in Regex.Matches(code, "Translate\\(\"([^\"]+)\"\\)"))
                {
                    keys.Add(match.Groups[1].Value);
                }
                // Catches arrays declared as string[] keys followed by any word characters, with
                // or without a space before the brackets. The body is taken up to the first
                // closing brace, and every quoted string in it becomes a key.
                foreach (Match array in Regex.Matches(code, "string ?\\[\\] keys\\w* = \\{([^}]*)\\}"))
                {
                    foreach (Match key in Regex.Matches(array.Groups[1].Value, "\"([^\"]+)\""))
                    {
                        keys.Add(key.Groups[1].Value);
                    }
                }
            }
            return keys;
        }

        [Fact]
        public void EveryKeyOfTheProgramHasAnEnglishAndAGermanText()
        {
            var translator = new Translator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "translation.json"));
            List<string> keys = KeysOfTheProgram().ToList();
            // The lower bound makes an empty or broken scan fail here instead of letting the
            // language loop pass with nothing to check.
            Assert.True(keys.Count > 380);

            foreach (string language in new[] { "en", "de" })
            {
                translator.Language = language;
                List<string> missing = keys.Where(key => translator.Translate(key) == key || translator.Translate(key).Trim() == "").ToList();
                Assert.True(missing.Count == 0, language + ": " + string.Join(", ", missing));
            }

            translator.Language = "de";
            Assert.Equal("Datei", translator.Translate("fileMenu"));
            // An unknown key comes back as itself, which is why an unchanged key counts as missing
            // above.
            Assert.Equal("no such key", translator.Translate("no such key"));
        }
    }
}
