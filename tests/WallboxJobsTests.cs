/*
 * These xUnit tests drive the wallbox jobs through Form1 and Wallbox. Each test opens one or more
 * StandIn instances in using blocks, and the helpers in FormAccess (Field, Call, Private) reach
 * the form's private fields and handlers by reflection. The cards and settings panels exist only
 * after UpdateOverviewUI or UpdateWallboxUI has run, so every lookup through Panel or Tagged comes
 * after one of those calls. The helpers here find controls by their Tag and build forms and
 * wallboxes already set up for the job under test.
 */
using System.Drawing;
using System.Reflection;
using System.Text.Json;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// The wallbox jobs of the overview and of the wallbox configuration view, run against
    /// stand-ins on 127.0.30.x through the program's classes and through those handlers of Form1
    /// that ask the user nothing. Where a handler asks through a dialog, the test does what the
    /// handler does with the answer.
    /// </summary>
    public class WallboxJobsTests
    {
        /// <summary>
        /// The form of a logged-in Admin with these wallboxes, shown so that the visibility of the
        /// card buttons can be read.
        /// </summary>
        private static Form1 AdminForm(params Wallbox[] wallboxes)
        {
            var form = new Form1();
            // The user is written straight into the private field, so no login runs, and it is set
            // before Show so the form is shown holding an Admin.
            typeof(Form1).GetField("_actualUser", Private).SetValue(form, new User { Username = "admin", Userlevel = User.UserLevel.Admin });
            // The wallboxes go straight into the list, without passing through AddWallboxToList.
            Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes.AddRange(wallboxes);
            form.Show();
            return form;
        }

        /// <summary>
        /// Matches by Tag among the direct children of the main panel; string.Equals(object) is
        /// false for a null or non-string Tag, and First throws when no card carries the serial.
        /// </summary>
        private static Panel Panel(Form1 form, string serial)
        {
            return Field<FlowLayoutPanel>(form, "flowLayoutPanelMain").Controls.OfType<Panel>().First(panel => serial.Equals(panel.Tag));
        }

        /// <summary>
        /// Searches only the direct children of parent, not nested controls, and throws when no
        /// child carries the tag.
        /// </summary>
        private static T Tagged<T>(Control parent, string tag) where T : Control
        {
            return parent.Controls.OfType<T>().First(control => tag.Equals(control.Tag));
        }

        /// <summary>
        /// The third constructor argument sets the synchronize state the wallbox starts in.
        /// </summary>
        private static Wallbox WithPassword(StandIn standIn, string state)
        {
            return new Wallbox(standIn.Serial, standIn.Ip, state) { Password = standIn.Password };
        }

        [Fact]
        public void ManualSearchAddsAValidAddressWithTheSerialInDashFormAndRefusesABadAddress()
        {
            var config = new ChargingParkConfiguration();
            string serial = "1234567x123";

            // 256 lies outside the 0 to 255 range of one address part, so the address is refused.
            Assert.False(Form1.IsValidIpAddress("127.0.30.256"));
            Assert.True(Form1.IsValidIpAddress("127.0.30.2"));
            // The serial is passed by ref and rewritten: "1234567x123" comes back as
            // "1234567-123", which the list then holds.
            Assert.True(Form1.IsValidWbName(ref serial));
            config.AddWallboxToList(new Wallbox(serial, "127.0.30.2"));

            Wallbox added = config.Wallboxes.Single();
            Assert.Equal("1234567-123", added.SerialNumber);
            // A wallbox added without a password starts in the state "No Password".
            Assert.Equal("No Password", added.SynchronizeState);
            // The lookup matches on the serial alone: the same serial at a different address still
            // counts as listed.
            Assert.True(config.IsWallboxOnList(new Wallbox("1234567-123", "127.0.30.3")));
        }

        [Fact]
        public void DeleteRemovesOnlyTheChosenWallbox()
        {
            var config = new ChargingParkConfiguration();
            config.AddWallboxToList(new Wallbox("100000-031", "127.0.30.2"));
            config.AddWallboxToList(new Wallbox("100000-032", "127.0.30.3"));

            Assert.True(config.RemoveWallboxFromList("100000-031"));
            // The second removal finds nothing and returns false, and the other wallbox stays on
            // the list.
            Assert.False(config.RemoveWallboxFromList("100000-031"));
            Assert.Equal("100000-032", config.Wallboxes.Single().SerialNumber);
        }

        [Fact]
        public void PasswordTurnsTheCardGreenOnlyWhenRightAndTheCardShowsTheStandInsValues()
        {
            using (var standIn = new StandIn("127.0.30.2", "100000-031", "secret"))
            using (Form1 form = AdminForm(new Wallbox(standIn.Serial, standIn.Ip)))
            {
                // This is the same object the form's cards are built from, so changes to it show
                // on the next UI update.
                Wallbox wallbox = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes[0];
                Call(form, "UpdateOverviewUI");
                Panel card = Panel(form, standIn.Serial);
                InfoText state = Tagged<InfoText>(card, standIn.Serial + " statusRadioButton");
                // Created without a password, the card starts red.
                Assert.Equal(Color.Red, state.CircleColor);

                // What the Set password handler does with the typed password.
                foreach (string password in new[] { "wrong", standIn.Password })
                {
                    wallbox.Password = password;
                    // The state is reset before each try so the card update syncs again: the wrong
                    // password leaves the circle yellow, and the right one turns it light green.
                    wallbox.SynchronizeState = "Not Synchronized";
                    Call(form, "UpdateWallboxOfOverviewUI", standIn.Serial);
                    Assert.Equal(password == "wrong" ? Color.Yellow : Color.LightGreen, state.CircleColor);
                }

                // After the right password the update has also set the state to Synchronized.
                Assert.Equal("Synchronized", wallbox.SynchronizeState);
                Assert.True(Tagged<Button>(card, standIn.Serial + " cfButton").Visible);
                Assert.Equal("Carport links", Tagged<Label>(card, "name2Label").Text);
                Assert.Equal("11040 W", Tagged<Label>(card, "power2Label").Text);
                // Energy and duration are only checked to differ from zero, not pinned to a value.
                Assert.NotEqual("0 Wh", Tagged<Label>(card, "energy2Label").Text);
                Assert.NotEqual("0 s", Tagged<Label>(card, "duration2Label").Text);
                // The label holds the translation of the code "C2", so the check follows whichever
                // language the translator has loaded.
                Assert.Equal(Field<Translator>(form, "_translator").Translate("C2"), Tagged<Label>(card, "evState2Label").Text);
                Assert.Equal(new[] { "16 A", "16 A", "16 A" }, new[] { "currentL1Label", "currentL2Label", "currentL3Label" }.Select(tag => Tagged<Label>(card, tag).Text));

                // A rebuilt overview disposes the cards it replaces.
                Call(form, "UpdateOverviewUI");
                // card still refers to the panel taken before the rebuild.
                Assert.True(card.IsDisposed);
            }
        }

        [Fact]
        public void SetNameWritesTheNameToTheStandIn()
        {
            using (var standIn = new StandIn("127.0.30.3", "100000-031", "secret"))
            {
                Wallbox wallbox = WithPassword(standIn, "Synchronized");

                // A name with quotes and spaces checks that it survives the trip to the StandIn.
                Assert.True(wallbox.RestSetWallboxName("Halle \"Nord\" 2"));
                Assert.True(wallbox.SynchronizeKeyValueData());
                // Name is read only after SynchronizeKeyValueData, so it is the value the StandIn
                // returns.
                Assert.Equal("Halle \"Nord\" 2", wallbox.Name);
            }
        }

        [Fact]
        public void FirmwareVersionIsReadFromTheStandIn()
        {
            using (var standIn = new StandIn("127.0.30.10", "100000-031", "secret"))
            {
                Wallbox wallbox = WithPassword(standIn, "Synchronized");

                Assert.True(wallbox.SynchronizeFirmwareVersionData());
                Assert.Equal("1.12.3", wallbox.FirmwareVersion);
            }
        }

        [Fact]
        public void SetIpMovesTheWallboxToItsNewAddress()
        {
            using (var standIn = new StandIn("127.0.30.4", "100000-031", "secret"))
            using (Form1 form = AdminForm(new Wallbox(standIn.Serial, "127.0.30.9", "Not Synchronized") { Password = standIn.Password }))
            {
                Wallbox wallbox = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes[0];
                Call(form, "UpdateOverviewUI");
                // With nothing at the old address, the overview build leaves the state
                // unsynchronized.
                Assert.Equal("Not Synchronized", wallbox.SynchronizeState);

                // What the Set IP handler does with a valid address.
                wallbox.IpAddress = standIn.Ip;
                // The rebuild syncs again, now at the address where the StandIn answers.
                Call(form, "UpdateOverviewUI");

                Assert.Equal("Synchronized", wallbox.SynchronizeState);
                Assert.Equal(standIn.Ip, Tagged<Label>(Panel(form, standIn.Serial), "ip2Label").Text);
            }
        }

        [Fact]
        public void RefreshStatusTurnsACardGreenOnceTheWallboxAnswersAgain()
        {
            using (Form1 form = AdminForm(new Wallbox("100000-031", "127.0.30.5", "Synchronized") { Password = "secret" }))
            {
                Call(form, "UpdateOverviewUI");
                Panel card = Panel(form, "100000-031");
                Assert.Equal(Color.Yellow, Tagged<InfoText>(card, "100000-031 statusRadioButton").CircleColor);

                // The StandIn lives only for the click, so the green circle and power checked
                // afterwards come from what the handler fetched then.
                using (new StandIn("127.0.30.5", "100000-031", "secret"))
                {
                    // The card's refresh button is passed as sender, as a real click would pass
                    // it.
                    Call(form, "PanelOverviewButtonWbRefreshStatus_Click", Tagged<Button>(card, "100000-031 rfButton"), EventArgs.Empty);
                }

                Assert.Equal(Color.LightGreen, Tagged<InfoText>(card, "100000-031 statusRadioButton").CircleColor);
                Assert.Equal("11040 W", Tagged<Label>(card, "power2Label").Text);
            }
        }

        [Fact]
        public void TimerIconSwitchesTheFiveSecondRefreshOnAndOff()
        {
            using (var standIn = new StandIn("127.0.30.6", "100000-031", "secret"))
            using (Form1 form = AdminForm(WithPassword(standIn, "Synchronized")))
            {
                Call(form, "UpdateOverviewUI");
                var timer = Field<System.Windows.Forms.Timer>(form, "_statusRefreshTimer");
                Label power = Tagged<Label>(Panel(form, standIn.Serial), "power2Label");

                // Each click on the timer icon toggles the timer: this first one starts it, the
                // one below stops it.
                Call(form, "pictureBoxTimer_Click", null, EventArgs.Empty);
                Assert.True(timer.Enabled);
                Assert.Equal(5000, timer.Interval);

                // The label is emptied so that text after the tick proves the tick rewrote it.
                power.Text = string.Empty;
                Call(form, "timerStatusRefresh_Tick", timer, EventArgs.Empty);
                Assert.Equal("11040 W", power.Text);

                Call(form, "pictureBoxTimer_Click", null, EventArgs.Empty);
                Assert.False(timer.Enabled);
            }
        }

        [Fact]
        public void ConfigShowsTheSettingsAndChangedValuesAreThereOnReload()
        {
            using (var standIn = new StandIn("127.0.30.7", "100000-031", "secret"))
            using (Form1 form = AdminForm(WithPassword(standIn, "Synchronized")))
            {
                Wallbox wallbox = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes[0];
                // Builds the configuration view; its settings panel is tagged with the serial, so
                // Panel finds it like a card.
                Call(form, "UpdateWallboxUI", wallbox);
                Panel settings = Panel(form, standIn.Serial);
                // Controls[...] looks controls up by Name, one per setting key.
                Assert.Equal("300", settings.Controls["OcppHeartbeatInterval_ocpp"].Text);
                Assert.Equal("Local whitelist", settings.Controls["AuthorizationMode_auth"].Text);
                // The view builds no control under this name.
                Assert.Null(settings.Controls["LogLevel_dev"]);

                // Editing the controls queues the changes in _keyValueItemsToSend, read below.
                settings.Controls["OcppHeartbeatInterval_ocpp"].Text = "600";
                ((ComboBox)settings.Controls["AuthorizationMode_auth"]).SelectedIndex = 2;

                // Sent as Save sends int and enum values; its closing message box needs a user.
                var queued = Field<List<KeyValueItem>>(form, "_keyValueItemsToSend");
                // Values are written unquoted, which suits only numbers: a queued value of 600
                // gives "value":600 in the JSON.
                string keyValues = string.Join(",", queued.Select(item => "{\"key\":\"" + item.Key + "\",\"value\":" + item.Value + "}"));
                Assert.True(wallbox.RestSetMultipleParameter(keyValues, Point.Empty, Field<Translator>(form, "_translator")));

                Call(form, "UpdateWallboxUI", wallbox);
                // The reload replaced the panel, so it is looked up again.
                settings = Panel(form, standIn.Serial);
                Assert.Equal("600", settings.Controls["OcppHeartbeatInterval_ocpp"].Text);
                // Index 2, chosen above, reads back as "Backend".
                Assert.Equal("Backend", settings.Controls["AuthorizationMode_auth"].Text);
            }
        }

        [Fact]
        public void RebootSoftRebootOperatorResetAndDeleteDataReachTheStandIn()
        {
            using (var standIn = new StandIn("127.0.30.8", "100000-031", "secret"))
            using (Form1 form = AdminForm(WithPassword(standIn, "Synchronized")))
            {
                Wallbox wallbox = Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration").Wallboxes[0];
                // Every command reboots the stand-in, which ends all sessions: the next look at
                // the users then finds only its own.
                MethodInfo users = typeof(Wallbox).GetMethod("RestGetUsers", Private);
                // RestGetUsers is private and returns the user list as JSON text; only the session
                // count of the first user is read.
                Func<int> sessions = () => JsonDocument.Parse((string)users.Invoke(wallbox, null)).RootElement.GetProperty("users")[0].GetProperty("sessions").GetInt32();
                Call(form, "UpdateWallboxUI", wallbox);
                FlowLayoutPanel buttons = Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2");

                foreach (string action in new[] { "Reboot", "SoftReboot" })
                {
                    // The count read before the click is discarded; only the count after the click
                    // is checked.
                    sessions();
                    Call(form, "PanelWallboxControlButtons_Click", Tagged<Button>(buttons, standIn.Serial + " " + action), EventArgs.Empty);
                    Assert.Equal(1, sessions());
                }

                // Operator reset and delete data, as their buttons send them after OK.
                Button deleteData = Tagged<Button>(buttons, standIn.Serial + " DeleteData");
                buttons.ScrollControlIntoView(deleteData);
                // After scrolling, the Delete data button must lie wholly inside the visible area
                // of the button panel.
                Assert.True(buttons.ClientRectangle.Contains(deleteData.Bounds));
                bool rebooting = false;
                // The name is changed first so the reset can be seen: afterwards the name reads
                // back as "Carport links" again.
                wallbox.RestSetWallboxName("Renamed");
                // The command must succeed and also set rebooting through the ref argument.
                Assert.True(wallbox.RestPostSpecialCommand("operator_reset_requested", ref rebooting) && rebooting);
                wallbox.SynchronizeKeyValueData();
                Assert.Equal("Carport links", wallbox.Name);

                var transactions = new List<Wallbox.Transaction>();
                Assert.True(wallbox.RestPostSpecialCommand("delete_data_requested", ref rebooting));
                wallbox.GetTransactions(ref transactions);
                // After the delete, the StandIn reports no transactions at all.
                Assert.Empty(transactions);
            }
        }
    }
}
