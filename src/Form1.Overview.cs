/*
 * Keeps the overview page's wallbox panels in step with each wallbox's reachability and charging
 * readings, and handles the buttons on those panels. Each panel in flowLayoutPanelMain is found by
 * a Tag equal to a wallbox serial number, and its buttons and status circle carry tags of the form
 * "serial suffix". The click handlers split these tags to recover the serial number or meter name,
 * change the matching entry in _actualChargingParkConfiguration, and then redraw it through
 * UpdateWallboxOfOverviewUI or UpdateOverviewUI. Synchronization state is kept as the strings
 * "Synchronized" and "Not Synchronized" on each wallbox, and it decides which buttons a panel
 * shows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Polls every wallbox already marked "Synchronized" and updates its panel. If
        /// SynchronizeStateData fails, the wallbox is switched to the yellow "not synchronized"
        /// look. Otherwise the panel's value labels are rewritten from the values the wallbox
        /// object already holds. Unlike UpdateWallboxOfOverviewUI, it does not call
        /// SynchronizeKeyValueData and never turns a panel green.
        /// </summary>
        private void UpdateWallboxesOfOverviewUI()
        {
            try
            {
                // The loop runs inside the try, so an exception from one wallbox ends the pass for
                // all wallboxes after it. It is logged at the bottom and not rethrown.
                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    if (wallbox != null)
                    {
                        // Wallboxes in any other state are skipped here. Once one is marked "Not
                        // Synchronized" below, this method leaves it alone; only
                        // UpdateWallboxOfOverviewUI can mark it synchronized again.
                        if (wallbox != null && wallbox.SynchronizeState == "Synchronized")
                        {
                            // Tag is compared with object.Equals, so the panel's Tag must be a
                            // string exactly equal to the serial number. A wallbox without a panel
                            // is skipped silently.
                            Panel? pnlWallbox = flowLayoutPanelMain.Controls.OfType<Panel>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber));
                            if (pnlWallbox != null)
                            {
                                // A false result from SynchronizeStateData is treated as "wallbox
                                // not reachable or not synchronized"; a true result lets the
                                // readings be shown.
                                if (!wallbox.SynchronizeStateData())
                                {
                                    // Changing the state here has an effect on later calls: the
                                    // next pass of this method skips this wallbox, as described
                                    // above.
                                    wallbox.SynchronizeState = "Not Synchronized";
                                    Color stateColor = Color.Yellow;

                                    // Button tags are the serial number, one space and a suffix
                                    // (pw, ip, n, cf). The click handlers depend on this format
                                    // when they split the tag on ' '.
                                    Button? btnChangePw = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " pwButton"));
                                    if (btnChangePw != null)
                                    {
                                        btnChangePw.Visible = true;
                                    }

                                    Button? btnChangeIPAddress = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " ipButton"));
                                    if (btnChangeIPAddress != null)
                                    {
                                        btnChangeIPAddress.Visible = true;
                                    }

                                    Button? btnChangeName = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " nButton"));
                                    if (btnChangeName != null)
                                    {
                                        btnChangeName.Visible = false;
                                    }

                                    Button? btOpenConfig = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " cfButton"));
                                    if (btOpenConfig != null)
                                    {
                                        btOpenConfig.Visible = false;
                                    }

                                    // The status text is built as the translated "state" caption,
                                    // ": ", and the translated sync state. The same pattern is
                                    // used in UpdateWallboxOfOverviewUI.
                                    string state = _translator.Translate("syncStateNoSyncWbOverviewUI");
                                    InfoText? circle = pnlWallbox.Controls.OfType<InfoText>().FirstOrDefault(p => p.Tag != null && p.Tag!.Equals(wallbox.SerialNumber + " statusRadioButton"));
                                    if (circle != null)
                                    {
                                        circle.Text = _translator.Translate("stateWbOverviewUI") + ": " + state;
                                        circle.CircleColor = stateColor;
                                    }
                                }
                                else
                                {
                                    // Switch Assets
                                    Label? lbName = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("name2Label"));
                                    // The value labels are looked up by fixed tags that do not
                                    // include the serial number. This works only because the
                                    // search covers this panel's own Controls, so each panel must
                                    // contain its own set of labels with these tags.
                                    if (lbName != null)
                                        lbName.Text = wallbox.Name;

                                    // Power, energy and duration use the default ToString of their
                                    // types plus a unit suffix. For example, a ChargingPower of
                                    // 11000 gives "11000 W".
                                    Label? lbPower = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("power2Label"));
                                    if (lbPower != null)
                                        lbPower.Text = wallbox.ChargingPower.ToString() + " W";

                                    Label? lbEnergy = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("energy2Label"));
                                    if (lbEnergy != null)
                                        lbEnergy.Text = wallbox.ChargingConsumption.ToString() + " Wh";

                                    Label? lbDuration = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("duration2Label"));
                                    if (lbDuration != null)
                                        lbDuration.Text = wallbox.ChargingDuration.ToString() + " s";

                                    Label? lbEVStatus = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("evState2Label"));
                                    // Type2State is used as a translation key, so the label shows
                                    // whatever the translator returns for that key.
                                    if (lbEVStatus != null)
                                        lbEVStatus.Text = _translator.Translate(wallbox.Type2State);

                                    // "F0" rounds the phase current to a whole number using the
                                    // current culture. For example, 15.6 becomes "16 A".
                                    Label? lbcurrentL1 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL1Label"));
                                    if (lbcurrentL1 != null)
                                        lbcurrentL1.Text = wallbox.ChargingMeterL1.ToString("F0") + " A";

                                    Label? lbcurrentL2 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL2Label"));
                                    if (lbcurrentL2 != null)
                                        lbcurrentL2.Text = wallbox.ChargingMeterL2.ToString("F0") + " A";

                                    Label? lbcurrentL3 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL3Label"));
                                    if (lbcurrentL3 != null)
                                        lbcurrentL3.Text = wallbox.ChargingMeterL3.ToString("F0") + " A";
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged. The panels keep whatever state they had reached when the
                // exception occurred.
                LogHelper.Logger.Error(ex, "UpdateWallboxesOfOverviewUI: Error");
            }
        }
        /// <summary>
        /// Re-checks one wallbox, chosen by serial number, and redraws its panel. A wallbox that
        /// fails SynchronizeStateData gets the yellow look with the password and IP buttons. A
        /// wallbox that passes gets the light-green look, reloads its key/value data and refreshes
        /// all value labels. The click handlers call this after the user changes something.
        /// </summary>
        private void UpdateWallboxOfOverviewUI(string wbSerialNumber)
        {
            try
            {
                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    // The loop does not stop at the first match, so every wallbox with this serial
                    // number is updated. An empty wbSerialNumber matches only a wallbox whose
                    // serial number is empty.
                    if (wallbox != null && wallbox.SerialNumber == wbSerialNumber)
                    {
                        // Only the two known states are handled. A wallbox in any other state is
                        // left untouched, which is why the password handler first sets "Not
                        // Synchronized" before calling this method.
                        if (wallbox.SynchronizeState == "Synchronized" || wallbox.SynchronizeState == "Not Synchronized")
                        {
                            Panel? pnlWallbox = flowLayoutPanelMain.Controls.OfType<Panel>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber));
                            if (pnlWallbox != null)
                            {
                                // Aqua is only a starting value; both branches below replace it
                                // before it is used.
                                Color stateColor = Color.Aqua;
                                Button? btnChangePw = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " pwButton"));
                                Button? btnChangeIpAddress = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " ipButton"));
                                Button? btnOpenConfig = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " cfButton"));
                                Button? btnChangeName = pnlWallbox.Controls.OfType<Button>().FirstOrDefault(p => p.Tag != null && p.Tag.Equals(wallbox.SerialNumber + " nButton"));
                                string state = string.Empty;

                                // The status indicator is an InfoText whose tag is the serial
                                // number plus " statusRadioButton". Its Text and CircleColor are
                                // set together in both branches.
                                InfoText? circle = pnlWallbox.Controls.OfType<InfoText>().FirstOrDefault(p => p.Tag != null && p.Tag!.Equals(wallbox.SerialNumber + " statusRadioButton"));

                                // This is a new SynchronizeStateData call, so the result reflects
                                // the wallbox's state now, not the stored SynchronizeState string.
                                if (!wallbox.SynchronizeStateData())
                                {
                                    wallbox.SynchronizeState = "Not Synchronized";
                                    // Yellow marks "not synchronized". In this branch the password
                                    // and IP buttons become visible so the user can correct
                                    // credentials or the address, while the name and config
                                    // buttons are hidden.
                                    stateColor = Color.Yellow;

                                    if (btnChangePw != null)
                                    {
                                        btnChangePw.Visible = true;
                                    }

                                    if (btnChangeIpAddress != null)
                                    {
                                        btnChangeIpAddress.Visible = true;
                                    }

                                    if (btnChangeName != null)
                                    {
                                        btnChangeName.Visible = false;
                                    }

                                    if (btnOpenConfig != null)
                                    {
                                        btnOpenConfig.Visible = false;
                                    }

                                    state = _translator.Translate("syncStateNoSyncWbOverviewUI");
                                    if (circle != null)
                                    {
                                        circle.Text = _translator.Translate("stateWbOverviewUI") + ": " + state;
                                        circle.CircleColor = stateColor;
                                    }
                                }
                                else
                                {
                                    // Sets the state back to "Synchronized". This puts the wallbox
                                    // back into the set that UpdateWallboxesOfOverviewUI polls.
                                    wallbox.SynchronizeState = "Synchronized";
                                    // LightGreen marks "synchronized". In this branch the password
                                    // and IP buttons are hidden and the name button is shown.
                                    stateColor = Color.LightGreen;

                                    if (btnChangePw != null)
                                    {
                                        btnChangePw.Visible = false;
                                    }

                                    if (btnChangeIpAddress != null)
                                    {
                                        btnChangeIpAddress.Visible = false;
                                    }

                                    if (btnChangeName != null)
                                    {
                                        btnChangeName.Visible = true;
                                    }

                                    // The config button is shown only for admin users. For other
                                    // users its Visible value is left as it was, not set to false.
                                    if (btnOpenConfig != null && _actualUser.Userlevel == User.UserLevel.Admin)
                                    {
                                        btnOpenConfig.Visible = true;
                                    }

                                    state = _translator.Translate("syncStateSyncWbOverviewUI");
                                    if (circle != null)
                                    {
                                        circle.Text = _translator.Translate("stateWbOverviewUI") + ": " + state;
                                        circle.CircleColor = stateColor;
                                    }

                                    // Any exception from SynchronizeKeyValueData is swallowed, so
                                    // the labels below are still filled from the values the
                                    // wallbox already held, which may be outdated.
                                    try
                                    {
                                        wallbox.SynchronizeKeyValueData();
                                    }
                                    catch { }

                                    // Switch Assets
                                    Label? lbName = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("name2Label"));
                                    if (lbName != null)
                                        lbName.Text = wallbox.Name;

                                    Label? lbPower = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("power2Label"));
                                    if (lbPower != null)
                                        lbPower.Text = wallbox.ChargingPower.ToString() + " W";

                                    Label? lbEnergy = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("energy2Label"));
                                    if (lbEnergy != null)
                                        lbEnergy.Text = wallbox.ChargingConsumption.ToString() + " Wh";

                                    Label? lbDuration = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("duration2Label"));
                                    if (lbDuration != null)
                                        lbDuration.Text = wallbox.ChargingDuration.ToString() + " s";

                                    Label? lbEVStatus = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("evState2Label"));
                                    if (lbEVStatus != null)
                                        lbEVStatus.Text = _translator.Translate(wallbox.Type2State);

                                    Label? lbcurrentL1 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL1Label"));
                                    if (lbcurrentL1 != null)
                                        lbcurrentL1.Text = wallbox.ChargingMeterL1.ToString("F0") + " A";

                                    Label? lbcurrentL2 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL2Label"));
                                    if (lbcurrentL2 != null)
                                        lbcurrentL2.Text = wallbox.ChargingMeterL2.ToString("F0") + " A";

                                    Label? lbcurrentL3 = pnlWallbox.Controls.OfType<Label>().FirstOrDefault(lbl => lbl.Tag != null && lbl.Tag.Equals("currentL3Label"));
                                    if (lbcurrentL3 != null)
                                        lbcurrentL3.Text = wallbox.ChargingMeterL3.ToString("F0") + " A";
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Like the bulk update, failures are only logged, and the panel may be left partly
                // updated.
                LogHelper.Logger.Error(ex, "UpdateWallboxOfOverviewUI: Error");
            }
        }

        // UI-Operations for Wallbox -----------------------------------------

        private void PanelOverviewButtonWbChangePw_Click(object? sender, EventArgs e)
        {
            // Asks for a new password for the clicked wallbox until the user enters one or
            // declines to retry. It then stores the password, re-checks synchronization and
            // redraws the panel.
            try
            {
                // The pattern match also protects against a null sender. A sender that is not a
                // Button is only logged.
                if (sender is Button button)
                {
                    string wbSerialNumber = string.Empty;
                    string buttonSuffix = string.Empty;

                    // The tag "serial suffix" is split on spaces. If the tag has no space, reading
                    // parts[1] throws, and the outer catch logs it. If the tag is null, the serial
                    // number stays empty and normally no wallbox matches.
                    string? tag = button?.Tag as string;
                    if (tag != null)
                    {
                        string[] parts = tag.Split(' ');
                        wbSerialNumber = parts[0];
                        buttonSuffix = parts[1];
                    }

                    bool keepChangePw = false;
                    // keepChangePw is true only after the user answers Yes to the retry question,
                    // so an empty input followed by Yes shows the InputBox again.
                    do
                    {
                        string pw = InputBox.Show(_translator.Translate("infoMessage1PwButtonOverviewUI"), wbSerialNumber, MessageBoxPosition());
                        // Both null and empty input count as "no password" and lead to the retry
                        // question instead of a change.
                        if (pw != null && pw != string.Empty)
                        {
                            // Change 
                            foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                            {
                                if (wallbox.SerialNumber == wbSerialNumber)
                                {
                                    wallbox.Password = pw;
                                    // Forcing "Not Synchronized" first means
                                    // UpdateWallboxOfOverviewUI accepts this wallbox even if it
                                    // was in another state before. The SynchronizeStateData check
                                    // then marks it "Synchronized" if the new password works.
                                    wallbox.SynchronizeState = "Not Synchronized";
                                    if (wallbox.SynchronizeStateData())
                                    {
                                        wallbox.SynchronizeState = "Synchronized";
                                    }
                                    // UpdateWallboxOfOverviewUI calls SynchronizeStateData again
                                    // and sets the final state and colours. The check just above
                                    // only decides which state string the wallbox has before that
                                    // call.
                                    UpdateWallboxOfOverviewUI(wbSerialNumber);
                                }
                            }
                            // A password was entered, so the loop ends whether or not any wallbox
                            // matched the serial number.
                            keepChangePw = false;
                        }
                        else
                        {
                            // An empty password triggers a Yes/No warning. Yes repeats the prompt
                            // and No ends the dialog.
                            DialogResult retryAnswer = CustomMessageBox.Show(_translator.Translate("error1ChangePwWallbox"), _translator.Translate("error2ChangePwWallbox"), CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                            if (retryAnswer == System.Windows.Forms.DialogResult.No)
                            {
                                keepChangePw = false;
                            }
                            else if (retryAnswer == System.Windows.Forms.DialogResult.Yes)
                            {
                                keepChangePw = true;
                            }
                        }
                    } while (keepChangePw);
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonChangePw_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonChangePw_Click: Error");
            }
        }
        /// <summary>
        /// Refresh button: recovers the serial number from the tag and re-checks that one wallbox
        /// through UpdateWallboxOfOverviewUI. Nothing happens for wallboxes whose state is not one
        /// of the two known strings.
        /// </summary>
        private void PanelOverviewButtonWbRefreshStatus_Click(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    string wbSerialNumber = string.Empty;
                    string buttonSuffix = string.Empty;

                    string? tag = button?.Tag as string;
                    if (tag != null)
                    {
                        // The tag is split the same way as in the other handlers. A tag without a
                        // space throws here, and the exception is logged below.
                        string[] parts = tag.Split(' ');
                        wbSerialNumber = parts[0];
                        buttonSuffix = parts[1];
                    }
                    UpdateWallboxOfOverviewUI(wbSerialNumber);
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonRefreshStatus_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonRefreshStatus_Click: Error");
            }
        }
        /// <summary>
        /// Config button: opens the detailed wallbox view by passing each wallbox with the tagged
        /// serial number to UpdateWallboxUI. The button is shown only to admins on synchronized
        /// wallboxes.
        /// </summary>
        private void PanelOverviewButtonWbOpenConfig_Click(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    string wbSerialNumber = string.Empty;
                    string buttonSuffix = string.Empty;

                    string? tag = button?.Tag as string;
                    if (tag != null)
                    {
                        string[] parts = tag.Split(' ');
                        wbSerialNumber = parts[0];
                        buttonSuffix = parts[1];
                    }

                    // Change
                    foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                    {
                        if (wallbox.SerialNumber == wbSerialNumber)
                        {
                            UpdateWallboxUI(wallbox);
                        }
                    }
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonOpenConfig_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonOpenConfig_Click: Error");
            }
        }
        /// <summary>
        /// Rename button: reloads key/value data, asks for a name of 1 to 16 characters, sends it
        /// to the wallbox, then reloads and redraws so the label shows the name the wallbox
        /// reports.
        /// </summary>
        private void PanelOverviewButtonWbChangeName_Click(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    string wbSerialNumber = string.Empty;
                    string buttonSuffix = string.Empty;

                    string? tag = button?.Tag as string;
                    if (tag != null)
                    {
                        string[] parts = tag.Split(' ');
                        wbSerialNumber = parts[0];
                        buttonSuffix = parts[1];
                    }

                    // Change 
                    foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                    {
                        if (wallbox.SerialNumber == wbSerialNumber)
                        {
                            // This call is not wrapped in its own try, so a failure here skips the
                            // prompt and goes straight to the outer catch.
                            wallbox.SynchronizeKeyValueData();
                            string name = InputBox.Show(_translator.Translate("infoMessage1NameWbButtonOverviewUI"), _translator.Translate("infoMessage2NameWbButtonOverviewUI"), MessageBoxPosition());
                            // Accepts names from 1 to 16 characters. For example, a 17-character
                            // name, an empty input or a cancelled box shows the error message and
                            // changes nothing.
                            if (!string.IsNullOrEmpty(name) && name.Length <= 16)
                            {
                                // The name is sent to the device through RestSetWallboxName; the
                                // local Name field is not set here.
                                wallbox.RestSetWallboxName(name);
                            }
                            else
                            {
                                CustomMessageBox.Show(_translator.Translate("errorMessage1NameWbButtonOverviewUI"), _translator.Translate("errorMessage2NameWbButtonOverviewUI"),
                                                           CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                           CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            // Reading the data back after the REST call is what updates
                            // wallbox.Name for the name label redrawn by
                            // UpdateWallboxOfOverviewUI. This read also happens after a rejected
                            // name.
                            wallbox.SynchronizeKeyValueData();

                            UpdateWallboxOfOverviewUI(wbSerialNumber);
                        }
                    }
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonWbChangeName_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonWbChangeName_Click: Error");
            }
        }
        /// <summary>
        /// IP button of a wallbox panel: asks for the address first, and parses the tag only if
        /// IsValidIpAddress accepts the input.
        /// </summary>
        private void PanelOverviewButtonWbChangeIp_Click(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    // The prompt comes before the tag is parsed, so invalid input shows the error
                    // box even when the tag itself is malformed.
                    string wbIp = InputBox.Show(_translator.Translate("infoMessage1IpWbButtonOverviewUI"), _translator.Translate("infoMessage2IpWbButtonOverviewUI"), MessageBoxPosition());
                    if (IsValidIpAddress(wbIp))
                    {
                        string wbSerialNumber = string.Empty;
                        string buttonSuffix = string.Empty;

                        string? tag = button?.Tag as string;
                        if (tag != null)
                        {
                            string[] parts = tag.Split(' ');
                            wbSerialNumber = parts[0];
                            buttonSuffix = parts[1];
                        }

                        // Change
                        foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                        {
                            if (wallbox.SerialNumber == wbSerialNumber)
                            {
                                wallbox.IpAddress = wbIp;
                                // After changing the address, the whole overview is redrawn
                                // through UpdateOverviewUI rather than just this wallbox's panel.
                                // The redraw happens once for each matching wallbox.
                                UpdateOverviewUI();
                            }
                        }
                    }
                    else
                    {
                        // Show Error-Info
                        CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUIButtonChangeIp"), _translator.Translate("errorMessage2OverviewUIButtonChangeIp"),
                                                             CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                             CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                    }
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonChangeIp_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonChangeIp_Click: Error");
            }
        }

        // UI-Operations for energy meter -----------------------------------------
        private void PanelOverviewButtonMeterChangeIp_Click(object? sender, EventArgs e)
        {
            // Same flow as the wallbox IP handler, but for energy meters. Here the part of the tag
            // before the first space is taken as the meter name, not a serial number.
            try
            {
                if (sender is Button button)
                {
                    string meterIp = InputBox.Show(_translator.Translate("infoMessage1IpEmButtonOverviewUI"), _translator.Translate("infoMessage2IpEmButtonOverviewUI"), MessageBoxPosition());
                    if (IsValidIpAddress(meterIp))
                    {
                        string emName = string.Empty;
                        string buttonSuffix = string.Empty;

                        string? tag = button?.Tag as string;
                        if (tag != null)
                        {
                            // Because the tag is split on spaces, only the text before the first
                            // space is compared with meter.Name. A meter whose name contains a
                            // space therefore never matches.
                            string[] parts = tag.Split(' ');
                            emName = parts[0];
                            buttonSuffix = parts[1];
                        }

                        // Change
                        foreach (var meter in _actualChargingParkConfiguration.Meters)
                        {
                            // Meters are matched by name, so every meter with that name gets the
                            // new address, and each match triggers a full overview redraw.
                            if (meter.Name == emName)
                            {
                                meter.IpAddress = meterIp;
                                UpdateOverviewUI();
                            }
                        }
                    }
                    else
                    {
                        // Show Error-Info
                        CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUIButtonChangeIp"), _translator.Translate("errorMessage2OverviewUIButtonChangeIp"),
                                                             CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                             CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                    }
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonMeterChangeIp_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed tag, is only logged; the meter's address
                // stays as it was before the exception.
                LogHelper.Logger.Error(ex, "PanelOverviewButtonMeterChangeIp_Click: Error");
            }
        }


    }

}
