using System.IO;
using System.Reflection;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// Configuration > Whitelist against stand-ins on 127.0.60.x: the view is built by
    /// UI_Whitelist_whitelistModificationUI and driven through its controls; the file dialogs and
    /// the delete confirmation are left out (the CSV reader and Wallbox.ClearWhitelist are tested
    /// as the handlers call them).
    /// </summary>
    public class WhitelistTests
    {
        /// <summary>
        /// The whitelist view of a park holding the given wallboxes, on a shown form.
        /// </summary>
        private static Form1 View(params Wallbox[] wallboxes)
        {
            var form = new Form1();
            typeof(Form1).GetField("_translator", Private).SetValue(form, new Translator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "translation.json")));
            var config = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration");
            config.Wallboxes.AddRange(wallboxes);
            form.Show();
            typeof(Form1).GetMethod("UI_Whitelist_whitelistModificationUI", Private).Invoke(form, new object[] { config });
            return form;
        }

        private static T Find<T>(Form1 form, string name) where T : Control
        {
            return (T)Field<FlowLayoutPanel>(form, "flowLayoutPanelMain").Controls["panelWhitelist"].Controls[name];
        }

        private static string Info(Form1 form)
        {
            return Field<FlowLayoutPanel>(form, "flowLayoutPanelControl").Controls["textBoxWhitelist"].Text;
        }

        private static string[] GridIds(Form1 form)
        {
            return Find<DataGridView>(form, "dgvWallboxWhitelist").Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => Convert.ToString(row.Cells[0].Value)).ToArray();
        }

        private static string[] Tags(string serial, string ip)
        {
            var wallbox = new Wallbox(serial, ip) { Password = "secret" };
            wallbox.GetWhitelist();
            return wallbox.Whitelist.Select(tag => tag.id + " " + tag.name).ToArray();
        }

        /// <summary>
        /// A click as the user makes it: a check box toggles itself before raising Click.
        /// </summary>
        private static void UserClick(Control control)
        {
            typeof(Control).GetMethod("OnClick", Private).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ChoosingASynchronizedWallboxShowsItsTagsAndAnUnsynchronizedOneIsNamed()
        {
            using (new StandIn("127.0.60.2", "100000-601", "secret"))
            using (Form1 form = View(new Wallbox("100000-601", "127.0.60.2", "Synchronized") { Password = "secret" }, new Wallbox("100000-602", "127.0.60.3")))
            {
                var combo = Find<ComboBox>(form, "comboBoxWallboxWhitelist");
                combo.SelectedIndex = 1;
                Assert.Equal(new[] { "04A2B3C4D5E6F7" }, GridIds(form));

                combo.SelectedIndex = 2;
                Assert.Contains("100000-602", Info(form));
            }
        }

        /// <summary>
        /// Load from file reads each line so, then drops the first (the header Save to file writes).
        /// </summary>
        [Fact]
        public void CsvLinesAreReadWithFourOrSixFieldsAndOthersGiveAnEmptyEntry()
        {
            MethodInfo read = typeof(Form1).GetMethod("UI_Whitelist_ReadSingleWhitelistEntryFromCsv", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, Wallbox.WhitelistEntry> entry = line => (Wallbox.WhitelistEntry)read.Invoke(null, new object[] { line });

            Wallbox.WhitelistEntry saved = entry("04A2B3C4D5E6F7;1001;Anna Schmidt;ISO14443");
            Assert.Equal(new[] { "04A2B3C4D5E6F7", "1001", "Anna Schmidt", "", "ISO14443", "" }, new[] { saved.id, saved.number, saved.name, saved.userID, saved.tagType, saved.priority });
            Wallbox.WhitelistEntry full = entry("04BB;2001;Bernd Meier;u-2001;ISO15693;2");
            Assert.Equal(new[] { "04BB", "2001", "Bernd Meier", "u-2001", "ISO15693", "2" }, new[] { full.id, full.number, full.name, full.userID, full.tagType, full.priority });
            Assert.Equal("", entry("04CC;3001;Clara Vogel;ISO14443;").id);
        }

        /// <summary>
        /// The grid is loaded from one stand-in and edited; Select all ticks every target, one is
        /// unticked again, and Save writes the grid to the ticked synchronized ones that answer.
        /// </summary>
        [Fact]
        public void SaveWritesTheEditedGridToTheTickedSynchronizedWallboxesAndNamesTheOthers()
        {
            using (new StandIn("127.0.60.2", "100000-601", "secret"))
            using (new StandIn("127.0.60.3", "100000-602", "secret"))
            {
                var source = new Wallbox("100000-602", "127.0.60.3") { Password = "secret" };
                source.Whitelist.Add(new Wallbox.WhitelistEntry { id = "04BB", number = "2001", name = "Bernd Meier", tagType = "ISO14443" });
                source.ClearWhitelist();
                Assert.True(source.SetWhitelist());

                using (Form1 form = View(new Wallbox("100000-601", "127.0.60.2", "Synchronized") { Password = "secret" },
                    new Wallbox("100000-602", "127.0.60.3", "Synchronized") { Password = "secret" }, new Wallbox("100000-603", "127.0.60.4"),
                    new Wallbox("100000-609", "127.0.60.9", "Synchronized") { Password = "secret" }))
                {
                    Find<ComboBox>(form, "comboBoxWallboxWhitelist").SelectedIndex = 2;
                    Find<DataGridView>(form, "dgvWallboxWhitelist").Rows[0].Cells[2].Value = "Bernd Meyer";

                    var targets = Find<CheckedListBox>(form, "targetSelectListBoxWallboxWhitelist");
                    UserClick(Find<CheckBox>(form, "checkBoxSelectAllTargets"));
                    Assert.Equal(4, targets.CheckedItems.Count);
                    targets.SetItemChecked(1, false);
                    Assert.Equal(new object[] { "100000-601", "100000-603", "100000-609" }, targets.CheckedItems.Cast<object>().ToArray());

                    ((Button)Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2").Controls["Save"]).PerformClick();

                    Assert.Equal(new[] { "04BB Bernd Meyer" }, Tags("100000-601", "127.0.60.2"));
                    Assert.Equal(new[] { "04BB Bernd Meier" }, Tags("100000-602", "127.0.60.3"));
                    Assert.Contains("100000-603", Info(form));
                    // Nothing listens on 127.0.60.9, so that wallbox is named as not written.
                    Assert.Contains("100000-609" + Field<Translator>(form, "_translator").Translate("info5UI_Whitelist_PanelWhitelistControlButtons"), Info(form));

                    // A source with no tags leaves the grid its blank row only, and Save writes nothing.
                    Assert.True(source.ClearWhitelist());
                    Find<ComboBox>(form, "comboBoxWallboxWhitelist").SelectedIndex = 1;
                    Find<ComboBox>(form, "comboBoxWallboxWhitelist").SelectedIndex = 2;
                    Assert.Equal(new[] { "" }, GridIds(form));
                    ((Button)Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2").Controls["Save"]).PerformClick();
                    Assert.Equal(new[] { "04BB Bernd Meyer" }, Tags("100000-601", "127.0.60.2"));
                }
            }
        }

        /// <summary>
        /// Delete whitelists clears each ticked synchronized wallbox through ClearWhitelist, after
        /// the confirmation.
        /// </summary>
        [Fact]
        public void ClearWhitelistLeavesNoTagsAndSetWhitelistFailsOnAnUnreachableWallbox()
        {
            using (new StandIn("127.0.60.2", "100000-601", "secret"))
            {
                Assert.True(new Wallbox("100000-601", "127.0.60.2") { Password = "secret" }.ClearWhitelist());
                Assert.Empty(Tags("100000-601", "127.0.60.2"));
            }
            Assert.False(new Wallbox("100000-601", "127.0.60.2") { Password = "secret" }.SetWhitelist());
        }

        /// <summary>
        /// A whitelist read from a wallbox and written back keeps each tag's user id.
        /// </summary>
        [Fact]
        public void AWhitelistReadAndWrittenBackKeepsItsUserIds()
        {
            using (new StandIn("127.0.60.2", "100000-601", "secret"))
            {
                var wallbox = new Wallbox("100000-601", "127.0.60.2") { Password = "secret" };
                Assert.True(wallbox.GetWhitelist());
                Assert.True(wallbox.ClearWhitelist());
                Assert.True(wallbox.SetWhitelist());

                wallbox.GetWhitelist();
                Assert.Equal("u-0815", wallbox.Whitelist.Single().userID);
            }
        }

        [Fact]
        public void SwitchingTheLanguageRebuildsTheViewAndBackReturnsToTheOverview()
        {
            using (Form1 form = View())
            {
                Control english = Find<RadioButton>(form, "radioButtonSourceWallbox");
                typeof(Form1).GetMethod("germanToolStripMenuItem_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                Control german = Find<RadioButton>(form, "radioButtonSourceWallbox");
                Assert.NotSame(english, german);
                Assert.Equal("Freigabeliste aus Wallbox laden", german.Text);

                ((Button)Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2").Controls["Back"]).PerformClick();
                Assert.Null(Field<FlowLayoutPanel>(form, "flowLayoutPanelMain").Controls["panelWhitelist"]);
                Assert.Equal("Overview", typeof(Form1).GetField("_activeUI", Private).GetValue(form).ToString());
            }
        }
    }
}
