/*
 * Handles the form's menu commands: adding and deleting energy meters and wallboxes, opening the
 * views, switching the language and the status timer, and moving the charging-park configuration
 * between memory and JSON files. Most handlers wrap their work in try/catch and log failures
 * through LogHelper.Logger, and the file handlers also show a translated error box. Almost every
 * handler reads or replaces the shared _actualChargingParkConfiguration and then calls the
 * Update…UI methods to redraw the view. Plain load and save pass the JSON text through
 * DecryptJsonPasswords and EncryptJsonPasswords, while export and import encrypt the whole JSON
 * text with a password the user enters, so each file is read by the handler that mirrors the one
 * that wrote it. Two helpers at the end write text into the whitelist text box and turn one
 * semicolon-separated line into a whitelist entry.
 */
using NLog;
using System.Text.Json;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        #region context menu actions 
        /// <summary>
        /// Start dialog for reading a new energy meter ip address, port number, model and location.
        /// </summary>
        private void meterManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Errors from the dialogs or the configuration calls are only logged by the outer
            // catch. Unlike the file handlers, no message box is shown for them.
            try
            {
                // Meters are collected here during the dialog loop and are merged into the
                // configuration only after the loop ends. Meters finished before the user answers
                // No are therefore still kept.
                List<Meter> newMeters = new List<Meter>();
                bool continueReadEnergyMeter = true;
                // Becomes true as soon as at least one meter is actually added. The message at
                // the end is shown only when every collected meter was already on the list, or
                // none was collected.
                bool newEnergyMeterSaved = false;
                // These strings are reassigned on each pass. They are used together only after
                // every check of the same pass has succeeded, so values left over from an earlier
                // pass are never combined with new ones.
                string inputIpAddress = string.Empty;
                string inputMeterModel = string.Empty;
                string inputPortNumber = string.Empty;
                string inputLocation = string.Empty;

                // Each pass asks in turn for IP address, port, model and location. Every failed
                // step asks a Yes/No retry question, and a finished meter asks whether to add
                // another. Apart from an exception, the loop stops only when one of these
                // questions is answered No.
                while (continueReadEnergyMeter)
                {
                    inputIpAddress = InputBox.Show(_translator.Translate("ip1MeterManual"), _translator.Translate("ip2MeterManual"), MessageBoxPosition());
                    // An address rejected by IsValidIpAddress skips the rest of this pass, so
                    // port, model and location are not asked until the address is accepted.
                    if (IsValidIpAddress(inputIpAddress))
                    {
                        // The port dialog is pre-filled with 502. The text stays a string and goes
                        // unchanged to SetValues once IsValidPortNumber accepts it.
                        inputPortNumber = InputBox.Show(_translator.Translate("port1MeterManual"), _translator.Translate("port2MeterManual"), "502", MessageBoxPosition());
                        if (IsValidPortNumber(inputPortNumber))
                        {
                            // A new Meter is created on each pass before the model question
                            // because GetAllModels and GetAllLocations on it supply the choice
                            // lists. The same object is later filled by SetValues and collected.
                            Meter newMeter = new Meter();
                            var meterModelList = newMeter.GetAllModels();
                            inputMeterModel = InputBox.Show(_translator.Translate("model1MeterManual"), _translator.Translate("model2MeterManual"), meterModelList, MessageBoxPosition());
                            // An empty string from the model list counts as no choice and leads to
                            // the retry question in the else branch.
                            if (inputMeterModel != string.Empty)
                            {
                                var locationArray = newMeter.GetAllLocations();
                                // Each location key is translated so the list shows the current UI
                                // language. The chosen display text is mapped back to a stored
                                // value below.
                                string[] translatedLocations = new string[locationArray.Length];
                                for (int i = 0; i < locationArray.Length; i++)
                                {
                                    translatedLocations[i] = _translator.Translate(locationArray[i]);
                                }

                                inputLocation = InputBox.Show(_translator.Translate("location1MeterManual"), _translator.Translate("location2MeterManual"), translatedLocations, MessageBoxPosition());
                                if (inputLocation != string.Empty)
                                {
                                    try
                                    {
                                        // Maps the German and English display text of each
                                        // location onto the English value stored in the meter. For
                                        // example, "Stromnetz" and "Grid" are both stored as
                                        // "Grid". Text matching none of the three pairs is passed
                                        // on unchanged.
                                        if ((inputLocation == "Stromnetz") || (inputLocation == "Grid"))
                                            inputLocation = "Grid";

                                        if ((inputLocation == "Externe Last") || (inputLocation == "External load"))
                                            inputLocation = "External load";

                                        if ((inputLocation == "Erneuerbare Energie") || (inputLocation == "Renewable production"))
                                            inputLocation = "Renewable production";

                                        // If SetValues throws, the meter is not added to
                                        // newMeters. The error is logged and shown, and the
                                        // question below about reading another meter is still
                                        // asked.
                                        newMeter.SetValues(inputIpAddress, inputPortNumber, inputMeterModel, inputLocation);
                                        newMeters.Add(newMeter);
                                    }
                                    catch (Exception internalException)
                                    {
                                        LogHelper.Logger.Error(internalException, "meterManualToolStripMenuItem_Click: Error creating and adding new meter");
                                        CustomMessageBox.Show(_translator.Translate("error1MeterManual"), "",
                                            CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                                    }

                                    // This question is asked after both success and failure of
                                    // SetValues. Yes starts a new pass at the IP address and No
                                    // ends the loop.
                                    var dialogResult = CustomMessageBox.Show(_translator.Translate("info1MeterManual"), "",
                                        CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                                    if (dialogResult == DialogResult.No)
                                    {
                                        continueReadEnergyMeter = false;
                                    }
                                }
                                else
                                {
                                    // Same retry pattern as the other failed steps. Yes repeats
                                    // the whole pass from the IP address question, not just the
                                    // location, and No ends the loop.
                                    var dialogResult = CustomMessageBox.Show(_translator.Translate("locationError1MeterManual"), _translator.Translate("locationError2MeterManual"),
                                        CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                                    if (dialogResult == DialogResult.No)
                                    {
                                        continueReadEnergyMeter = false;
                                    }
                                }
                            }
                            else
                            {
                                var dialogResult = CustomMessageBox.Show(_translator.Translate("modelError1MeterManual"), _translator.Translate("modelError2MeterManual"),
                                    CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                                if (dialogResult == DialogResult.No)
                                {
                                    continueReadEnergyMeter = false;
                                }
                            }
                        }
                        else
                        {
                            var dialogResult = CustomMessageBox.Show(_translator.Translate("portError1MeterManual"), _translator.Translate("portError2MeterManual"),
                                CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                            if (dialogResult == DialogResult.No)
                            {
                                continueReadEnergyMeter = false;
                            }
                        }
                    }
                    else
                    {
                        var dialogResult = CustomMessageBox.Show(_translator.Translate("ipError1MeterManual"), _translator.Translate("ipError2MeterManual"),
                            CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                        if (dialogResult == DialogResult.No)
                        {
                            continueReadEnergyMeter = false;
                        }
                    }
                }

                // A collected meter is added only if IsMeterOnList reports it missing, and skipped
                // meters are dropped without notice. Example: three meters collected and one
                // already listed gives two additions, newEnergyMeterSaved becomes true, and the
                // info message is not shown.
                foreach (var meter in newMeters)
                {
                    if (_actualChargingParkConfiguration.IsMeterOnList(meter) == false)
                    {
                        newEnergyMeterSaved = true;
                        _actualChargingParkConfiguration.AddMeterToList(meter);
                    }
                }

                if (newEnergyMeterSaved == false)
                {
                    CustomMessageBox.Show(_translator.Translate("info2MeterManual"), "",
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                }

                // The overview is redrawn even when nothing was added.
                UpdateOverviewUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "meterManualToolStripMenuItem_Click: Error");
            }
        }


        /// <summary>
        /// Like the imprint and AGB handlers below, this only draws a view, and a failure is logged
        /// without a message to the user.
        /// </summary>
        private void faqItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateFaqUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "faqItemToolStripMenuItem_Click: Error");
            }
        }

        private void imprintToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateImprintUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "imprintToolStripMenuItem_Click: Error");
            }
        }

        private void agbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateAgbUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "agbToolStripMenuItem_Click: Error");
            }
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = string.Empty;

                // filePath is filled through ref and used only when GetLoadFilePath returns true.
                // Otherwise the current configuration stays untouched.
                if (GetLoadFilePath(ref filePath, FileFormat.ConfigurationData))
                {
                    // Read the JSON file
                    string jsonString = File.ReadAllText(filePath);
                    // Must run before deserialization, reversing EncryptJsonPasswords from the
                    // save path.
                    jsonString = DecryptJsonPasswords(jsonString);

                    // The same option set appears in every load, save, export and import handler.
                    // PropertyNameCaseInsensitive affects only reading and WhenWritingNull only
                    // writing, so one definition serves both directions.
                    var options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                    };

                    // The configuration object is replaced as a whole. A JSON text of null
                    // deserializes to null and falls back to an empty ChargingParkConfiguration.
                    // Malformed JSON throws before the assignment, so the previous configuration
                    // stays in place and the catch below reports it.
                    ChargingParkConfiguration deserializedConfiguration = JsonSerializer.Deserialize<ChargingParkConfiguration>(jsonString, options);

                    if (deserializedConfiguration != null)
                        _actualChargingParkConfiguration = deserializedConfiguration;
                    else
                        _actualChargingParkConfiguration = new ChargingParkConfiguration();

                    // A configuration carrying LimitationLevel.User limits the menu to user level
                    // whatever level the logged-in user has. Otherwise _actualUser.Userlevel
                    // decides which items are shown.
                    if (_actualChargingParkConfiguration.ViewLimitation == ChargingParkConfiguration.LimitationLevel.User)
                        UpdateMenuStrip(User.UserLevel.User);
                    else
                        UpdateMenuStrip(_actualUser.Userlevel);

                    // Both the overview and its wallbox part are redrawn because the whole
                    // configuration may have changed.
                    UpdateOverviewUI();
                    UpdateWallboxesOfOverviewUI();
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "loadToolStripMenuItem_Click: Error loading config file");

                // The same translated error is shown for any exception here, whether from reading
                // the file, the password step or deserialization.
                CustomMessageBox.Show(_translator.Translate("error1LoadToolStripMenuItem"), _translator.Translate("error2LoadToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = string.Empty;

                // The suggested file name is the current local time in the form yy.MM.dd-HH.mm.ss.
                // Dots and a dash are used instead of colons, which Windows file names do not
                // allow.
                if (GetSaveFilePath(ref filePath, FileFormat.ConfigurationData, DateTime.Now.ToString("yy.MM.dd-HH.mm.ss")))
                {
                    var options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                    };

                    // The live configuration object is serialized directly, so its current
                    // ViewLimitation goes into the file as it is.
                    string jsonString = JsonSerializer.Serialize(_actualChargingParkConfiguration, options);
                    // Runs after serialization. Load mirrors it by calling DecryptJsonPasswords
                    // before deserializing, and the two must stay paired or stored passwords will
                    // not round-trip.
                    jsonString = EncryptJsonPasswords(jsonString);
                    // File.WriteAllText creates the file or overwrites an existing one at
                    // filePath.
                    File.WriteAllText(filePath, jsonString);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "saveToolStripMenuItem_Click: Error saving config file");

                CustomMessageBox.Show(_translator.Translate("error1SaveToolStripMenuItem"), _translator.Translate("error2SaveToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = string.Empty;

                // Export uses its own FileFormat.ExportConfigurationData and asks for the password
                // only after a path has been chosen.
                if (GetSaveFilePath(ref filePath, FileFormat.ExportConfigurationData, DateTime.Now.ToString("yy.MM.dd-HH.mm.ss")))
                {
                    // A null or empty password ends the export with no file written and no message
                    // shown.
                    string passWord = InputBox.Show(_translator.Translate("passWord1ExportToolStripMenuItem"), _translator.Translate("passWord2ExportToolStripMenuItem"), "", MessageBoxPosition(), true);
                    if (passWord != null && passWord != string.Empty)
                    {
                        // Answering Yes marks the exported file so that loading or importing it
                        // limits the menu to user level through the ViewLimitation check.
                        var dialogResult = CustomMessageBox.Show(_translator.Translate("q1ExportToolStripMenuItem"), _translator.Translate("q2ExportToolStripMenuItem"),
                                                        CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);

                        // Records whether the configuration was already at User level. In that
                        // case the reset after serialization leaves it at User; otherwise
                        // ViewLimitation is set to User only for the Serialize call.
                        bool viewLimitationIsUser = false;

                        if (dialogResult == DialogResult.Yes)
                        {
                            //limit view of config data to service level (export)
                            if (_actualChargingParkConfiguration.ViewLimitation == ChargingParkConfiguration.LimitationLevel.User)
                                viewLimitationIsUser = true;
                            else
                                _actualChargingParkConfiguration.ViewLimitation = ChargingParkConfiguration.LimitationLevel.User;
                        }

                        var options = new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                        };

                        string jsonConfigString = JsonSerializer.Serialize(_actualChargingParkConfiguration, options);

                        //reset view limitation (export)
                        if (dialogResult == DialogResult.Yes)
                        {
                            // When the level was raised to User for this export, it is set to None
                            // afterwards. A configuration already at User keeps that level.
                            if (viewLimitationIsUser == false)
                                _actualChargingParkConfiguration.ViewLimitation = ChargingParkConfiguration.LimitationLevel.None;
                        }

                        // The whole JSON text is encrypted with the password, so
                        // EncryptJsonPasswords is not applied here. Import must mirror this by
                        // decrypting with DecryptJson and skipping DecryptJsonPasswords.
                        string encryptedJsonString = JsonEncryptor.EncryptJson(jsonConfigString, passWord);

                        // The file holds only the encrypted text, which the import handler passes
                        // to JsonEncryptor.DecryptJson with the password entered there.
                        File.WriteAllText(filePath, encryptedJsonString);
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "exportToolStripMenuItem_Click: Error saving config file");

                CustomMessageBox.Show(_translator.Translate("error1ExportToolStripMenuItem"), _translator.Translate("error2ExportToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        private void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = string.Empty;

                if (GetLoadFilePath(ref filePath, FileFormat.ExportConfigurationData))
                {
                    // Uses the same null-or-empty check as export: without a password the file is
                    // not even read.
                    string passWord = InputBox.Show(_translator.Translate("passWord1ImportToolStripMenuItem"), _translator.Translate("passWord2ImportToolStripMenuItem"), "", MessageBoxPosition(), true);
                    if (passWord != null && passWord != string.Empty)
                    {
                        var encryptedConfig = File.ReadAllText(filePath);
                        // Any exception from decrypting or deserializing happens before the
                        // assignment below. The previous configuration then stays in place and the
                        // catch reports the failure.
                        string jsonString = JsonEncryptor.DecryptJson(encryptedConfig, passWord);

                        var options = new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                        };

                        ChargingParkConfiguration deserializedConfiguration = JsonSerializer.Deserialize<ChargingParkConfiguration>(jsonString, options);

                        if (deserializedConfiguration != null)
                            _actualChargingParkConfiguration = deserializedConfiguration;
                        else
                            _actualChargingParkConfiguration = new ChargingParkConfiguration();

                        // Honours a ViewLimitation set during export. A file exported with the
                        // limitation therefore opens with the menu at user level.
                        if (_actualChargingParkConfiguration.ViewLimitation == ChargingParkConfiguration.LimitationLevel.User)
                            UpdateMenuStrip(User.UserLevel.User);
                        else
                            UpdateMenuStrip(_actualUser.Userlevel);

                        UpdateOverviewUI();
                        UpdateWallboxesOfOverviewUI();
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "importToolStripMenuItem_Click: Error loading config file");

                CustomMessageBox.Show(_translator.Translate("error1ImportToolStripMenuItem"), _translator.Translate("error2ImportToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }


        private void Form1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The user is asked on every close whether to save, and Yes runs the normal save handler
        /// with its file dialog. e.Cancel is never set, so answering No or cancelling the save
        /// dialog still lets the form close.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            LogHelper.Logger.Info("Stopping programm");

            var dialogResult = CustomMessageBox.Show(_translator.Translate("info1Form1_FormClosing"), _translator.Translate("info2Form1_FormClosing"),
                                CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);

            if (dialogResult == DialogResult.Yes)
            {
                saveToolStripMenuItem_Click(this, EventArgs.Empty);
            }

            // LogManager.Shutdown flushes and closes the NLog targets, so the "Stopping programm"
            // entry and earlier entries reach their targets before the process ends.
            NLog.LogManager.Shutdown();
            Thread.Sleep(200);
            GC.Collect();
        }

        private void dlmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The DLM data set goes through SetToDefault before the view is drawn, and this
                // happens each time the view is opened from this menu item.
                _dataSet_Dlm.SetToDefault();
                UpdateDlmUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "dlmToolStripMenuItem_Click: Error");
            }
        }



        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The OK/Cancel box uses the error icon, and only OK clears the configuration.
                var dialogResult = CustomMessageBox.Show(_translator.Translate("info1newToolStripMenuItem"), _translator.Translate("info2newToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);

                if (dialogResult == DialogResult.OK)
                {
                    // ClearAll is called on the existing configuration object instead of replacing
                    // it. The menu is rebuilt from the user's own level without looking at
                    // ViewLimitation.
                    _actualChargingParkConfiguration.ClearAll();
                    UpdateMenuStrip(_actualUser.Userlevel);
                    UpdateOverviewUI();
                }

            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "newToolStripMenuItem_Click: Error");
            }
        }

        /// <summary>
        /// The solar DLM view opens only when there is at least one wallbox and at least one meter
        /// with SolarSupport. Otherwise a message is shown and the overview is drawn. Example: two
        /// wallboxes and one meter without SolarSupport show the info1/info2 message and then the
        /// overview.
        /// </summary>
        private void solarDlmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This reset runs before the checks, so it takes effect even when the view does not
            // open.
            _dataSet_SolarDlm.SetToDefault();

            try
            {
                var totalWallboxCount = _actualChargingParkConfiguration.Wallboxes.Count;
                var totalEnergyMeterCount = _actualChargingParkConfiguration.Meters.Count;
                if (totalWallboxCount > 0 && totalEnergyMeterCount > 0)
                {
                    bool isThereSolarEnergyMeter = false;
                    // The loop does not stop at the first match. Its only result is whether any
                    // meter has SolarSupport set to true.
                    foreach (var meter in _actualChargingParkConfiguration.Meters)
                    {
                        if (meter.SolarSupport == true) isThereSolarEnergyMeter = true;
                    }

                    if (isThereSolarEnergyMeter == true)
                        UpdateSolarDlmUI();
                    else
                    {
                        CustomMessageBox.Show(_translator.Translate("info1solarDlmToolStripMenuItem"), _translator.Translate("info2solarDlmToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                        UpdateOverviewUI();
                    }
                }
                else
                {
                    CustomMessageBox.Show(_translator.Translate("info3solarDlmToolStripMenuItem"), _translator.Translate("info4solarDlmToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                    UpdateOverviewUI();
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "solarDlmToolStripMenuItem_Click: Error");
            }
        }

        private void meterDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The array is sized to the meter count and filled in list order. With no meters
                // an empty choice list is offered.
                string[] meterNames = new string[_actualChargingParkConfiguration.Meters.Count];
                int meterNameIndex = 0;
                foreach (Meter meter in _actualChargingParkConfiguration.Meters)
                {
                    meterNames[meterNameIndex++] = meter.Name;
                }

                var userInput = InputBox.Show(_translator.Translate("info1meterDeleteToolStripMenuItem"), _translator.Translate("info2meterDeleteToolStripMenuItem"), meterNames, MessageBoxPosition());
                // Only null counts as no selection here. The chosen name goes to
                // RemoveMeterFromList, whose boolean result picks the success or error message,
                // and the overview is redrawn only on success.
                if (userInput != null)
                {
                    var dialogResult = CustomMessageBox.Show(_translator.Translate("info3meterDeleteToolStripMenuItem"), _translator.Translate("info4meterDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);

                    if (dialogResult == DialogResult.Yes)
                    {
                        if (_actualChargingParkConfiguration.RemoveMeterFromList(userInput))
                        {
                            CustomMessageBox.Show(_translator.Translate("info5meterDeleteToolStripMenuItem"), _translator.Translate("info6meterDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                            UpdateOverviewUI();
                        }
                        else
                        {
                            CustomMessageBox.Show(_translator.Translate("info7meterDeleteToolStripMenuItem"), _translator.Translate("info8meterDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            LogHelper.Logger.Error("meterDeleteToolStripMenuItem_Click: Energymeter could not be deleted");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "meterDeleteToolStripMenuItem_Click: Energymeter could not be deleted");
            }
        }

        private void wallboxDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Works like meter deletion, but the wallboxes are listed and removed by
                // SerialNumber.
                string[] serialNumbers = new string[_actualChargingParkConfiguration.Wallboxes.Count];
                int serialNumberIndex = 0;
                foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    serialNumbers[serialNumberIndex++] = wallbox.SerialNumber;
                }

                var userInput = InputBox.Show(_translator.Translate("info1wallboxDeleteToolStripMenuItem"), _translator.Translate("info2wallboxDeleteToolStripMenuItem"), serialNumbers, MessageBoxPosition());
                if (userInput != null)
                {
                    var dialogResult = CustomMessageBox.Show(_translator.Translate("info3wallboxDeleteToolStripMenuItem"), _translator.Translate("info4wallboxDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);

                    if (dialogResult == DialogResult.Yes)
                    {
                        // A false result is both shown and logged without an exception, and the
                        // overview is not redrawn.
                        if (_actualChargingParkConfiguration.RemoveWallboxFromList(userInput))
                        {
                            CustomMessageBox.Show(_translator.Translate("info5wallboxDeleteToolStripMenuItem"), _translator.Translate("info6wallboxDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                            UpdateOverviewUI();
                        }
                        else
                        {
                            CustomMessageBox.Show(_translator.Translate("info7wallboxDeleteToolStripMenuItem"), _translator.Translate("info8wallboxDeleteToolStripMenuItem"),
                                  CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            LogHelper.Logger.Error("wallboxDeleteToolStripMenuItem_Click: Wallbox could not be deleted");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "wallboxDeleteToolStripMenuItem_Click: Wallbox could not be deleted");
            }
        }

        private void externalInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // External input needs at least one wallbox, and the meter count is not checked.
                // The data set is reset only when the view actually opens.
                if (_actualChargingParkConfiguration.Wallboxes.Count > 0)
                {
                    _dataSet_ExternalInput.SetToDefault();
                    UpdateExternalInputUI();
                }
                else
                {
                    CustomMessageBox.Show(_translator.Translate("info1externalInputToolStripMenuItem"), _translator.Translate("info2externalInputToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "externalInputToolStripMenuItem_Click: Error");
            }
        }

        private void userToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The user view opens only after the warning is confirmed with OK.
                var dialogResult = CustomMessageBox.Show(_translator.Translate("info1userToolStripMenuItem"), _translator.Translate("info2userToolStripMenuItem"),
                                   CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);

                if (dialogResult == DialogResult.OK)
                {
                    UpdateUserUI();
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "userToolStripMenuItem_Click: Error");
            }
        }



        private void germanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The language is set before ApplyTranslations and the view rebuild, since both
                // take their texts from _translator.
                _translator.Language = "de";
                ApplyTranslations();

                // Rebuilds the active view so its texts appear in the new language. Views not
                // listed here keep their current texts until they are reopened. The Info and
                // whitelist views overwrite _savedActiveUI when built, so it is kept for Back.
                ActiveUI savedActiveUI = _savedActiveUI;
                switch (_activeUI)
                {
                    case ActiveUI.Faq:
                        UpdateFaqUI();
                        break;

                    case ActiveUI.Imprint:
                        UpdateImprintUI();
                        break;

                    case ActiveUI.Agb:
                        UpdateAgbUI();
                        break;

                    case ActiveUI.User:
                        UpdateUserUI();
                        break;

                    case ActiveUI.Overview:
                        UpdateOverviewUI();
                        break;

                    case ActiveUI.Wallbox:
                        // The wallbox view is redrawn from _savedWallbox, so that field must still
                        // hold the wallbox whose view is open.
                        UpdateWallboxUI(_savedWallbox);
                        break;

                    case ActiveUI.SolarDlm:
                        UpdateSolarDlmUI();
                        break;

                    case ActiveUI.Dlm:
                        UpdateDlmUI();
                        break;

                    case ActiveUI.ExternalInput:
                        UpdateExternalInputUI();
                        break;

                    case ActiveUI.ChargingData:
                        UpdateChargingDataUI();
                        break;

                    case ActiveUI.Whitelist:
                        UI_Whitelist_whitelistModificationUI(_actualChargingParkConfiguration);
                        break;
                }
                _savedActiveUI = savedActiveUI;
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "germanToolStripMenuItem_Click: Error");
            }
        }

        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Mirrors the German handler case by case. A view added to one switch must be
                // added to the other too, or it keeps its old texts in that direction.
                _translator.Language = "en";
                ApplyTranslations();

                // Rebuilds the active view so its texts appear in the new language. Views not
                // listed here keep their current texts until they are reopened. The Info and
                // whitelist views overwrite _savedActiveUI when built, so it is kept for Back.
                ActiveUI savedActiveUI = _savedActiveUI;
                switch (_activeUI)
                {
                    case ActiveUI.Faq:
                        UpdateFaqUI();
                        break;

                    case ActiveUI.Imprint:
                        UpdateImprintUI();
                        break;

                    case ActiveUI.Agb:
                        UpdateAgbUI();
                        break;

                    case ActiveUI.User:
                        UpdateUserUI();
                        break;

                    case ActiveUI.Overview:
                        UpdateOverviewUI();
                        break;

                    case ActiveUI.Wallbox:
                        UpdateWallboxUI(_savedWallbox);
                        break;

                    case ActiveUI.SolarDlm:
                        UpdateSolarDlmUI();
                        break;

                    case ActiveUI.Dlm:
                        UpdateDlmUI();
                        break;

                    case ActiveUI.ExternalInput:
                        UpdateExternalInputUI();
                        break;

                    case ActiveUI.ChargingData:
                        UpdateChargingDataUI();
                        break;

                    case ActiveUI.Whitelist:
                        UI_Whitelist_whitelistModificationUI(_actualChargingParkConfiguration);
                        break;
                }
                _savedActiveUI = savedActiveUI;
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "englishToolStripMenuItem_Click: Error");
            }
        }

        private void timerOnItem_Click(object sender, EventArgs e)
        {
            try
            {
                // pictureBoxTimer is shown only while _statusRefreshTimer runs, and the on and off
                // handlers keep the two in step.
                _statusRefreshTimer.Start();
                pictureBoxTimer.Visible = true;
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "timerOnItem_Click: Error");
            }
        }

        private void timerOffItem_Click(object sender, EventArgs e)
        {
            try
            {
                _statusRefreshTimer.Stop();
                pictureBoxTimer.Visible = false;
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "timerOffItem_Click: Error");
            }
        }

        private void folderItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the existence of _targetFilePath is checked. Explorer is then opened on the
                // subfolder "Prirenia" inside it.
                if (Directory.Exists(_targetFilePath))
                {
                    // Path.Combine inserts the directory separator as needed, whether or not
                    // _targetFilePath ends with one.
                    string prireniaPath = Path.Combine(_targetFilePath, "Prirenia");
                    // Explorer gets the path as its argument. An exception from Process.Start is
                    // logged by the catch below without a message to the user.
                    System.Diagnostics.Process.Start("explorer.exe", prireniaPath);
                }
                else
                {
                    // Logs the path that failed the existence check before the translated message
                    // is shown.
                    LogHelper.Logger.Error("folderItem_Click: Path: " + _targetFilePath);
                    CustomMessageBox.Show(_translator.Translate("info1folderItem"), _translator.Translate("info2folderItem"),
                                    CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "folderItem_Click: Error");
            }
        }

        private void whiteListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UI_Whitelist_whitelistModificationUI(_actualChargingParkConfiguration);
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "whiteListToolStripMenuItem_Click: Error");
            }
        }

        private void chargingDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                _dataSet_ChargingData.SetToDefault();
                UpdateChargingDataUI();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "chargingDataToolStripMenuItem_Click: Error");
            }
        }

        private void onToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The info text box and the logo share one place, and after either handler exactly one
            // of them is visible. Neither handler uses try/catch.
            textBoxInfo.Visible = true;
            pictureBoxLogo.Visible = false;
        }
        private void offToolStripMenuItem_Click(object sender, EventArgs e)
        {
            textBoxInfo.Visible = false;
            pictureBoxLogo.Visible = true;
        }

        private void hiddenFileLoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the fixed file CPConfig.json in Application.StartupPath, the folder of the
                // executable, without a file dialog.
                string filePath = Path.Combine(Application.StartupPath, "CPConfig.json");

                if (File.Exists(filePath))
                {
                    // Read the JSON file
                    string jsonString = File.ReadAllText(filePath);
                    // Password fields are handled as in the normal load, so this file has the same
                    // format as files from the normal save.
                    jsonString = DecryptJsonPasswords(jsonString);
                    var options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                    };

                    ChargingParkConfiguration deserializedConfiguration = JsonSerializer.Deserialize<ChargingParkConfiguration>(jsonString, options);

                    if (deserializedConfiguration != null)
                        _actualChargingParkConfiguration = deserializedConfiguration;
                    else
                        _actualChargingParkConfiguration = new ChargingParkConfiguration();

                    // Unlike the normal load, UpdateMenuStrip is not called, so the menu level
                    // stays as it was even if the file carries a ViewLimitation.
                    UpdateOverviewUI();
                    UpdateWallboxesOfOverviewUI();
                }
                else
                {
                    // A missing file is logged without an exception and shows the same translated
                    // message as a failed normal load.
                    LogHelper.Logger.Error("hiddenFileLoadToolStripMenuItem_Click: Error loading config file");
                    CustomMessageBox.Show(_translator.Translate("error1LoadToolStripMenuItem"), _translator.Translate("error2LoadToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "hiddenFileLoadToolStripMenuItem_Click: Error loading config file");

                CustomMessageBox.Show(_translator.Translate("error1LoadToolStripMenuItem"), _translator.Translate("error2LoadToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        private void hiddenFileSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes to the same path the hidden load reads, replacing an existing file
                // without asking.
                string filePath = Path.Combine(Application.StartupPath, "CPConfig.json");

                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true, // Optional, allows case-insensitive property mapping
                    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Optional, ignores null properties when writing      
                };

                string jsonString = JsonSerializer.Serialize(_actualChargingParkConfiguration, options);
                jsonString = EncryptJsonPasswords(jsonString);
                File.WriteAllText(filePath, jsonString);
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "hiddenFileSaveToolStripMenuItem_Click: Error saving config file");

                CustomMessageBox.Show(_translator.Translate("error1SaveToolStripMenuItem"), _translator.Translate("error2SaveToolStripMenuItem"),
                                CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        #endregion context menu actions 

        #region general private methods
        /// <summary>
        /// Looks up the text box by its control name through the ControlCollection string indexer,
        /// which returns null when no control has that name. In that case the call is logged and
        /// ignored.
        /// </summary>
        private void UI_Whitelist_WriteUserInformationToTextBox(string infoText, bool newLine = true, bool clearPrevious = true)
        {
            TextBox textBoxWhitelist = flowLayoutPanelControl.Controls["textBoxWhitelist"] as TextBox;
            if (textBoxWhitelist == null)
            {
                LogHelper.Logger.Error("UI_Whitelist_WriteUserInformationToTextBox: ComboBox changed action: TextBox informantion not found.");
                return;
            }

            // Example: with "X" plus a newline already in the box, clearPrevious false and newLine
            // true, writing "A" gives "X", newline, "A", newline. With clearPrevious true the
            // result is "A" and a newline.
            if (clearPrevious)
                textBoxWhitelist.Text = infoText;
            else
                textBoxWhitelist.Text += infoText;

            if (newLine)
                textBoxWhitelist.Text += Environment.NewLine;
        }
        #endregion

        #region OCPP whitelist handling methods

        /// <summary>
        /// Turns one semicolon-separated line into a WhitelistEntry. The layout is chosen only by
        /// the field count, and no field is trimmed or checked.
        /// </summary>
        private static Wallbox.WhitelistEntry UI_Whitelist_ReadSingleWhitelistEntryFromCsv(string csvLine)
        {
            // Split keeps empty fields, so "1;2;;4" gives four parts with an empty name.
            string[] parts = csvLine.Split(';');
            Wallbox.WhitelistEntry item = new();

            // Six fields map in order to id, number, name, userID, tagType and priority.
            if (parts.Length == 6)
            {
                item.id = parts[0];
                item.number = parts[1];
                item.name = parts[2];
                item.userID = parts[3];
                item.tagType = parts[4];
                item.priority = parts[5];
            }
            else if (parts.Length == 4)
            {
                // Four fields carry no userID or priority, and the fourth field is tagType.
                // Example: "a;b;c;d" gives id a, number b, name c, tagType d, and empty userID and
                // priority.
                item.id = parts[0];
                item.number = parts[1];
                item.name = parts[2];
                item.userID = "";
                item.tagType = parts[3];
                item.priority = "";
            }
            else
            {
                // Any other count, such as five parts from a four-field line with a trailing
                // semicolon, returns an entry whose fields are all empty instead of throwing.
                item.id = "";
                item.number = "";
                item.name = "";
                item.userID = "";
                item.tagType = "";
                item.priority = "";
            }

            return item;
        }
        #endregion

    }
}
