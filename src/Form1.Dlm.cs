/*
 * Edits the DLM settings panel of Form1 and writes those settings to the wallboxes of the current
 * charging park configuration. The combo box, checked list box and text box handlers copy each
 * user change into the shared _dataSet_Dlm field, which SaveDlmUI and preset saving both read. The
 * Save button first checks the panel, then SaveDlmUI turns _dataSet_Dlm into key/value parameter
 * lists and sends one list to the master wallbox and a shorter list to each selected slave.
 * Loading from the master or from a preset file replaces _dataSet_Dlm and redraws the panel with
 * UpdateDlmUI. Each save or load runs between LockButtonsDlmUI and UnlockButtonsDlmUI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Settings form for Form1
    /// </summary>
    public partial class Form1 : Form
    {

        #region Dlm

        /// <summary>
        /// Save the DLM values to the master and slave wallboxes
        /// </summary>
        private bool SaveDlmUI()
        {
            // Returns true only when the master accepted its parameters and every selected slave
            // accepted its own. A slave failure clears the flag, but nothing after the master call
            // can set it. When an exception escapes, the flag keeps whatever value it had at that
            // moment.
            bool success = false;
            string value = string.Empty;
            // If no configured wallbox or meter matches the names in _dataSet_Dlm, these newly
            // created instances are the ones used below.
            Wallbox wallbox = new Wallbox();
            Meter meter = new Meter();
            int intValue = 0;
            string flagValue = string.Empty;
            string limit1 = string.Empty;
            string limit2 = string.Empty;
            string limit3 = string.Empty;

            try
            {
                // determine wallboxes

                foreach (var wb in _actualChargingParkConfiguration.Wallboxes)
                {
                    // Every wallbox is scanned without a break, so if serial numbers repeat, the
                    // last match is used. The meter loop below works the same way.
                    if (wb.SerialNumber == _dataSet_Dlm.MasterWallbox)
                    {
                        wallbox = wb;
                    }
                }

                // determine meter
                foreach (var me in _actualChargingParkConfiguration.Meters)
                {
                    if (me.Name == _dataSet_Dlm.Meter)
                    {
                        meter = me;
                    }
                }


                // master wallbox parameters
                value += "{\"key\":\"DlmSlaveEnableSolar_dlm\",\"value\":0},";
                // value collects comma-separated JSON objects of the form {"key":…,"value":…}
                // without enclosing brackets. Every entry ends with a comma except the one
                // appended last, so any entry added after it must start with a comma.
                value += "{\"key\":\"DlmSolarMode_dlm\",\"value\":0},";
                value += "{\"key\":\"PhaseSwitchingModule_vehicleif\",\"value\":0},";
                // Mode 1 is written to the master, while slaves get mode 3 further down. Both
                // share the same discovery network id.
                value += "{\"key\":\"DlmMode_dlm\",\"value\":1},";
                intValue = _dataSet_Dlm.GroupId;
                // GroupId is kept within 0..100 by the text box handler; for example, 5 gives
                // "value":5.
                value += "{\"key\":\"DlmDiscoveryNetworkId_dlm\",\"value\":" + intValue.ToString() + "},";
                value += "{\"key\":\"DlmDiscoveryDisableBroadcast_dlm\",\"value\":0},";

                // Boolean settings become the JSON numbers 1 or 0. flagValue is reused for the IT
                // network flag below.
                if (_dataSet_Dlm.ImbalanceProtection == true)
                {
                    flagValue = "1";
                }
                else
                {
                    flagValue = "0";
                }
                value += "{\"key\":\"DlmCurrImbalanceLimitEnabled_dlm\",\"value\":" + flagValue + "},";

                // Fixed value, written whatever the data set holds.
                value += "{\"key\":\"DlmCurrImbalanceLimit_dlm\",\"value\":16},";

                if (_dataSet_Dlm.ItNetworkAvailable == true)
                {
                    flagValue = "1";
                }
                else
                {
                    flagValue = "0";
                }

                value += "{\"key\":\"DlmITNetworkEnabled_dlm\",\"value\":" + flagValue + "},";


                limit1 = _dataSet_Dlm.SubDistributionLimit1.ToString();
                limit2 = _dataSet_Dlm.SubDistributionLimit2.ToString();
                limit3 = _dataSet_Dlm.SubDistributionLimit3.ToString();

                // The three sub-distribution limits become one JSON array in the order 1, 2, 3, so
                // values 32, 32 and 25 produce "value":[32,32,25]. The operator and main
                // distribution limits follow the same pattern.
                value += "{\"key\":\"DlmPhaseLimit_dlm\",\"value\":[" + limit1 + "," + limit2 + "," + limit3 + "]},";

                limit1 = _dataSet_Dlm.OperatorSubDistributionLimit1.ToString();
                limit2 = _dataSet_Dlm.OperatorSubDistributionLimit2.ToString();
                limit3 = _dataSet_Dlm.OperatorSubDistributionLimit3.ToString();

                value += "{\"key\":\"DlmOperatorLimit_dlm\",\"value\":[" + limit1 + "," + limit2 + "," + limit3 + "]},";

                intValue = _dataSet_Dlm.MinimumCurrent;
                value += "{\"key\":\"DlmMinCurrentRating_dlm\",\"value\":" + intValue.ToString() + "},";
                // Fixed value, sent in the same form to the master and to every slave.
                value += "{\"key\":\"DlmDisconnectedLimit_dlm\",\"value\":6},";

                // This flag follows the meter combo box: index 0 there clears it, and any other
                // choice sets it and stores the meter name looked up above.
                if (_dataSet_Dlm.ExternalMeterEnable == true)
                {
                    value += "{\"key\":\"DlmExternalMeterEnabled_dlm\",\"value\":1},";

                    // intValue is reused here, and its value before these calls is the
                    // MinimumCurrent written above.
                    meter.GetLocationValue(meter.Location, ref intValue);

                    // The meter turns its location into the number sent here.
                    value += "{\"key\":\"DlmExternalMeterLocation_dlm\",\"value\":" + intValue.ToString() + "},";

                    meter.GetModelValue(meter.Model, ref intValue);

                    value += "{\"key\":\"ConfigSecond_meter\",\"value\":" + intValue.ToString() + "},";

                    // The IP address is written as a quoted JSON string, and the port is written
                    // unquoted as a number.
                    value += "{\"key\":\"SecondMeterIPAddress_meter\",\"value\":\"" + meter.IpAddress + "\"},";

                    value += "{\"key\":\"SecondMeterTCPPortNumber_meter\",\"value\":" + meter.Port + "},";
                }
                else
                {
                    value += "{\"key\":\"DlmExternalMeterEnabled_dlm\",\"value\":0},";
                    // Without an external meter, only the enable flag and the second-meter config
                    // are sent; the meter's address, port and location are not written.
                    value += "{\"key\":\"ConfigSecond_meter\",\"value\":3},";
                }

                limit1 = _dataSet_Dlm.MainDistributionLimit1.ToString();
                limit2 = _dataSet_Dlm.MainDistributionLimit2.ToString();
                limit3 = _dataSet_Dlm.MainDistributionLimit3.ToString();

                // This is the last entry of the master list, so it carries no trailing comma.
                value += "{\"key\":\"DlmExternalMeterMainDistLimit_dlm\",\"value\":[" + limit1 + "," + limit2 + "," + limit3 + "]}";

                // send rest api command
                if (wallbox.RestSetMultipleParameter(value, MessageBoxPosition(), _translator) == true)
                {
                    // Only the master's result sets the flag. A failure there is logged below, and
                    // the slaves are still configured either way.
                    success = true;
                }
                else
                {
                    LogHelper.Logger.Error("SaveDlmUI: Error while saving DLM parameters to the wallbox");
                }

                // slave wallbox parameters
                foreach (var wb in _actualChargingParkConfiguration.Wallboxes)
                {
                    // Each configured wallbox is matched against each selected slave serial, so a
                    // selected serial that is not in the configuration is skipped without a
                    // message.
                    foreach (var serialnumber in _dataSet_Dlm.SlaveWallboxes)
                    {
                        if (wb.SerialNumber == serialnumber)
                        {
                            wallbox = wb;

                            // Start a fresh list so that none of the master entries reach a slave.
                            value = string.Empty;

                            value += "{\"key\":\"DlmSlaveEnableSolar_dlm\",\"value\":0},";
                            value += "{\"key\":\"DlmSolarMode_dlm\",\"value\":0},";
                            value += "{\"key\":\"PhaseSwitchingModule_vehicleif\",\"value\":0},";
                            value += "{\"key\":\"DlmExternalMeterEnabled_dlm\",\"value\":0},";
                            value += "{\"key\":\"ConfigSecond_meter\",\"value\":3},";
                            // Slaves get the external meter disabled and only the group, minimum
                            // current and disconnected limit values. The distribution limits and
                            // the imbalance and IT network settings go only to the master.
                            value += "{\"key\":\"DlmMode_dlm\",\"value\":3},";
                            intValue = _dataSet_Dlm.GroupId;
                            value += "{\"key\":\"DlmDiscoveryNetworkId_dlm\",\"value\":" + intValue.ToString() + "},";

                            intValue = _dataSet_Dlm.MinimumCurrent;
                            value += "{\"key\":\"DlmMinCurrentRating_dlm\",\"value\":" + intValue.ToString() + "},";
                            // This is the last slave entry, so it has no trailing comma.
                            value += "{\"key\":\"DlmDisconnectedLimit_dlm\",\"value\":6}";

                            // send rest api command
                            if (wallbox.RestSetMultipleParameter(value, MessageBoxPosition(), _translator) == false)
                            {
                                // A rejected slave call is logged, and the loop goes on with the
                                // remaining slaves.
                                LogHelper.Logger.Error("Error while saving DLM parameters to the wallbox");
                                success = false;
                            }

                        }
                    }

                }

            }
            catch (Exception exp)
            {
                // An exception ends the slave loop, so slaves after the failing point receive
                // nothing.
                LogHelper.Logger.Error(exp, "SaveDlmUI: Error while saving solar DLM parameters to the wallbox");

                // The user sees this box only for exceptions; a rejected REST call is only logged
                // and reported through the return value.
                CustomMessageBox.Show(_translator.Translate("error1SaveDlmUI"), _translator.Translate("error2SaveDlmUI"),
                    CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }

            return success;
        }

        /// <summary>
        /// Checked list box: SelectedIndexChanged event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelDlmCheckedListBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                var checkedListBox = sender as CheckedListBox;

                if (checkedListBox != null)
                {
                    if (checkedListBox.Name == "checkedListBoxWallboxSlaveDlm")
                    {
                        // The field gets a new list built from the currently checked items, so
                        // unchecked serials drop out and null items are skipped.
                        List<string> list = new List<string>();

                        foreach (var item in checkedListBox.CheckedItems)
                        {
                            string? s = item?.ToString();

                            if (s != null)
                            {
                                list.Add(s);
                            }
                        }

                        _dataSet_Dlm.SlaveWallboxes = list;
                    }
                    else
                    {
                        // Only the slave list box is handled here; any other sender name is
                        // logged.
                        LogHelper.Logger.Error("PanelDlmCheckedListBox_SelectedIndexChanged: SelectedIndexChanged event error - default reached");
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Logger.Error(exp, "PanelDlmCheckedListBox_SelectedIndexChanged: SelectedIndexChanged event error");
            }
        }

        /// <summary>
        /// Button: Click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelDlmControlButtons_Click(object? sender, EventArgs e)
        {
            try
            {
                var button = sender as Button;

                if (button != null)
                {
                    string tag0 = string.Empty;
                    string tag1 = string.Empty;

                    // Button tags hold two words separated by a space, and only the second word
                    // selects the action. A null tag leaves tag1 empty and reaches the default
                    // case. A tag without a space makes tagParts[1] throw, which the outer catch
                    // logs.
                    string? tag = button.Tag as string;

                    if (tag != null)
                    {
                        string[] tagParts = tag.Split(' ');

                        tag0 = tagParts[0];
                        tag1 = tagParts[1];
                    }

                    switch (tag1)
                    {
                        case "Back":

                            // Back returns to the overview without locking buttons or saving
                            // anything.
                            UpdateOverviewUI();

                            break;

                        case "Save":

                            // UnlockButtonsDlmUI runs after the inner try/catch, so the buttons
                            // are unlocked even when saving throws.
                            LockButtonsDlmUI();
                            
                            try
                            {
                                bool allUpdatesReceived = false;
                                bool allComboboxes = true;
                                bool atLeastOneWallboxSlave = false;

                                Panel? panel = flowLayoutPanelMain.Controls["panelDlm"] as Panel;

                                if (panel != null)
                                {
                                    // Every combo box in the panel must have a selection; a single
                                    // box with SelectedIndex -1 blocks the save.
                                    foreach (var control in panel.Controls)
                                    {
                                        ComboBox? comboBox = control as ComboBox;

                                        if (comboBox != null)
                                        {
                                            if (comboBox.SelectedIndex < 0)
                                            {
                                                allComboboxes = false;
                                            }
                                        }
                                    }

                                    var clb = panel.Controls["checkedListBoxWallboxSlaveDlm"] as CheckedListBox;

                                    if (clb != null)
                                    {
                                        // This check reads the list box itself, not
                                        // _dataSet_Dlm.SlaveWallboxes.
                                        if (clb.CheckedItems.Count > 0)
                                        {
                                            atLeastOneWallboxSlave = true;
                                        }
                                    }
                                }


                                // All three conditions must hold before anything is sent.
                                // CheckValues is the data set's own validation, and any failed
                                // condition only shows an error text in textBoxDlm.
                                if (allComboboxes && atLeastOneWallboxSlave && _dataSet_Dlm.CheckValues())
                                {
                                    if (SaveDlmUI() == true)
                                    {
                                        allUpdatesReceived = true;
                                    }

                                    TextBox? textBox = flowLayoutPanelControl.Controls["textBoxDlm"] as TextBox;

                                    // The status text can tell only full success from any failure,
                                    // because SaveDlmUI returns a single flag for the master and
                                    // all slaves together.
                                    if (allUpdatesReceived == true)
                                    {
                                        if (textBox != null)
                                        {
                                            textBox.Text = _translator.Translate("infoMessage1DlmControlButtonsClick");
                                        }
                                    }
                                    else
                                    {
                                        if (textBox != null)
                                        {
                                            textBox.Text = _translator.Translate("infoMessage2DlmControlButtonsClick");
                                        }
                                    }
                                }
                                else
                                {
                                    TextBox? textBox = flowLayoutPanelControl.Controls["textBoxDlm"] as TextBox;

                                    if (textBox != null)
                                    {
                                        textBox.Text = _translator.Translate("errorMessage1DlmControlButtonsClick");
                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                LogHelper.Logger.Error(exp, "PanelDlmControlButtons_Click: Error saving values to wallbox");
                                
                                CustomMessageBox.Show(_translator.Translate("errorMessage5DlmControlButtonsClick"), "",
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsDlmUI();

                            break;

                        case "LoadWallboxValues":

                            LockButtonsDlmUI();
                            
                            try
                            {
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    // The whole data set is replaced by the values read back from
                                    // the master. If no configured wallbox matches the master
                                    // serial, or the master gives no values, the current values
                                    // stay unchanged.
                                    if (_dataSet_Dlm.MasterWallbox == wallbox.SerialNumber)
                                    {
                                        DataSet_Dlm? dataSet = new DataSet_Dlm();

                                        if (wallbox.GetDataSetDlm(ref dataSet))
                                        {
                                            _dataSet_Dlm = dataSet;
                                        }

                                        // UpdateDlmUI runs even when reading from the wallbox
                                        // fails, and then it redraws the unchanged values.
                                        UpdateDlmUI();
                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                LogHelper.Logger.Error(exp, "PanelDlmControlButtons_Click: Error loading wallbox values");
                                
                                CustomMessageBox.Show(_translator.Translate("errorMessage4DlmControlButtonsClick"), "",
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsDlmUI();

                            break;

                        case "LoadPresetValues":

                            LockButtonsDlmUI();
                            
                            try
                            {
                                string pathFile = string.Empty;

                                // This returns false when no file is chosen, and then nothing
                                // changes.
                                if (GetLoadFilePath(ref pathFile, FileFormat.PresetDataDlm, "DLM") == true)
                                {
                                    // Deserialize
                                    DataSet_Dlm? dataSet = JsonSerializer.Deserialize<DataSet_Dlm>(File.ReadAllText(pathFile));

                                    // Invalid JSON throws and reaches the catch with the current
                                    // values untouched. A file holding only null deserializes to
                                    // null, and then the current data set is reset to defaults.
                                    if (dataSet != null)
                                    {
                                        _dataSet_Dlm = dataSet;
                                    }
                                    else
                                    {
                                        _dataSet_Dlm.SetToDefault();
                                    }
                                    
                                    UpdateDlmUI();
                                }
                            }
                            catch (Exception exp)
                            {
                                LogHelper.Logger.Error(exp, "PanelDlmControlButtons_Click: Error loading preset values");
                                
                                CustomMessageBox.Show(_translator.Translate("errorMessage2DlmControlButtonsClick"), "",
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsDlmUI();

                            break;

                        case "SavePresetValues":

                            LockButtonsDlmUI();
                            
                            try
                            {
                                string pathFile = string.Empty;

                                if (GetSaveFilePath(ref pathFile, FileFormat.PresetDataDlm, "DLM") == true)
                                {
                                    // Serialize
                                    string jsonString = JsonSerializer.Serialize(_dataSet_Dlm);

                                    // WriteAllText replaces any existing file. The whole data set,
                                    // including the master and slave serials, is stored in the
                                    // preset.
                                    File.WriteAllText(pathFile, jsonString);
                                }
                            }
                            catch (Exception exp)
                            {
                                LogHelper.Logger.Error(exp, "PanelDlmControlButtons_Click: Error saving preset values");
                                
                                CustomMessageBox.Show(_translator.Translate("errorMessage3DlmControlButtonsClick"), "",
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsDlmUI();

                            break;

                        default:

                            // The default case also unlocks the buttons, although nothing was
                            // locked on this path.
                            LogHelper.Logger.Error("PanelDlmControlButtons_Click: Button Clicked event error - default reached");
                            
                            UnlockButtonsDlmUI();

                            break;
                    };
                }
            }
            catch (Exception exp)
            {
                LogHelper.Logger.Error(exp, "PanelDlmControlButtons_Click: Control button error");
            }
        }

        /// <summary>
        /// Combobox: SelectedIndexChanged event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelDlmComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                var comboBox = sender as ComboBox;

                if (comboBox != null)
                {
                    // A combo box with no selected item yields null text, and that case is only
                    // logged below.
                    var text = comboBox.SelectedItem?.ToString();

                    if (text != null)
                    {
                        switch (comboBox.Name)
                        {
                            case "comboBoxWallboxMasterDlm":

                                // After the master is set, the slave list is refilled with every
                                // other configured wallbox, so the master cannot be picked as its
                                // own slave.
                                if (comboBox.SelectedIndex >= 0)
                                {
                                    _dataSet_Dlm.MasterWallbox = text;
                                }

                                // Reset entries in checklist box
                                Panel? panel = flowLayoutPanelMain.Controls["panelDlm"] as Panel;

                                if (panel != null)
                                {
                                    var clb = panel.Controls["checkedListBoxWallboxSlaveDlm"] as CheckedListBox;

                                    if (clb != null)
                                    {
                                        // Clearing the items drops all checks.
                                        // _dataSet_Dlm.SlaveWallboxes is not changed here; it is
                                        // rebuilt only when the checked list box handler runs
                                        // again.
                                        clb.Items.Clear();

                                        foreach (var wb in _actualChargingParkConfiguration.Wallboxes)
                                        {
                                            if (wb.SerialNumber != _dataSet_Dlm.MasterWallbox)
                                            {
                                                clb.Items.Add(wb.SerialNumber);
                                            }
                                        }
                                    }
                                }

                                break;

                            case "comboBoxMeterDlm":
                                // Index 0 means no external meter: only the enable flag is
                                // cleared, and the previous meter name stays in the data set.
                                if (comboBox.SelectedIndex == 0)
                                {
                                    _dataSet_Dlm.ExternalMeterEnable = false;
                                }
                                else
                                {
                                    _dataSet_Dlm.Meter = text;
                                    _dataSet_Dlm.ExternalMeterEnable = true;
                                }
                                break;

                            case "comboBoxMcDlm":

                                // Convert.ToInt32 throws on non-numeric text. The outer catch logs
                                // it, and MinimumCurrent keeps its old value.
                                _dataSet_Dlm.MinimumCurrent = Convert.ToInt32(text);

                                break;

                            case "comboBoxCiDlm":

                                // Only the exact texts "On" and "Off" change the flag, and any
                                // other text leaves it as it was. The IT network box below works
                                // the same way.
                                if (text == "On")
                                {
                                    _dataSet_Dlm.ImbalanceProtection = true;
                                }
                                else if (text == "Off")
                                {
                                    _dataSet_Dlm.ImbalanceProtection = false;
                                }

                                break;

                            case "comboBoxInDlm":

                                if (text == "On")
                                {
                                    _dataSet_Dlm.ItNetworkAvailable = true;
                                }
                                else if (text == "Off")
                                {
                                    _dataSet_Dlm.ItNetworkAvailable = false;
                                }

                                break;

                            default:
                                LogHelper.Logger.Error("PanelDlmComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error - default reached");
                                break;
                        }
                    }
                    else
                    {
                        LogHelper.Logger.Error("PanelDlmComboBox_SelectedIndexChanged: Combobox SelectedItem == null");
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Logger.Error(exp, "PanelDlmComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error");
            }
        }

        /// <summary>
        /// Textbox: TextChanged event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelDlmTextBox_TextChanged(object? sender, EventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;

                if (textBox != null)
                {
                    if (textBox.Name == "textBoxGroupIdDlm")
                    {
                        // Convert.ToInt32 throws a FormatException on empty or non-numeric text.
                        // So clearing the box or typing a letter is logged by the catch, and
                        // GroupId keeps its last value.
                        int id = Convert.ToInt32(textBox.Text);
                        // Clamp the value to 0..100: "150" becomes 100 and "-3" becomes 0.
                        if (id < 0)
                        {
                            id = 0;
                        }
                        else if (id > 100)
                        {
                            id = 100;
                        }
                        // Writing the clamped text back raises TextChanged again when it differs,
                        // for example "150" to "100" or "007" to "7". The second pass finds an
                        // in-range value and writes the same text.
                        textBox.Text = id.ToString();

                        _dataSet_Dlm.GroupId = id; 
                    }
                    else
                    {
                        // Only textBoxGroupIdDlm is handled; any other text box is logged.
                        LogHelper.Logger.Error("Textbox TextChanged event error - default reached");
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Logger.Error(exp, "Textbox triple TextChanged event error");
            }
        }
        #endregion
    }
}
