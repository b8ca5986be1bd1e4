/*
 * Builds Form1 objects that are never shown, with wallboxes and an optional meter added to the
 * private park configuration. Each test opens a view through its menu handler, sets its controls
 * and presses its buttons through the view's handler. It then reads back what the wallbox holds.
 * Box opens a StandIn on 127.0.50.n from a data file whose reboot keys are emptied. Settings reads
 * every value through a fresh Wallbox, so the checks see what reached the box, not what the form
 * kept.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// Meters, DLM, solar DLM and external input, run through Form1 as its menus and buttons run
    /// them, against wallbox stand-ins on 127.0.50.x.
    /// </summary>
    public class LoadManagementTests
    {
        /// <summary>
        /// The stand-in's data with no reboot keys: a write that asks for a reboot makes
        /// RestSetMultipleParameter show a modal message box, which no test can close.
        /// </summary>
        private static string DataFileWithoutReboot()
        {
            // The data comes from the built output of the WallboxStandIn project, so that project
            // must have been built for Debug and net48.
            string folder = Path.Combine(StandIn.RepositoryFolder(), "stubs", "WallboxStandIn", "bin", "Debug", "net48");
            string data = File.ReadAllText(Path.Combine(folder, "wallbox-data.json"));
            string path = Path.Combine(Path.GetTempPath(), "wallbox-data-no-reboot.json");
            // The regex empties the array whatever it held, e.g. rebootKeys: ["a","b"] becomes
            // rebootKeys: []. Every call rewrites the same temp file.
            File.WriteAllText(path, Regex.Replace(data, "\"rebootKeys\"\\s*:\\s*\\[[^\\]]*\\]", "\"rebootKeys\": []"));
            return path;
        }

        private static StandIn Box(int n)
        {
            var standIn = new StandIn("127.0.50." + n, "500000-05" + n, "secret", DataFileWithoutReboot());
            // A fresh stand-in's first answers can outlast the program's one-second timeout.
            for (int i = 0; i < 5 && !WallboxOf(standIn).SynchronizeJsonData(); i++)
            {
            }
            // The loop stops at the first successful sync or after five tries. Its result is not
            // checked, so a box that never answers shows up in later assertions.
            return standIn;
        }

        private static Wallbox WallboxOf(StandIn standIn)
        {
            // Each call makes a new Wallbox with nothing read yet, so every read goes to the box
            // again.
            return new Wallbox(standIn.Serial, standIn.Ip) { Password = standIn.Password };
        }

        /// <summary>
        /// Every setting of the stand-in as raw JSON text, read through Wallbox.
        /// </summary>
        private static Dictionary<string, string> Settings(StandIn standIn)
        {
            Wallbox wallbox = WallboxOf(standIn);
            Assert.True(wallbox.SynchronizeJsonData());
            var settings = new Dictionary<string, string>();
            foreach (JsonElement group in wallbox.WallboxJsonDoc.RootElement.GetProperty("groups").EnumerateArray())
                foreach (JsonElement subGroup in group.GetProperty("sub_groups").EnumerateArray())
                    foreach (JsonElement field in subGroup.GetProperty("fields").EnumerateArray())
                        if (field.TryGetProperty("value", out JsonElement value))
                            settings[field.GetProperty("key").GetString()] = value.GetRawText();
            return settings;
        }

        private static Form1 FormWith(Meter meter, params StandIn[] standIns)
        {
            var form = new Form1();
            var park = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration");
            foreach (StandIn standIn in standIns)
                park.AddWallboxToList(WallboxOf(standIn));
            if (meter != null)
                park.AddMeterToList(meter);
            return form;
        }

        private static Meter MeterOf(string model, string location)
        {
            var meter = new Meter();
            meter.SetValues("127.0.50.20", "502", model, location);
            return meter;
        }

        /// <summary>
        /// Inside this class this Call hides FormAccess.Call, so every Call here invokes an event
        /// handler with (sender, EventArgs.Empty).
        /// </summary>
        private static void Call(Form1 form, string method, object sender = null)
        {
            typeof(Form1).GetMethod(method, Private).Invoke(form, new[] { sender, EventArgs.Empty });
        }

        private static T Find<T>(Form1 form, string panel, string name) where T : Control
        {
            var main = Field<FlowLayoutPanel>(form, "flowLayoutPanelMain");
            return (T)main.Controls[panel].Controls[name];
        }

        /// <summary>
        /// Presses a control button of the open view and returns the view's message.
        /// </summary>
        private static string Press(Form1 form, string handler, string button, string messageBox)
        {
            var buttons = Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2");
            // LoadWallboxValues and Save go through the same handler, so the pressed button is
            // passed as sender for the handler to tell them apart.
            Call(form, handler, buttons.Controls[button]);
            var messages = Field<FlowLayoutPanel>(form, "flowLayoutPanelControl");
            return messages.Controls[messageBox].Text;
        }

        private static string Translate(Form1 form, string key)
        {
            return Field<Translator>(form, "_translator").Translate(key);
        }

        private static void Write(StandIn standIn, string keyValues)
        {
            // keyValues holds JSON objects with key and value, separated by commas without
            // enclosing brackets. The translator is read from translation.json next to the test
            // assembly.
            Assert.True(WallboxOf(standIn).RestSetMultipleParameter(keyValues, Point.Empty, new Translator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "translation.json"))));
        }

        [Fact]
        public void ManualMeterSearchKeepsOneMeterPerAddressAndDeleteRemovesItByItsListedName()
        {
            // '999.1.1' has only three parts and 999 exceeds 255, and 70000 exceeds 65535, while
            // ports 502 and 5020 both pass.
            Assert.False(Form1.IsValidIpAddress("999.1.1"));
            Assert.False(Form1.IsValidPortNumber("70000"));
            Assert.True(Form1.IsValidIpAddress("127.0.50.20") && Form1.IsValidPortNumber("502") && Form1.IsValidPortNumber("5020"));

            // A model or location typed in that matches no listed one is returned as typed.
            foreach (var box in new[] { new InputBox("", "", new Meter().GetAllModels(), Point.Empty), new InputBox("", "", new Meter().GetAllLocations(), Point.Empty) })
            {
                // The selection is cleared and free text typed. btnOk's OnClick is protected, so
                // it is invoked by reflection, running what a click on OK runs.
                var list = (ComboBox)typeof(InputBox).GetField("cbInput", Private).GetValue(box);
                list.SelectedIndex = -1;
                list.Text = "Hall meter";
                typeof(Control).GetMethod("OnClick", Private).Invoke(typeof(InputBox).GetField("btnOk", Private).GetValue(box), new object[] { EventArgs.Empty });
                Assert.Equal("Hall meter", box.InputText);
                box.Dispose();
            }

            var park = new ChargingParkConfiguration();
            park.AddMeterToList(MeterOf("Modbus TCP meter", "Grid"));
            Meter again = MeterOf("SunSpec meter", "Grid");
            // The SunSpec meter differs from the listed one only in model, yet it counts as
            // listed, and adding it still leaves a single meter.
            Assert.True(park.IsMeterOnList(again));
            park.AddMeterToList(again);
            Assert.Single(park.Meters);

            // Meter > Delete lists the meters by Name and removes the chosen one.
            Assert.True(park.RemoveMeterFromList(park.Meters[0].Name));
            Assert.Empty(park.Meters);
        }

        [Fact]
        public void DlmLoadsFromTheMasterAndSavesTheLimitsAndMeterToItAndTheModeToTheTickedSlave()
        {
            using (StandIn master = Box(2))
            using (StandIn slave = Box(3))
            using (Form1 form = FormWith(MeterOf("SunSpec meter", "External load"), master, slave))
            {
                // Written before loading, so the values the view shows below can only have come
                // from the master.
                Write(master, "{\"key\":\"DlmExternalMeterMainDistLimit_dlm\",\"value\":[60,61,62]},{\"key\":\"DlmDiscoveryNetworkId_dlm\",\"value\":7}");
                Call(form, "dlmToolStripMenuItem_Click");
                Press(form, "PanelDlmControlButtons_Click", "LoadWallboxValues", "textBoxDlm");
                // Phase 2 of [60,61,62] shows as 61.
                Assert.Equal("61", Find<TextBox>(form, "panelDlm", "textBoxMdl2Dlm").Text);
                Assert.Equal("7", Find<TextBox>(form, "panelDlm", "textBoxGroupIdDlm").Text);

                // Only phase 3 is changed: with phases 1 and 2 at 32, Save writes [32,32,30] and
                // [32,32,20].
                Find<TextBox>(form, "panelDlm", "textBoxSd3Dlm").Text = "30";
                Find<TextBox>(form, "panelDlm", "textBoxOsd3Dlm").Text = "20";
                Find<ComboBox>(form, "panelDlm", "comboBoxMcDlm").SelectedItem = "8";
                Find<ComboBox>(form, "panelDlm", "comboBoxMeterDlm").SelectedIndex = 1;
                var slaves = Find<CheckedListBox>(form, "panelDlm", "checkedListBoxWallboxSlaveDlm");
                slaves.SetItemChecked(0, true);
                // SetItemChecked raises ItemCheck but not SelectedIndexChanged, so the view's
                // handler is called by hand.
                Call(form, "PanelDlmCheckedListBox_SelectedIndexChanged", slaves);

                Assert.Equal(Translate(form, "infoMessage1DlmControlButtonsClick"), Press(form, "PanelDlmControlButtons_Click", "Save", "textBoxDlm"));
                Dictionary<string, string> onMaster = Settings(master);
                Assert.Equal("[32,32,30]", onMaster["DlmPhaseLimit_dlm"]);
                Assert.Equal("[32,32,20]", onMaster["DlmOperatorLimit_dlm"]);
                Assert.Equal("[60,61,62]", onMaster["DlmExternalMeterMainDistLimit_dlm"]);
                Assert.Equal("1", onMaster["DlmMode_dlm"]);
                Assert.Equal("2", onMaster["ConfigSecond_meter"]);
                Assert.Equal("1", onMaster["DlmExternalMeterLocation_dlm"]);
                Assert.Equal("\"127.0.50.20\"", onMaster["SecondMeterIPAddress_meter"]);
                // Write never touched the slave, so its network id 7 and minimum current 8 were
                // copied there by Save.
                Dictionary<string, string> onSlave = Settings(slave);
                Assert.Equal("3", onSlave["DlmMode_dlm"]);
                Assert.Equal("7", onSlave["DlmDiscoveryNetworkId_dlm"]);
                Assert.Equal("8", onSlave["DlmMinCurrentRating_dlm"]);
                Assert.Equal("3", onSlave["ConfigSecond_meter"]);
            }
        }

        [Fact]
        public void DlmSaveIsRefusedWithTheViewsMessageWhenALimitBreaksMainSubOperator()
        {
            using (StandIn master = Box(2))
            using (StandIn slave = Box(3))
            using (Form1 form = FormWith(null, master, slave))
            {
                Call(form, "dlmToolStripMenuItem_Click");
                var slaves = Find<CheckedListBox>(form, "panelDlm", "checkedListBoxWallboxSlaveDlm");
                slaves.SetItemChecked(0, true);
                Call(form, "PanelDlmCheckedListBox_SelectedIndexChanged", slaves);
                string refused = Translate(form, "errorMessage1DlmControlButtonsClick");

                // Defaults: main 100, sub 32, operator 32.
                Find<TextBox>(form, "panelDlm", "textBoxOsd1Dlm").Text = "40";
                // Operator limit 40 on phase 1 exceeds the sub limit 32, so Save is refused.
                Assert.Equal(refused, Press(form, "PanelDlmControlButtons_Click", "Save", "textBoxDlm"));
                Find<TextBox>(form, "panelDlm", "textBoxOsd1Dlm").Text = "32";
                // With the operator back at 32, main phase 2 at 20 falls below the sub limit 32
                // and Save is refused again.
                Find<TextBox>(form, "panelDlm", "textBoxMdl2Dlm").Text = "20";
                Assert.Equal(refused, Press(form, "PanelDlmControlButtons_Click", "Save", "textBoxDlm"));

                // Both boxes still hold mode 0, so neither refused Save wrote the mode.
                Assert.Equal("0", Settings(master)["DlmMode_dlm"]);
                Assert.Equal("0", Settings(slave)["DlmMode_dlm"]);
            }
        }

        [Fact]
        public void SolarDlmShowsEachPhaseLoadedFromTheWallboxAndSavesTheModeAndTheSolarMeter()
        {
            using (StandIn wallbox = Box(2))
            using (Form1 form = FormWith(MeterOf("Modbus TCP meter bidirectional", "Renewable production"), wallbox))
            {
                // Three different phase values show that each text box takes its own phase.
                Write(wallbox, "{\"key\":\"DlmExternalMeterMainDistLimit_dlm\",\"value\":[60,50,40]}");
                Call(form, "solarDlmToolStripMenuItem_Click");
                Press(form, "PanelSolarDlmControlButtons_Click", "LoadWallboxValues", "textBoxSolarDlm");
                Assert.Equal(new[] { "60", "50", "40" }, new[] { 1, 2, 3 }.Select(phase => Find<TextBox>(form, "panelSolarDlm", "textBoxMdl" + phase + "SolarDlm").Text));

                Find<ComboBox>(form, "panelSolarDlm", "comboBoxScmSolarDlm").SelectedItem = "PV surplus + grid support";
                Assert.Equal(Translate(form, "infoMessage1SolarDlmControlButtonsClick"), Press(form, "PanelSolarDlmControlButtons_Click", "Save", "textBoxSolarDlm"));
                Dictionary<string, string> settings = Settings(wallbox);
                Assert.Equal("[60,50,40]", settings["DlmExternalMeterMainDistLimit_dlm"]);
                Assert.Equal("3", settings["DlmSolarMode_dlm"]);
                Assert.Equal("1", settings["DlmSlaveEnableSolar_dlm"]);
                Assert.Equal("1", settings["ConfigSecond_meter"]);
                // The meter location is stored here as 2 for Renewable production, where External
                // load in the DLM test gave 1.
                Assert.Equal("2", settings["DlmExternalMeterLocation_dlm"]);
            }
        }

        [Fact]
        public void ExternalInputSavedToTheWallboxLoadsBackTheSameReducedCurrent()
        {
            using (StandIn wallbox = Box(2))
            using (Form1 form = FormWith(null, wallbox))
            {
                Call(form, "externalInputToolStripMenuItem_Click");
                Find<ComboBox>(form, "panelExternalInput", "comboBoxOsExternalInput").SelectedItem = "10";
                Find<ComboBox>(form, "panelExternalInput", "comboBoxEi1pExternalInput").SelectedItem = "Active low";
                Assert.Equal(Translate(form, "infoMessage1ExternalInputControlButtonsClick"), Press(form, "PanelExternInputControlButtons_Click", "Save", "textBoxExternalInput"));
                // The reduced current of 10 is stored as an offset of -6 on every phase, not as
                // 10.
                Assert.Equal("[-6,-6,-6]", Settings(wallbox)["DlmInput1OffsetPhase_dlm"]);

                // Reopening starts from the defaults (reduced current 6).
                Call(form, "externalInputToolStripMenuItem_Click");
                // Loading must turn [-6,-6,-6] back into 10 and bring back the polarity; input 1
                // then also shows On.
                Press(form, "PanelExternInputControlButtons_Click", "LoadWallboxValues", "textBoxExternalInput");
                Assert.Equal("10", Find<ComboBox>(form, "panelExternalInput", "comboBoxOsExternalInput").SelectedItem);
                Assert.Equal("Active low", Find<ComboBox>(form, "panelExternalInput", "comboBoxEi1pExternalInput").SelectedItem);
                Assert.Equal("On", Find<ComboBox>(form, "panelExternalInput", "comboBoxEi1eExternalInput").SelectedItem);
            }
        }

        /// <summary>
        /// Load values from a wallbox that does not answer leaves the values of each view as they
        /// were.
        /// </summary>
        [Fact]
        public void LoadingFromAWallboxThatDoesNotAnswerKeepsTheViewsValues()
        {
            using (Form1 form = FormWith(MeterOf("Modbus TCP meter bidirectional", "Renewable production")))
            {
                Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").AddWallboxToList(new Wallbox("500000-059", "127.0.50.9") { Password = "secret" });
                foreach (var (view, handler) in new[] { ("Dlm", "PanelDlmControlButtons_Click"), ("SolarDlm", "PanelSolarDlmControlButtons_Click"), ("ExternalInput", "PanelExternInputControlButtons_Click") })
                {
                    // SolarDlm gives solarDlmToolStripMenuItem_Click, and the text box names end
                    // in the view name, e.g. textBoxSd1ExternalInput.
                    Call(form, char.ToLowerInvariant(view[0]) + view.Substring(1) + "ToolStripMenuItem_Click");
                    Find<TextBox>(form, "panel" + view, "textBoxSd1" + view).Text = "20";
                    // The message is not checked, only that the typed 20 is kept.
                    Press(form, handler, "LoadWallboxValues", "textBox" + view);
                    Assert.Equal("20", Find<TextBox>(form, "panel" + view, "textBoxSd1" + view).Text);
                }
            }
        }

        /// <summary>
        /// Save preset and Load preset write and read the view's data set with JsonSerializer's
        /// defaults (.dlm, .sdlm, .ext). Every value set before saving must come back.
        /// </summary>
        [Fact]
        public void PresetsBringBackEveryValueOfTheDlmSolarDlmAndExternalInputDataSets()
        {
            foreach (Type type in new[] { typeof(DataSet_Dlm), typeof(DataSet_SolarDlm), typeof(DataSet_ExternalInput) })
            {
                object set = Activator.CreateInstance(type);
                int next = 1;
                foreach (PropertyInfo property in type.GetProperties())
                {
                    // Ints get 1, 2, …, bools true, strings "value n", and any other property a
                    // List<string> such as ["500000-053"], so the sets may hold only these four
                    // property types. The counter runs through the whole set, so no two values
                    // repeat: int, string, list gives 1, "value 2", ["500000-053"].
                    object value = property.PropertyType == typeof(int) ? next++
                        : property.PropertyType == typeof(bool) ? (object)true
                        : property.PropertyType == typeof(string) ? "value " + next++
                        : new List<string> { "500000-05" + next++ };
                    property.SetValue(set, value);
                }

                string preset = JsonSerializer.Serialize(set, type);
                // The read-back set must serialize to the same text, so every public property has
                // to survive the round trip with default options.
                Assert.Equal(preset, JsonSerializer.Serialize(JsonSerializer.Deserialize(preset, type), type));
            }
        }
    }
}
