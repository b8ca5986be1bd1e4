/*
 * Drives Form1's charging statistics view by reflection. View puts one wallbox into the form's
 * private park configuration, shows the form and builds the view. Range sets the two date pickers,
 * and Rows reads the grid back as semicolon-joined lines that are compared with fixed session
 * data. Each test opens a StandIn for the wallbox's address first and disposes it at the end. The
 * time zone test also writes its own data file and switches TZ, and restores both in finally.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// Configuration > Charging statistics against stand-ins on 127.0.70.x: the view is built by
    /// UpdateChargingDataUI, the buttons' work is done by LoadChargingData and the two exports of
    /// Form1, as the button handler calls them (the save dialog is left out: the tests pass the
    /// chosen file).
    /// </summary>
    public class ChargingDataTests
    {
        /// <summary>
        /// The charging data view of a park that holds one wallbox with its password.
        /// </summary>
        internal static Form1 View(string serial, string ip)
        {
            var form = new Form1();
            Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes.Add(new Wallbox(serial, ip, "Ok") { Password = "secret" });
            form.Show();
            Call(form, "UpdateChargingDataUI");
            return form;
        }

        internal static Control Panel(Form1 form)
        {
            // The indexer gives null for a name that is not there, so a missing panel or control
            // fails later in Range or Rows with a NullReferenceException.
            return Field<FlowLayoutPanel>(form, "flowLayoutPanelMain").Controls["panelChargingData"];
        }

        internal static void Range(Form1 form, DateTime start, DateTime stop)
        {
            ((DateTimePicker)Panel(form).Controls["dateTimePickerStartTime"]).Value = start;
            ((DateTimePicker)Panel(form).Controls["dateTimePickerStopTime"]).Value = stop;
        }

        /// <summary>
        /// The listed rows, each as its cells joined by ";" (the CSV line of that row).
        /// </summary>
        internal static string[] Rows(Form1 form, params string[] columns)
        {
            var grid = (DataGridView)Panel(form).Controls["dataGridViewChargingData"];
            // Cells keep the grid's column order, not the order given in columns, and an empty
            // columns means every column. The new-row placeholder is skipped. Convert.ToString
            // turns a null cell value into an empty field, which is why a session without a tag
            // name ends in ';'.
            return grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => string.Join(";", row.Cells.Cast<DataGridViewCell>()
                    .Where(cell => columns.Length == 0 || columns.Contains(cell.OwningColumn.Name))
                    .Select(cell => Convert.ToString(cell.Value))))
                .ToArray();
        }

        [Fact]
        public void LoadListsTheSessionsOfTheRangeAndLoadAllListsEverySession()
        {
            using (new StandIn("127.0.70.2", "100000-701", "secret"))
            {
                Form1 form = View("100000-701", "127.0.70.2");
                // The session of 03.11.2025, listed first by the full load, lies before this
                // range, which leaves three of the five sessions.
                Range(form, new DateTime(2025, 11, 13), new DateTime(2025, 12, 9));

                Call(form, "LoadChargingData", false);

                string[] shown = { "SessionId", "StartDate", "Duration", "Energy", "TagId", "TagName" };
                // The session of 09.12.2025 falls on the stop day and is still listed, so the
                // range includes its last day.
                Assert.Equal(new[]
                {
                    "1;27.11.2025;01:06;6.10;04A2B3C4D5E6F7;Anna Schmidt",
                    "2;04.12.2025;04:33;24.52;0412AB34CD56EF;",
                    "3;09.12.2025;01:31;8.31;04A2B3C4D5E6F7;Anna Schmidt"
                }, Rows(form, shown));
                var grid = (DataGridView)Panel(form).Controls["dataGridViewChargingData"];
                Translator translator = Field<Translator>(form, "_translator");
                // Headers come from the translator, while the column names stay fixed, and Rows
                // filters by those names.
                Assert.Equal(translator.Translate("transactionIdLoadChargingData"), grid.Columns["SessionId"].HeaderText);

                // With German set before the full load, energy is written with a decimal comma:
                // 18,42, against 6.10 in the first load.
                translator.Language = "de";
                Call(form, "LoadChargingData", true);

                string[] all = Rows(form, shown);
                // The pickers still hold the range, yet passing true lists all five sessions,
                // 03.11.2025 included.
                Assert.Equal(5, all.Length);
                Assert.Equal("1;03.11.2025;02:14;18,42;04A2B3C4D5E6F7;Anna Schmidt", all[0]);
                Assert.Equal(translator.Translate("tagNameLoadChargingData"), grid.Columns["TagName"].HeaderText);
            }
        }

        [Fact]
        public void ExportsWriteTheListedRowsToCsvAndPdf()
        {
            // A new folder per run, removed with its files in finally even when an assertion
            // fails.
            string folder = Path.Combine(Path.GetTempPath(), "charging-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (new StandIn("127.0.70.3", "100000-702", "secret"))
                {
                    Form1 form = View("100000-702", "127.0.70.3");
                    Call(form, "LoadChargingData", true);
                    string[] rows = Rows(form);
                    Assert.Equal(5, rows.Length);

                    string csv = Path.Combine(folder, "sessions.csv");
                    Assert.True((bool)Call(form, "ExportCsvChargingData", csv));
                    // The first line must hold the column names, not the translated headers. Every
                    // other line must equal a grid row as Rows builds it: every column, ';'
                    // between fields, no quoting.
                    Assert.Equal(new[] { "SessionId;StartDate;StartTime;Duration;Energy;TagId;TagName" }.Concat(rows), File.ReadAllLines(csv));

                    string pdf = Path.Combine(folder, "sessions.pdf");
                    Assert.True((bool)Call(form, "ExportPdfChargingData", pdf));
                    string text = PdfText(pdf);
                    // The PDF is checked value by value, not by layout. Empty fields are skipped,
                    // since an empty string is found in any text.
                    foreach (string value in rows.SelectMany(row => row.Split(';')).Where(value => value != string.Empty))
                    {
                        Assert.Contains(value, text);
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AWallboxThatDoesNotAnswerEndsInTheViewsMessageWithAnEmptyList()
        {
            // Nothing listens on 127.0.70.9.
            Form1 form = View("100000-709", "127.0.70.9");
            var load = (Button)Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2").Controls["Load"];

            // Going through the click handler also covers the message in textBoxChargingData and
            // the Load button, which must be usable again after the failed load.
            Call(form, "PanelChargingDataControlButtons_Click", load, EventArgs.Empty);

            Assert.Empty(Rows(form));
            Assert.Equal(Field<Translator>(form, "_translator").Translate("infoMessage2LoadChargingData"),
                Field<FlowLayoutPanel>(form, "flowLayoutPanelControl").Controls["textBoxChargingData"].Text);
            Assert.True(load.Enabled);
        }

        private static string PdfText(string pdf)
        {
            // pdftotext must be on the PATH. The quotes let a path with spaces through, and '-'
            // sends the text to standard output.
            using (Process process = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }))
            {
                // Output is read to the end before WaitForExit, so a long text cannot fill the
                // pipe and leave both processes waiting.
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }

    /// <summary>
    /// xUnit runs a collection marked DisableParallelization alone, so no other test runs while TZ
    /// is changed.
    /// </summary>
    [CollectionDefinition("Local time zone", DisableParallelization = true)]
    public class LocalTimeZoneCollection
    {
    }

    /// <summary>
    /// The date range is picked in local days, while the wallbox reads it as UTC. Runs alone,
    /// because it switches the process's local time zone.
    /// </summary>
    [Collection("Local time zone")]
    public class ChargingDataTimeZoneTests
    {
        [Fact]
        public void ARangeOfOneLocalDayListsTheSessionsStartedOnThatDayInBerlin()
        {
            string data = Path.Combine(Path.GetTempPath(), "charging-data-" + Guid.NewGuid().ToString("N") + ".json");
            JsonObject sample = JsonNode.Parse(File.ReadAllText(Path.Combine(StandIn.RepositoryFolder(), "stubs", "WallboxStandIn", "wallbox-data.json"))).AsObject();
            // With the transactions replaced and activeSession removed, the expected rows depend
            // only on the four sessions built here.
            sample.Remove("activeSession");
            // In Berlin (UTC+1 in November): 12.11. 23:30, 13.11. 00:30, 13.11. 13:00, 14.11. 00:20.
            sample["transactions"] = new JsonArray(
                Session("51", "2025-11-12T22:30:00Z"), Session("52", "2025-11-12T23:30:00Z"),
                Session("53", "2025-11-13T12:00:00Z"), Session("54", "2025-11-13T23:20:00Z"));
            File.WriteAllText(data, sample.ToJsonString());
            // The old TZ is kept for finally; if it was unset, passing null there removes the
            // variable again.
            string zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
                // TimeZoneInfo caches the local zone, so the cache is cleared after each change of
                // TZ.
                TimeZoneInfo.ClearCachedData();
                using (new StandIn("127.0.70.4", "100000-704", "secret", data))
                {
                    Form1 form = ChargingDataTests.View("100000-704", "127.0.70.4");
                    // Session 52 (23:30Z on the 12th) falls in local 13.11 and session 54 (23:20Z
                    // on the 13th) does not. Taken as a UTC day the range would swap them, so the
                    // expected rows show that the local day was converted.
                    ChargingDataTests.Range(form, new DateTime(2025, 11, 13), new DateTime(2025, 11, 13));

                    typeof(Form1).GetMethod("LoadChargingData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { false });

                    // Start date and time are shown in local time: 2025-11-12T23:30:00Z reads
                    // 13.11.2025;00:30.
                    Assert.Equal(new[] { "13.11.2025;00:30", "13.11.2025;13:00" }, ChargingDataTests.Rows(form, "StartDate", "StartTime"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
                File.Delete(data);
            }
        }

        private static JsonObject Session(string id, string start)
        {
            // DateTime.Parse turns the 'Z' time into local time and ToUniversalTime undoes that,
            // so under any TZ 2025-11-12T22:30:00Z ends at 2025-11-12T23:10:00Z.
            return new JsonObject
            {
                ["transactionId"] = id,
                ["startTransaction"] = start,
                ["endTransaction"] = DateTime.Parse(start).ToUniversalTime().AddMinutes(40).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                ["consumption"] = 12500,
                ["maxPower"] = 11040,
                ["tagId"] = "0412AB34CD56EF"
            };
        }
    }
}
