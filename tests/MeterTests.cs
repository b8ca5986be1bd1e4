/*
 * Checks Meter's model and location tables. Each model from GetAllModels is set on a fresh Meter,
 * and its numeric code and SolarSupport flag are read back. Each location key is translated into
 * English and German, mapped back through the condition pairs read out of Form1.MenuHandlers.cs,
 * and looked up with GetLocationValue. Both lookups return a bool and write the code into a ref
 * argument.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    public class MeterTests
    {
        [Fact]
        public void EachModelSendsItsOwnMeterCodeAndOnlyBidirectionalModelsServeSolar()
        {
            // Codes and flags are collected in GetAllModels order, so the asserts below also fix
            // that order: the first model must give code 0 without solar, the next two codes 1 and
            // 2 with solar.
            var codes = new List<int>();
            var solar = new List<bool>();
            foreach (string model in new Meter().GetAllModels())
            {
                var meter = new Meter();
                meter.SetValues("127.0.50.20", "502", model, "Grid");
                // -1 is never an expected code, so the assert fails if a lookup returns true
                // without writing one.
                int code = -1;
                Assert.True(meter.GetModelValue(meter.Model, ref code));
                codes.Add(code);
                solar.Add(meter.SolarSupport);
            }

            // 3 is what DLM sends for "no external meter", so no model may use it.
            Assert.Equal(new[] { 0, 1, 2 }, codes);
            Assert.Equal(new[] { false, true, true }, solar);

            // An unknown model must return false and leave the ref value at 7.
            int unchanged = 7;
            Assert.False(new Meter().GetModelValue("no such model", ref unchanged));
            Assert.Equal(7, unchanged);
        }

        /// <summary>
        /// The manual search offers the translated locations, maps the chosen text back with the
        /// pairs written in Form1.MenuHandlers.cs and stores that; DLM and solar DLM send its code.
        /// </summary>
        [Fact]
        public void EachOfferedLocationMapsBackToItsWallboxCodeInBothLanguages()
        {
            string handler = File.ReadAllText(Path.Combine(StandIn.RepositoryFolder(), "src", "Form1.MenuHandlers.cs"));
            var storedByShownText = new Dictionary<string, string>();
            // The pattern matches lines of the form (inputLocation == "X") || (inputLocation ==
            // "Y")) inputLocation = "Z". Groups 1 and 2 are the two shown texts and group 3 is the
            // stored value, so both shown texts map to Z.
            foreach (Match pair in Regex.Matches(handler, "\\(inputLocation == \"([^\"]+)\"\\) \\|\\| \\(inputLocation == \"([^\"]+)\"\\)\\)\\s*inputLocation = \"([^\"]+)\""))
            {
                storedByShownText[pair.Groups[1].Value] = pair.Groups[3].Value;
                storedByShownText[pair.Groups[2].Value] = pair.Groups[3].Value;
            }

            var translator = new Translator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "translation.json"));
            string[] keys = new Meter().GetAllLocations();
            // Key index i must round-trip to location code i. For example, the second key, shown
            // in German, mapped back and looked up, must give 1.
            Assert.Equal(3, keys.Length);
            foreach (string language in new[] { "en", "de" })
            {
                translator.Language = language;
                for (int i = 0; i < keys.Length; i++)
                {
                    string shown = translator.Translate(keys[i]);
                    Assert.True(storedByShownText.ContainsKey(shown), language + ": '" + shown + "' is not mapped back");
                    int code = -1;
                    Assert.True(new Meter().GetLocationValue(storedByShownText[shown], ref code));
                    Assert.Equal(i, code);
                }
            }
        }
    }
}
