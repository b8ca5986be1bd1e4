/*
 * Drives the solar and load-management panel of the main form. Edits in its limit text boxes are
 * clamped and stored in the shared _dataSet_SolarDlm, and the panel's control buttons move that
 * data set between the UI, preset files and a wallbox. SaveSolarDlmUI combines the data set with
 * the chosen meter's model, address, port and location into one list of key/value entries. It
 * sends that list to the wallbox whose serial number the data set names. The button handler locks
 * the panel buttons around each longer action and unlocks them afterwards, whether the action
 * worked or only logged an error. Each handler catches its own exceptions and logs them through
 * LogHelper.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using static Wallbox_Verwaltungs_Tool.CustomMessageBox;

namespace Wallbox_Verwaltungs_Tool;

public partial class Form1 : Form
{
    /// <summary>
    /// Builds the parameter payload for the wallbox named in _dataSet_SolarDlm and sends it in a
    /// single RestSetMultipleParameter call. It returns true only when that call reports success.
    /// An exception while building or sending is logged, shown as a translated error box and turned
    /// into false. A false return from the call itself is only logged. The Save button calls this
    /// only after it has found a wallbox with the matching serial number.
    /// </summary>
    private bool SaveSolarDlmUI()
    {
        var result = false;
        var sendDataCharger = string.Empty;
        // If no configured wallbox carries the data set's serial number, this freshly constructed
        // instance is the one asked to send.
        var wallbox = new Wallbox();

        // Likewise, a freshly constructed Meter supplies the model, address, port and location
        // when no configured meter name matches.
        var meter = new Meter();
        // Shared by every numeric entry below: it is passed by ref to the two meter lookups and
        // set by the mode branches, so each entry appends whatever the step just before it stored.
        var intValue = 0;
        string stringValue;

        // Reused for the three per-phase arrays; each array overwrites all three before building
        // its entry.
        string value1, value2, value3;

        try
        {
            // There is no break, so if several wallboxes share the serial number the last one in
            // the list is used.
            foreach (var w in _actualChargingParkConfiguration.Wallboxes)
            {
                if (w.SerialNumber == _dataSet_SolarDlm.Wallbox)
                {
                    wallbox = w;
                }
            }

            // Meters are matched by name, again keeping the last match in list order.
            foreach (var m in _actualChargingParkConfiguration.Meters)
            {
                if (m.Name == _dataSet_SolarDlm.Meter)
                {
                    meter = m;
                }
            }


            // The payload is a comma-separated run of key/value JSON objects with no enclosing
            // brackets. Every entry except the last ends with a comma, so an entry added in
            // between must keep that pattern. The bracketed index in each trailing comment gives
            // the entry's position. Entries [0] to [5] are fixed values sent on every save,
            // whatever the data set holds.
            sendDataCharger += "{\"key\":\"DlmSlaveEnableSolar_dlm\",\"value\":1},"; // [0] PV value
            sendDataCharger += "{\"key\":\"DlmDisconnectedLimit_dlm\",\"value\":6},"; // [1] PV value
            sendDataCharger += "{\"key\":\"DlmMode_dlm\",\"value\":1},"; // [2] PV value
            sendDataCharger += "{\"key\":\"DlmCurrImbalanceLimit_dlm\",\"value\":16},"; // [3] PV value
            sendDataCharger += "{\"key\":\"DlmExternalMeterEnabled_dlm\",\"value\":1},"; // [4] PV value
            sendDataCharger += "{\"key\":\"DlmDiscoveryNetworkId_dlm\",\"value\":1},"; // [5] PV value


            // external meter type
            meter.GetModelValue(meter.Model, ref intValue);
            // The model code is whatever GetModelValue leaves in intValue, inserted unquoted. In
            // the next two entries the meter address goes in between quotes as a JSON string,
            // while the port is inserted bare and must therefore render as a number.
            sendDataCharger += "{\"key\":\"ConfigSecond_meter\",\"value\":" + intValue + "},"; // [6] PV value

            // external meter IP
            sendDataCharger += "{\"key\":\"SecondMeterIPAddress_meter\",\"value\":\"" + meter.IpAddress + "\"},"; // [7] PV value

            // external meter Port
            sendDataCharger += "{\"key\":\"SecondMeterTCPPortNumber_meter\",\"value\":" + meter.Port + "},"; // [8] PV value

            // imbalance check enabled
            if (_dataSet_SolarDlm.ImbalanceProtection)
            {
                // Flags travel as the unquoted digits 1 and 0 rather than JSON true/false; for
                // example, ImbalanceProtection true becomes value 1 in entry [9].
                stringValue = "1";
            }
            else
            {
                stringValue = "0";
            }

            sendDataCharger += "{\"key\":\"DlmCurrImbalanceLimitEnabled_dlm\",\"value\":" + stringValue + "},"; // [9] PV value

            // it network enabled
            if (_dataSet_SolarDlm.ItNetworkAvailable)
            {
                // Same 1/0 encoding for the network flag in entry [10].
                stringValue = "1";
            }
            else
            {
                stringValue = "0";
            }

            sendDataCharger += "{\"key\":\"DlmITNetworkEnabled_dlm\",\"value\":" + stringValue + "},"; // [10] PV value


            // Each three-phase limit goes out as a JSON array in phase order 1, 2, 3. For example,
            // sub-distribution limits 16, 16 and 20 give the value [16,16,20].
            value1 = _dataSet_SolarDlm.SubDistributionLimit1.ToString();
            value2 = _dataSet_SolarDlm.SubDistributionLimit2.ToString();
            value3 = _dataSet_SolarDlm.SubDistributionLimit3.ToString();
            sendDataCharger += "{\"key\":\"DlmPhaseLimit_dlm\",\"value\":[" + value1 + "," + value2 + "," + value3 + "]},"; // [11] PV value  

            // Operator limits use the same array format in entry [12].
            value1 = _dataSet_SolarDlm.OperatorSubDistributionLimit1.ToString();
            value2 = _dataSet_SolarDlm.OperatorSubDistributionLimit2.ToString();
            value3 = _dataSet_SolarDlm.OperatorSubDistributionLimit3.ToString();
            sendDataCharger += "{\"key\":\"DlmOperatorLimit_dlm\",\"value\":[" + value1 + "," + value2 + "," + value3 + "]},"; // [12] PV value  

            // The minimum current is a single unquoted number.
            sendDataCharger += "{\"key\":\"DlmMinCurrentRating_dlm\",\"value\":" + _dataSet_SolarDlm.MinimumCurrent.ToString() + "},"; // [13] PV value  

            //meter location
            meter.GetLocationValue(meter.Location, ref intValue);
            // The location code is whatever GetLocationValue leaves in intValue, which still held
            // the model code before this call.
            sendDataCharger += "{\"key\":\"DlmExternalMeterLocation_dlm\",\"value\":" + intValue + "},"; // [14] PV value  

            // main distribution
            value1 = _dataSet_SolarDlm.MainDistributionLimit1.ToString();
            value2 = _dataSet_SolarDlm.MainDistributionLimit2.ToString();
            value3 = _dataSet_SolarDlm.MainDistributionLimit3.ToString();
            // Main distribution limits close the array entries, again in phase order.
            sendDataCharger += "{\"key\":\"DlmExternalMeterMainDistLimit_dlm\",\"value\":[" + value1 + "," + value2 + "," + value3 + "]},"; // [15] PV value  

            // solar charging mode
            if (_dataSet_SolarDlm.SolarChargingMode == "DLM standard")
            {
                // The solar mode labels map to codes 0, 1 and 3, and code 2 is not produced by
                // these branches. The comparisons are exact and case-sensitive, so any other text,
                // including null, is sent as 0 like "DLM standard".
                intValue = 0;
            }
            else if (_dataSet_SolarDlm.SolarChargingMode == "PV surplus")
            {
                intValue = 1;
            }
            else if (_dataSet_SolarDlm.SolarChargingMode == "PV surplus + grid support")
            {
                intValue = 3;
            }
            else
            {
                intValue = 0;
            }

            sendDataCharger += "{\"key\":\"DlmSolarMode_dlm\",\"value\":" + intValue + "},"; // [16] PV value  

            // phase switching mode
            if (_dataSet_SolarDlm.PhaseSwitchingMode == "No phase switching")
            {
                // The phase switching labels map to 0 and 2, and any other text is sent as 0.
                intValue = 0;
            }
            else if (_dataSet_SolarDlm.PhaseSwitchingMode == "1/3-phase switching")
            {
                intValue = 2;
            }
            else
            {
                intValue = 0;
            }

            // The final entry carries no trailing comma and so closes the list.
            sendDataCharger += "{\"key\":\"PhaseSwitchingModule_vehicleif\",\"value\":" + intValue + "}"; // [17] PV value  

            // The form's message position and translator go along with the payload. Only a true
            // return marks the save as successful.
            if (wallbox.RestSetMultipleParameter(sendDataCharger, MessageBoxPosition(), _translator))
            {
                result = true;
            }
            else
            {
                // This path only logs and shows no box from this method. The caller reports the
                // failure through its status text.
                LogHelper.Logger.Error("SaveSolarDlmUI: Error while saving solar DLM parameters to the wallbox");
            }
        }
        catch (Exception ex)
        {
            LogHelper.Logger.Error(ex, "SaveSolarDlmUI: Error while saving solar DLM parameters to the wallbox");
            // The box appears here only for exceptions. The caller still receives false and writes
            // its own failure status.
            CustomMessageBox.Show(_translator.Translate("errorMessage1SaveSolarDlmUI"), "", CustomMessageBoxButtons.Ok, CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
        }

        // Stays false unless the wallbox call returned true.
        return result;
    }

    /// <summary>
    /// Handles every control button of the panel. Each button's Tag must hold two space-separated
    /// words, the panel and the action; for example, a tag "X Save" yields panel X and action Save.
    /// Only the action decides what happens. Load, save and preset actions lock the panel buttons
    /// first and unlock them after their own try/catch.
    /// </summary>
    private void PanelSolarDlmControlButtons_Click(object sender, EventArgs e)
    {
        try
        {
            // Senders that are not buttons are ignored without logging.
            if (sender is Button senderButton)
            {
                try
                {
                    // Stays empty when the Tag is missing or not a string, which leads to the
                    // default case.
                    var action = string.Empty;
                    var panel = string.Empty;

                    if (senderButton?.Tag is string buttonTag)
                    {
                        // A tag without a space splits into one element, so reading index 1
                        // throws. The inner catch then logs it before any buttons were locked.
                        var tagArray = buttonTag.Split(' ');
                        panel = tagArray[0];
                        action = tagArray[1];
                    }

                    // An empty or unknown action reaches default, which logs and unlocks the
                    // buttons although this path locked none.
                    switch (action)
                    {
                        case "Back":
                            // Back only returns to the overview and does not touch the button
                            // lock.
                            UpdateOverviewUI();
                            break;
                        case "Save":
                            var saveSucceeded = false;
                            var clickable = true;

                            //panel locking
                            LockButtonsSolarDlmUI();

                            // The lock comes before this try and the unlock after its catch, so
                            // the buttons are released whether saving succeeds, fails or throws.
                            // The load and preset cases repeat this pattern.
                            try
                            {
                                if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                                {
                                    // Only direct children of the panel are checked. A ComboBox
                                    // with no selection (SelectedIndex -1) blocks the save.
                                    foreach (Control control in panelSolarDlm.Controls)
                                    {
                                        if (control is ComboBox comboBox && comboBox.SelectedIndex < 0)
                                        {
                                            clickable = false;
                                        }
                                    }
                                }

                                // Because && short-circuits, CheckValues runs only when every
                                // combo box has a selection. Either failure shows the same error
                                // text and nothing is sent.
                                if (clickable && _dataSet_SolarDlm.CheckValues())
                                {
                                    // A save is attempted for each wallbox whose serial number
                                    // matches, and saveSucceeded reflects only the last attempt.
                                    // With no match it stays false and the failure text is shown.
                                    foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                    {
                                        if (wallbox.SerialNumber == _dataSet_SolarDlm.Wallbox)
                                        {
                                            if ( SaveSolarDlmUI() )
                                            {
                                                saveSucceeded = true;
                                            }
                                            else 
                                            { 
                                                saveSucceeded = false; 
                                            }
                                        }
                                    }

                                    // The status box lives in flowLayoutPanelControl, not in the
                                    // panel itself. If it is not found, the outcome is not shown
                                    // anywhere.
                                    if (flowLayoutPanelControl.Controls["textBoxSolarDlm"] is TextBox textBoxSolarDlm)
                                    {
                                        if (saveSucceeded)
                                        {
                                            textBoxSolarDlm.Text = _translator.Translate("infoMessage1SolarDlmControlButtonsClick");
                                        }
                                        else
                                        {
                                            textBoxSolarDlm.Text = _translator.Translate("infoMessage2SolarDlmControlButtonsClick");
                                        }
                                    }
                                }
                                else
                                {
                                    // Update status message in UI
                                    if (flowLayoutPanelControl.Controls["textBoxSolarDlm"] is TextBox textBoxSolarDlm)
                                    {
                                        textBoxSolarDlm.Text = _translator.Translate("errorMessage1SolarDlmControlButtonsClick");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Error saving values to wallbox");
                                CustomMessageBox.Show(_translator.Translate("errorMessage5SolarDlmControlButtonsClick"), "", CustomMessageBoxButtons.Ok, CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            // Reached after both the success path and the catch above.
                            UnlockButtonsSolarDlmUI();
                            break;
                        case "LoadWallboxValues":
                            //panel locking
                            LockButtonsSolarDlmUI();

                            try
                            {
                                // Each matching wallbox is read in turn, and the panel is redrawn
                                // after every read, even one that reported no values.
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (_dataSet_SolarDlm.Wallbox == wallbox.SerialNumber)
                                    {
                                        // The fresh data set replaces the current one only when
                                        // GetDataSetSolarDlm reports values. A failed read
                                        // therefore leaves the previous values unchanged.
                                        DataSet_SolarDlm newSolarDlm = new DataSet_SolarDlm();
                                        if (wallbox.GetDataSetSolarDlm(ref newSolarDlm))
                                        {
                                            _dataSet_SolarDlm = newSolarDlm;
                                        }
                                        UpdateSolarDlmUI();
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Error loading wallbox values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage4SolarDlmControlButtonsClick"), "", CustomMessageBoxButtons.Ok, CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsSolarDlmUI();
                            break;
                        case "LoadPresetValues":
                            //panel locking
                            LockButtonsSolarDlmUI();

                            try
                            {
                                var fileName = string.Empty;
                                // Nothing is read unless GetLoadFilePath returns true with
                                // fileName filled in. Otherwise the current data set and the UI
                                // stay as they were.
                                if (GetLoadFilePath(ref fileName, FileFormat.PresetDataSolarDlm, "SolarDlm"))
                                {
                                    // Malformed JSON makes JsonSerializer throw. The catch below
                                    // handles it and the data set stays unchanged. A file whose
                                    // content is the JSON literal null deserialises to null
                                    // instead and reaches the else branch.
                                    var dataSet = JsonSerializer.Deserialize<DataSet_SolarDlm>(File.ReadAllText(fileName));

                                    if (dataSet != null)
                                    {
                                        _dataSet_SolarDlm = dataSet;
                                    }
                                    else
                                    {
                                        // A null result resets the current data set to its
                                        // defaults rather than keeping the previous values.
                                        _dataSet_SolarDlm.SetToDefault();
                                    }

                                    // Redraws the panel from whichever data set is now current,
                                    // loaded or defaulted.
                                    UpdateSolarDlmUI();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Error loading preset values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage2SolarDlmControlButtonsClick"), "", CustomMessageBoxButtons.Ok, CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsSolarDlmUI();
                            break;
                        case "SavePresetValues":
                            //panel locking
                            LockButtonsSolarDlmUI();

                            try
                            {
                                var fileName = string.Empty;
                                // Only runs when GetSaveFilePath returns true with a file name.
                                if (GetSaveFilePath(ref fileName, FileFormat.PresetDataSolarDlm, "SolarDlm"))
                                {
                                    // Serialises the whole current data set with default options,
                                    // the same shape that LoadPresetValues deserialises.
                                    var jsonString = JsonSerializer.Serialize<DataSet_SolarDlm>(_dataSet_SolarDlm);
                                    // File.WriteAllText replaces an existing file's content. An
                                    // I/O failure is caught below and reported with its own
                                    // message.
                                    File.WriteAllText(fileName, jsonString);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Error saving preset values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage3SolarDlmControlButtonsClick"), "", CustomMessageBoxButtons.Ok, CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsSolarDlmUI();
                            break;
                        default:
                            LogHelper.Logger.Error("PanelSolarDlmControlButtons_Click: Button Clicked event error - default reached");
                            UnlockButtonsSolarDlmUI();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the per-action try blocks, such as a malformed tag,
                    // and only logs them.
                    LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Error while trying to do action from control panel button.");
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Logger.Error(ex, "PanelSolarDlmControlButtons_Click: Control button error");
        }
    }

    /// <summary>
    /// Shared TextChanged handler for nine limit boxes. Sd boxes feed SubDistributionLimit1-3, Osd
    /// boxes feed OperatorSubDistributionLimit1-3 and Mdl boxes feed MainDistributionLimit1-3. Each
    /// case parses its own box, clamps the value to 0-1000, colours boxes of the same phase, then
    /// writes the clamped number back to the box and into _dataSet_SolarDlm. The colours express
    /// the order Osd &lt;= Sd &lt;= Mdl within a phase. Red marks a box that breaks it, but the
    /// value is stored either way. Boxes with other names fall through the switch untouched.
    /// </summary>
    private void PanelSolarDlmTextBoxTriple_TextChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is TextBox textBox)
            {
                switch (textBox.Name)
                {
                    case "textBoxSd1SolarDlm":
                        try
                        {
                            // Convert.ToInt32 throws on empty or non-numeric text and on numbers
                            // beyond the int range. Each of these sends control to the catch,
                            // which resets the box.
                            var amp = Convert.ToInt32(textBox.Text);

                            // Clamping example: -5 becomes 0, 1500 becomes 1000, and 32 passes
                            // unchanged.
                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxOsd1SolarDlm"] is TextBox textBoxOsd1SolarDlm && panelSolarDlm.Controls["textBoxMdl1SolarDlm"] is TextBox textBoxMdl1SolarDlm)
                                {
                                    var osd = Convert.ToInt32(textBoxOsd1SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl1SolarDlm.Text);

                                    // Red when the value is below this phase's Osd value or above
                                    // its Mdl value. For example, with Osd 10 and Mdl 100, 6 and
                                    // 120 turn red while 32 stays black. Only this box's colour
                                    // changes here.
                                    if (amp < osd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else if (amp > mdl)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                    }
                                }
                            }

                            // Writing changed text raises TextChanged again for this box. For
                            // example, "1500" is written back as "1000", and the second pass
                            // parses 1000 and leaves it alone.
                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.SubDistributionLimit1 = amp;
                        }
                        catch
                        {
                            // Any parse failure in this try lands here, including one in the Osd
                            // or Mdl box of the same phase. This box is reset to 16 and 16 is
                            // stored, while its colour is left as it was.
                            textBox.Text = "16";
                            _dataSet_SolarDlm.SubDistributionLimit1 = 16;
                        }

                        break;

                    // Same rules as the phase 1 Sd box, applied to phase 2 and its Osd and Mdl
                    // boxes.
                    case "textBoxSd2SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxOsd2SolarDlm"] is TextBox textBoxOsd2SolarDlm && panelSolarDlm.Controls["textBoxMdl2SolarDlm"] is TextBox textBoxMdl2SolarDlm)
                                {
                                    var osd = Convert.ToInt32(textBoxOsd2SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl2SolarDlm.Text);

                                    if (amp < osd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else if (amp > mdl)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.SubDistributionLimit2 = amp;
                        }
                        catch
                        {
                            textBox.Text = "16";
                            _dataSet_SolarDlm.SubDistributionLimit2 = 16;
                        }

                        break;

                    // Same rules for phase 3.
                    case "textBoxSd3SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxOsd3SolarDlm"] is TextBox textBoxOsd3SolarDlm && panelSolarDlm.Controls["textBoxMdl3SolarDlm"] is TextBox textBoxMdl3SolarDlm)
                                {
                                    var osd = Convert.ToInt32(textBoxOsd3SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl3SolarDlm.Text);

                                    if (amp < osd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else if (amp > mdl)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.SubDistributionLimit3 = amp;
                        }
                        catch
                        {
                            textBox.Text = "16";
                            _dataSet_SolarDlm.SubDistributionLimit3 = 16;
                        }

                        break;

                    // Osd boxes clamp and store like the Sd boxes. They compare only against Sd,
                    // and may clear the colours of the Sd and Mdl boxes.
                    case "textBoxOsd1SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd1SolarDlm"] is TextBox textBoxSd1SolarDlm && panelSolarDlm.Controls["textBoxMdl1SolarDlm"] is TextBox textBoxMdl1SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd1SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl1SolarDlm.Text);

                                    // Red only when above this phase's Sd value. When it fits, the
                                    // Sd and Mdl boxes turn black if Sd <= Mdl; both checks test
                                    // that same condition, so they always agree. Otherwise their
                                    // colours are left unchanged. Example: Osd 10, Sd 16, Mdl 100
                                    // leaves all three black.
                                    if (amp > sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        //sd
                                        if (sd <= mdl)
                                        {
                                            textBoxSd1SolarDlm.ForeColor = Color.Black;
                                        }
                                        //mdl
                                        if (mdl >= sd)
                                        {
                                            textBoxMdl1SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.OperatorSubDistributionLimit1 = amp;
                        }
                        catch
                        {
                            // A parse failure here or in either neighbour resets this box to 16.
                            textBox.Text = "16";
                            _dataSet_SolarDlm.OperatorSubDistributionLimit1 = 16;
                        }

                        break;

                    // Phase 2 version of the Osd rules.
                    case "textBoxOsd2SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd2SolarDlm"] is TextBox textBoxSd2SolarDlm && panelSolarDlm.Controls["textBoxMdl2SolarDlm"] is TextBox textBoxMdl2SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd2SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl2SolarDlm.Text);

                                    if (amp > sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        //sd
                                        if (sd <= mdl)
                                        {
                                            textBoxSd2SolarDlm.ForeColor = Color.Black;
                                        }
                                        //mdl
                                        if (mdl >= sd)
                                        {
                                            textBoxMdl2SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.OperatorSubDistributionLimit2 = amp;
                        }
                        catch
                        {
                            textBox.Text = "16";
                            _dataSet_SolarDlm.OperatorSubDistributionLimit2 = 16;
                        }

                        break;

                    // Phase 3 version of the Osd rules.
                    case "textBoxOsd3SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd3SolarDlm"] is TextBox textBoxSd3SolarDlm && panelSolarDlm.Controls["textBoxMdl3SolarDlm"] is TextBox textBoxMdl3SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd3SolarDlm.Text);
                                    var mdl = Convert.ToInt32(textBoxMdl3SolarDlm.Text);

                                    if (amp > sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        //sd
                                        if (sd <= mdl)
                                        {
                                            textBoxSd3SolarDlm.ForeColor = Color.Black;
                                        }
                                        //mdl
                                        if (mdl >= sd)
                                        {
                                            textBoxMdl3SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.OperatorSubDistributionLimit3 = amp;
                        }
                        catch
                        {
                            textBox.Text = "16";
                            _dataSet_SolarDlm.OperatorSubDistributionLimit3 = 16;
                        }

                        break;

                    // Mdl boxes clamp like the others, but they fall back to 100 instead of 16.
                    case "textBoxMdl1SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd1SolarDlm"] is TextBox textBoxSd1SolarDlm && panelSolarDlm.Controls["textBoxOsd1SolarDlm"] is TextBox textBoxOsd1SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd1SolarDlm.Text);
                                    var osd = Convert.ToInt32(textBoxOsd1SolarDlm.Text);

                                    // Red when below this phase's Sd value. Otherwise the Sd box
                                    // is set black without comparing it to Osd, and Osd is
                                    // recoloured from Osd > Sd. For example, Sd 16 and Osd 20 turn
                                    // the Osd box red.
                                    if (amp < sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;

                                        //sd
                                        textBoxSd1SolarDlm.ForeColor = Color.Black;
                                        //osd
                                        if (osd > sd)
                                        {
                                            textBoxOsd1SolarDlm.ForeColor = Color.Red;
                                        }
                                        else
                                        {
                                            textBoxOsd1SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.MainDistributionLimit1 = amp;
                        }
                        catch
                        {
                            // Unparseable text here, or in either neighbour box, resets a main
                            // distribution box to 100 rather than the 16 used by the other two
                            // rows.
                            textBox.Text = "100";
                            _dataSet_SolarDlm.MainDistributionLimit1 = 100;
                        }

                        break;

                    // Phase 2 version of the Mdl rules.
                    case "textBoxMdl2SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd2SolarDlm"] is TextBox textBoxSd2SolarDlm && panelSolarDlm.Controls["textBoxOsd2SolarDlm"] is TextBox textBoxOsd2SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd2SolarDlm.Text);
                                    var osd = Convert.ToInt32(textBoxOsd2SolarDlm.Text);

                                    if (amp < sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;

                                        // adjust other values
                                        textBoxSd2SolarDlm.ForeColor = Color.Black;

                                        //osd
                                        if (osd > sd)
                                        {
                                            textBoxOsd2SolarDlm.ForeColor = Color.Red;
                                        }
                                        else
                                        {
                                            textBoxOsd2SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.MainDistributionLimit2 = amp;
                        }
                        catch
                        {
                            textBox.Text = "100";
                            _dataSet_SolarDlm.MainDistributionLimit2 = 100;
                        }

                        break;

                    // Phase 3 version of the Mdl rules.
                    case "textBoxMdl3SolarDlm":
                        try
                        {
                            var amp = Convert.ToInt32(textBox.Text);

                            if (amp < 0)
                            {
                                amp = 0;
                            }
                            else if (amp > 1000)
                            {
                                amp = 1000;
                            }

                            if (flowLayoutPanelMain.Controls["panelSolarDlm"] is Panel panelSolarDlm)
                            {
                                if (panelSolarDlm.Controls["textBoxSd3SolarDlm"] is TextBox textBoxSd3SolarDlm && panelSolarDlm.Controls["textBoxOsd3SolarDlm"] is TextBox textBoxOsd3SolarDlm)
                                {
                                    var sd = Convert.ToInt32(textBoxSd3SolarDlm.Text);
                                    var osd = Convert.ToInt32(textBoxOsd3SolarDlm.Text);

                                    if (amp < sd)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;

                                        // other values
                                        textBoxSd3SolarDlm.ForeColor = Color.Black;

                                        //osd
                                        if (osd > sd)
                                        {
                                            textBoxOsd3SolarDlm.ForeColor = Color.Red;
                                        }
                                        else
                                        {
                                            textBoxOsd3SolarDlm.ForeColor = Color.Black;
                                        }
                                    }
                                }
                            }

                            textBox.Text = amp.ToString();
                            _dataSet_SolarDlm.MainDistributionLimit3 = amp;
                        }
                        catch
                        {
                            textBox.Text = "100";
                            _dataSet_SolarDlm.MainDistributionLimit3 = 100;
                        }

                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Each case catches its own parse errors, so this catch only receives failures outside
            // those blocks. It logs them and changes nothing.
            LogHelper.Logger.Error(ex, "PanelSolarDlmTextBoxTriple_TextChanged: Textbox triple TextChanged event error");
        }
    }
}
