/*
 * Provides the main form's shared helpers for loading files, translating the menus, protecting
 * configuration secrets, validating user input and moving between screens. GetLoadFilePath chooses
 * a subfolder under _targetFilePath for each FileFormat, creates it if it is missing, and returns
 * the file the user picks. EncryptJsonPasswords and DecryptJsonPasswords are a pair. The first
 * encrypts the view limitation and the wallbox passwords in configuration JSON before saving, and
 * the second reverses this after loading. The validators feed the manual wallbox dialog loop,
 * which gathers entries into a local list and adds them to _actualChargingParkConfiguration only
 * after the loop ends. Resize, timer and back-button handlers redraw whichever screen is recorded
 * in _activeUI or _savedActiveUI.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net.Sockets;
using System.Net;
using System.IO;
using Zeroconf;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Text.Json.Serialization;
using System.Text.Json;
using static System.Net.Mime.MediaTypeNames;
using System.Security.Cryptography;
using NLog.Targets;
using System.Linq.Expressions;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using System.Resources;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        #region UI states

        /// <summary>
        /// Names the screens the form can show. _activeUI holds the current screen and
        /// _savedActiveUI the one that back buttons return to. PanelBackButton_Click has no case
        /// for Up2Date, Wallboxes or LoadProgramming, so a back press while one of those is saved
        /// does nothing.
        /// </summary>
        enum ActiveUI
        {
            /// <summary>
            /// The only screen whose wallbox status is refreshed by timerStatusRefresh_Tick.
            /// </summary>
            Overview,
            Faq,
            Imprint,
            Agb,
            Whitelist,
            Up2Date,
            Wallboxes,
            LoadProgramming,
            User,
            /// <summary>
            /// A single-wallbox screen. Returning to it uses _savedWallbox, so that field must
            /// still hold the wallbox being viewed.
            /// </summary>
            Wallbox,
            SolarDlm,
            Dlm,
            ExternalInput,
            ChargingData
        }

        #endregion

        // Function to show open file dialog window and get the desired file from the user
        private bool GetLoadFilePath(ref string filePath, FileFormat fileFormat, string fileName = "")
        {
            // Stays false unless the user confirms the dialog. A cancelled dialog, an unknown
            // format and an exception all return false and leave filePath as the caller passed it.
            bool result = false;

            try
            {
                // Dateipfad zum Laden
                string initDir = string.Empty;

                // Every case follows the same steps: build the folder path, create it, then show
                // the dialog. The folder is created before the dialog opens, so it exists
                // afterwards even if the user cancels.
                switch (fileFormat)
                {
                    case FileFormat.ChargingDataPdf:
                        // The charging data PDF and CSV cases share this folder and differ only in
                        // the translation keys and the extension.
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "ChargingData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathPdf1");
                            // The filter text comes from the translation resources. A translated
                            // string that is not a valid "description|pattern" pair makes the
                            // Filter setter throw, which lands in the outer catch and returns
                            // false.
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathPdf2");
                            openFileDialog.DefaultExt = "pdf";
                            // The suggested name is a translated prefix, then the caller's
                            // fileName, then the extension. For example, fileName "Park1" gives
                            // the prefix followed by "Park1.pdf". With the default empty fileName,
                            // only the prefix and extension remain.
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathPdf3") + fileName + ".pdf";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                // Reaches the caller only through the ref parameter. The returned
                                // bool tells whether this assignment happened.
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.ChargingDataCsv:
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "ChargingData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathCsv1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathCsv2");
                            openFileDialog.DefaultExt = "csv";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathCsv3") + fileName + ".csv";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.ConfigurationData:
                        // Plain JSON configuration files live in ConfigData. Encrypted exports use
                        // the separate Export folder in the next case.
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "ConfigData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathJson1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathJson2");
                            openFileDialog.DefaultExt = "json";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathJson3") + fileName + ".json";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.ExportConfigurationData:
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "Export");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathEncJson1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathEncJson2");
                            // Exports use the .enc extension, which keeps them apart from the
                            // plain .json configuration files above.
                            openFileDialog.DefaultExt = "enc";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathEncJson3") + fileName + ".enc";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.PresetDataDlm:
                        // DLM, solar DLM and external input presets all share the PresetData
                        // folder. Each has its own extension (.dlm, .sdlm, .ext), so each dialog
                        // suggests a different kind of file in the same place.
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "PresetData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathDlm1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathDlm2");
                            openFileDialog.DefaultExt = "dlm";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathDlm3") + fileName + ".dlm";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.PresetDataSolarDlm:
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "PresetData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathSDlm1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathSDlm2");
                            openFileDialog.DefaultExt = "sdlm";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathSDlm3") + fileName + ".sdlm";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.PresetDataExt:
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "PresetData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathExt1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathExt2");
                            openFileDialog.DefaultExt = "ext";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathExt3") + fileName + ".ext";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    case FileFormat.WhitelistData:
                        // Whitelists are CSV files like charging data, but they have their own
                        // folder and translation keys.
                        initDir = Path.Combine(_targetFilePath, "Prirenia", "WhitelistData");
                        if (!Directory.Exists(initDir))
                            Directory.CreateDirectory(initDir);

                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            // Set the dialog title and file filter
                            openFileDialog.Title = _translator.Translate("GetLoadFilePathWl1");
                            openFileDialog.Filter = _translator.Translate("GetLoadFilePathWl2");
                            openFileDialog.DefaultExt = "csv";
                            openFileDialog.FileName = _translator.Translate("GetLoadFilePathWl3") + fileName + ".csv";
                            openFileDialog.InitialDirectory = initDir;

                            // Show the dialog
                            if (openFileDialog.ShowDialog() == DialogResult.OK)
                            {
                                filePath = openFileDialog.FileName;
                                result = true;
                            }
                        }
                        break;

                    default:
                        // Any FileFormat value without a case is only logged. No dialog appears
                        // and the method returns false.
                        LogHelper.Logger.Error("GetLoadFilePath: Error unknown file extension");
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetLoadFilePath: Error");
            }

            return result;
        }

        // Function to get the position for message boxes
        private Point MessageBoxPosition()
        {
            // Starts as (0,0). That value is returned if reading the form location fails.
            Point messageBoxPosition = new Point();

            try
            {
                // set message box position with an offset to the form's location
                messageBoxPosition = this.Location;
                messageBoxPosition.X += 50;
                messageBoxPosition.Y += 50;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "MessageBoxPosition: Error");
            }

            return messageBoxPosition;
        }

        // Function to translate all UI controls
        private void ApplyTranslations()
        {
            try
            {
                // Each entry is both the Name of a menu item and its translation key. Adding a
                // menu item needs an entry here and a matching key in the translation resources.
                string [] keysFileMenu = { "fileMenu", "newItem", "loadItem", "saveItem", "exportItem", "importItem" };
                
                foreach (var key in keysFileMenu)
                {
                    // FindMenuItems searches nested drop-down items too.
                    // The item's Name has to match its translation key. A key with no matching
                    // item is skipped without any message.
                    var menuItem = FindMenuItems(key).FirstOrDefault();
                    if (menuItem != null)
                    {
                        menuItem.Text = _translator.Translate(key);
                    }
                }

                // Submenu keys such as wallboxManualItem sit inside drop-downs. FindMenuItems
                // reaches them by recursing, and only the first match is renamed.
                string[] keysDevicesMenu = { "devicesMenu", "wallboxItem", "wallboxManualItem", "wallboxAutomaticItem", "wallboxDeleteItem", "meterItem", "meterManualItem", "meterDeleteItem" };

                foreach (var key in keysDevicesMenu)
                {
                    var menuItem = FindMenuItems(key).FirstOrDefault();
                    if (menuItem != null)
                    {
                        menuItem.Text = _translator.Translate(key);
                    }
                }

                string[] keysConfigMenu = { "configMenu", "dlmItem", "solarDlmItem", "externalInputItem", "whiteListItem", "chargingItem" };

                foreach (var key in keysConfigMenu)
                {
                    var menuItem = FindMenuItems(key).FirstOrDefault();
                    if (menuItem != null)
                    {
                        menuItem.Text = _translator.Translate(key);
                    }
                }

                string[] keysInfoMenu = { "infoMenu", "faqItem", "imprintItem", "agbItem" };

                foreach (var key in keysInfoMenu)
                {
                    var menuItem = FindMenuItems(key).FirstOrDefault();
                    if (menuItem != null)
                    {
                        menuItem.Text = _translator.Translate(key);
                    }
                }

                // The language items are included, so the language names themselves are shown in
                // the chosen language.
                string[] keysSettingsMenu = { "settingsMenu", "userItem", "languageItem", "englishItem", "germanItem", "timerItem", "timerOnItem", "timerOffItem", "folderItem" };

                foreach (var key in keysSettingsMenu)
                {
                    var menuItem = FindMenuItems(key).FirstOrDefault();
                    if (menuItem != null)
                    {
                        menuItem.Text = _translator.Translate(key);
                    }
                }

                // Uses the same two keys as pictureBoxTimer_Click, so after a language change the
                // timer label still matches the current state of _savedAutoTimerActive.
                if(_savedAutoTimerActive == true)
                {
                    textBoxTimer.Text = _translator.Translate("textBoxTimerActive");
                }
                else
                {
                    textBoxTimer.Text = _translator.Translate("textBoxTimerInactive");
                }

                // set active control to stop users from easily changing settings in controls
                ActiveControl = menuStripMainMenu;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "ApplyTranslations: Error");
            }
        }

        /// <summary>
        /// Finds the main menu items named key at any depth, as Items.Find(key, true) does under
        /// Windows. Mono's Find ignores searchAllChildren and sees only the top-level menus.
        /// </summary>
        private ToolStripItem[] FindMenuItems(string key, ToolStripItemCollection items = null)
        {
            // Collects matches depth-first. A parent is added before the matches below it, and an
            // item that matches and also has children is added and searched as well. If nothing
            // matches, an empty array is returned.
            var found = new List<ToolStripItem>();
            // A null items argument marks the first call, which starts from the top-level menus.
            // Recursive calls pass each drop-down's own collection.
            foreach (ToolStripItem item in items ?? menuStripMainMenu.Items)
            {
                // Names are compared case-insensitively, so "FileMenu" matches the key "fileMenu".
                if (string.Equals(item.Name, key, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(item);
                }
                if (item is ToolStripDropDownItem dropDownItem)
                {
                    found.AddRange(FindMenuItems(key, dropDownItem.DropDownItems));
                }
            }
            return found.ToArray();
        }

        #region Password encrypted json serialization and deserialization

        // Function to encrypt the passwords in json
        private string EncryptJsonPasswords(string plainJson)
        {
            // Returns an empty string when the input deserializes to null or when any step throws,
            // for example if the Wallboxes collection is null. Callers should treat an empty
            // result as a failure and not as valid JSON.
            string result = string.Empty;

            try
            {
                // Create options with case insensitivity
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                };

                // Deserialize the config object from json
                var chargingParkConfig = System.Text.Json.JsonSerializer.Deserialize<ChargingParkConfiguration>(plainJson, options);

                if (chargingParkConfig != null)
                {
                    // encrypt view limitation
                    try
                    {
                        // The view limitation is written as its enum name in encrypted form.
                        // DecryptJsonPasswords parses that name back with Enum.Parse, so renaming
                        // an enum member breaks loading of files saved before the rename.
                        string viewLimitationEncrypted = EncryptionService.Encrypt(chargingParkConfig.ViewLimitation.ToString());
                        chargingParkConfig.ViewLimitationString = viewLimitationEncrypted;
                    }
                    catch
                    {
                        // If this fails, ViewLimitationString keeps whatever value was
                        // deserialized. The passwords are still encrypted and the JSON is still
                        // written.
                        LogHelper.Logger.Error("EncryptJsonPasswords: Error encrypting view limitation");
                    }


                    // Encrypt each password
                    foreach (var wallbox in chargingParkConfig.Wallboxes)
                    {
                        // Null or empty passwords are skipped, so they stay empty in the output
                        // and DecryptJsonPasswords skips them too.
                        if (wallbox.Password != null && wallbox.Password != String.Empty)
                        {
                            try
                            {
                                string encryptedPassword = EncryptionService.Encrypt(wallbox.Password);
                                wallbox.Password = encryptedPassword;
                            }
                            catch
                            {
                                // A password that cannot be encrypted is blanked and not kept, so
                                // the plain text is never written to the output.
                                wallbox.Password = String.Empty;

                                LogHelper.Logger.Error("EncryptJsonPasswords: Error encrypting wallbox password");
                            }
                        }
                    }

                    // Serialize the modified config object to json string
                    result = System.Text.Json.JsonSerializer.Serialize(chargingParkConfig, options);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "EncryptJsonPasswords: Error");
            }

            return result;
        }

        // Function to decrypt the passwords in json
        private string DecryptJsonPasswords(string encryptedJson)
        {
            // Reverses EncryptJsonPasswords on its own deserialized copy and returns an empty
            // string on null or on any exception. It expects input made by that method: a password
            // that makes Decrypt throw is replaced by an empty string.
            string result = string.Empty;

            try
            {
                // Create options with case insensitivity
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                };

                // Deserialize the config object from json
                var chargingParkConfig = System.Text.Json.JsonSerializer.Deserialize<ChargingParkConfiguration>(encryptedJson, options);

                if (chargingParkConfig != null)
                {
                    // decrypt view limitation
                    try
                    {
                        // A missing or empty ViewLimitationString always resets ViewLimitation to
                        // None, even if the JSON carries a plain ViewLimitation value.
                        if (chargingParkConfig.ViewLimitationString != null && chargingParkConfig.ViewLimitationString != String.Empty)
                        {
                            string viewLimitation = EncryptionService.Decrypt(chargingParkConfig.ViewLimitationString);
                            // Enum.Parse matches member names case-sensitively and also accepts
                            // numeric text. A name that does not match throws, is logged below,
                            // and leaves ViewLimitation at its deserialized value.
                            chargingParkConfig.ViewLimitation = (ChargingParkConfiguration.LimitationLevel)Enum.Parse(typeof(ChargingParkConfiguration.LimitationLevel), viewLimitation);
                            // Cleared to an empty string, not null, so the property is still
                            // written. Only the decrypted ViewLimitation keeps the meaning.
                            chargingParkConfig.ViewLimitationString = String.Empty;
                        }
                        else
                        {
                            chargingParkConfig.ViewLimitation = ChargingParkConfiguration.LimitationLevel.None;
                        }
                    }
                    catch
                    {
                        LogHelper.Logger.Error("DecryptJsonPasswords: Error decrypting view limitation");
                    }

                    // Decrypt each password
                    foreach (var wallbox in chargingParkConfig.Wallboxes)
                    {
                        if (wallbox.Password != null && wallbox.Password != String.Empty)
                        {
                            try
                            {
                                string decryptedPassword = EncryptionService.Decrypt(wallbox.Password);
                                wallbox.Password = decryptedPassword;
                            }
                            catch
                            {
                                // A password that cannot be decrypted becomes empty instead of
                                // staying as cipher text. The configuration then holds no usable
                                // password for that wallbox.
                                wallbox.Password = String.Empty;

                                LogHelper.Logger.Error("DecryptJsonPasswords: Error decrypting wallbox password");
                            }
                        }
                    }

                    // Serialize the modified config object to json string
                    result = System.Text.Json.JsonSerializer.Serialize(chargingParkConfig, options);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "DecryptJsonPasswords: Error");
            }

            return result;
        }

        #endregion

        #region IP, Port and serial number

        // Function to check if an IP adress is valid
        public static bool IsValidIpAddress(string ipAddress)
        {
            // Null, empty and whitespace-only input are rejected here, before TryParse is called.
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                return false;
            }

            IPAddress? ip;

            return IPAddress.TryParse(ipAddress, out ip) && ip != null && ip.ToString() == ipAddress;
        }

        // Funktion to check if a port number is valid
        public static bool IsValidPortNumber(string portNumber)
        {
            if (string.IsNullOrWhiteSpace(portNumber))
            {
                return false;
            }

            int port;

            // int.TryParse with default settings accepts surrounding whitespace and a leading
            // sign, so " 80" and "+80" both reach the range check. Values beyond int range, such
            // as "99999999999", fail here.
            if (!int.TryParse(portNumber, out port))
            {
                return false;
            }

            // The accepted range is 0 through 65535 inclusive. "80" and "8080" pass, while
            // "70000" and "-1" fail, and non-numeric text is rejected above.
            if (port < 0 || port > 65535)
            {
                return false;
            }

            return true;
        }

        // Funktion to check if a wallbox name is valid and correct wrong syntax if possible (2 versions)
        public static bool IsValidWbName(ref string wbName)
        {
            // Six or seven digits, then "-" or a lowercase "x", then exactly three digits.
            // "123456-789" and "1234567x123" match, while "12345-678" and "123456X789" do not.
            string fixedPattern = @"^(\d{6,7})[-x](\d{3})$";

            // A null wbName makes Regex.Match throw. This method has no catch, so the exception
            // goes to the caller.
            var matchCheckWhole = Regex.Match(wbName, fixedPattern);

            if (matchCheckWhole.Success == false)
            {
                return false;
            }

            // The digit groups cannot contain "x", so only the separator changes. For example,
            // "1234567x123" comes back to the caller as "1234567-123".
            wbName = wbName.Replace('x', '-');

            return true;
        }

        /// <summary>
        /// Same check as the ref overload, but the name is not normalized: "1234567x123" is
        /// accepted and stays unchanged.
        /// </summary>
        public static bool IsValidWbName(string wbName)
        {
            string fixedPattern = @"^(\d{6,7})[-x](\d{3})$";

            var matchCheckWhole = Regex.Match(wbName, fixedPattern);

            if (matchCheckWhole.Success == false)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region UI control function

        // Event-Handler für das Form.Resize-Ereignis
        private void Form1_Resize(object sender, EventArgs e)
        {
            // Check if the WindowState has changed
            if (this.WindowState != _lastWindowState)
            {
                // The layout below runs only when WindowState differs from the last seen value.
                // Dragging the edges of a normal window does not reposition the controls.
                _lastWindowState = this.WindowState;

                // Update the form's layout or behavior based on the new WindowState
                if (this.WindowState == FormWindowState.Maximized)
                {
                    // Every control is placed at a fixed offset from the form's current width or
                    // height. For a form 800 high with an offset of 60, the Y position is 740.
                    pictureBoxTimer.Location = new Point(pictureBoxTimerLocationX, this.Height - pictureBoxTimerLocationOffsetY);
                    textBoxTimer.Location = new Point(textBoxTimerLocationX, this.Height - textBoxTimerLocationOffsetY);

                    pictureBoxLogo.Location = new Point(this.Width - pictureBoxLogoLocationOffsetX, this.Height - pictureBoxLogoLocationOffsetY);
                    textBoxInfo.Location = new Point(this.Width - textBoxInfoLocationOffsetX, this.Height - textBoxInfoLocationOffsetY);

                    flowLayoutPanelControl.Location = new System.Drawing.Point(this.Width - flowLayoutPanelControlLocationOffsetX, flowLayoutPanelControlLocationY);
                    flowLayoutPanelControl2.Location = new Point(this.Width - flowLayoutPanelControl2LocationOffsetX, flowLayoutPanelControl2LocationY);

                    flowLayoutPanelMain.Location = new System.Drawing.Point(flowLayoutPanelMainLocationX, flowLayoutPanelMainLocationY);
                    flowLayoutPanelMain.Width = this.Width - flowLayoutPanelMainWidthOffset;
                    flowLayoutPanelMain.Height = this.Height - flowLayoutPanelMainHeightOffset;

                    // All three branches place the controls identically. They differ only in
                    // AutoScroll, which is on when the form is maximized or minimized and off when
                    // it is normal.
                    this.AutoScroll = true;
                }
                else if (this.WindowState == FormWindowState.Minimized)
                {
                    pictureBoxTimer.Location = new Point(pictureBoxTimerLocationX, this.Height - pictureBoxTimerLocationOffsetY);
                    textBoxTimer.Location = new Point(textBoxTimerLocationX, this.Height - textBoxTimerLocationOffsetY);

                    pictureBoxLogo.Location = new Point(this.Width - pictureBoxLogoLocationOffsetX, this.Height - pictureBoxLogoLocationOffsetY);
                    textBoxInfo.Location = new Point(this.Width - textBoxInfoLocationOffsetX, this.Height - textBoxInfoLocationOffsetY);

                    flowLayoutPanelControl.Location = new System.Drawing.Point(this.Width - flowLayoutPanelControlLocationOffsetX, flowLayoutPanelControlLocationY);
                    flowLayoutPanelControl2.Location = new Point(this.Width - flowLayoutPanelControl2LocationOffsetX, flowLayoutPanelControl2LocationY);

                    flowLayoutPanelMain.Location = new System.Drawing.Point(flowLayoutPanelMainLocationX, flowLayoutPanelMainLocationY);
                    flowLayoutPanelMain.Width = this.Width - flowLayoutPanelMainWidthOffset;
                    flowLayoutPanelMain.Height = this.Height - flowLayoutPanelMainHeightOffset;

                    this.AutoScroll = true;
                }
                else if (this.WindowState == FormWindowState.Normal)
                {
                    this.AutoScroll = false;

                    pictureBoxTimer.Location = new Point(pictureBoxTimerLocationX, this.Height - pictureBoxTimerLocationOffsetY);
                    textBoxTimer.Location = new Point(textBoxTimerLocationX, this.Height - textBoxTimerLocationOffsetY);

                    pictureBoxLogo.Location = new Point(this.Width - pictureBoxLogoLocationOffsetX, this.Height - pictureBoxLogoLocationOffsetY);
                    textBoxInfo.Location = new Point(this.Width - textBoxInfoLocationOffsetX, this.Height - textBoxInfoLocationOffsetY);

                    flowLayoutPanelControl.Location = new System.Drawing.Point(this.Width - flowLayoutPanelControlLocationOffsetX, flowLayoutPanelControlLocationY);
                    flowLayoutPanelControl2.Location = new Point(this.Width - flowLayoutPanelControl2LocationOffsetX, flowLayoutPanelControl2LocationY);

                    flowLayoutPanelMain.Location = new System.Drawing.Point(flowLayoutPanelMainLocationX, flowLayoutPanelMainLocationY);
                    flowLayoutPanelMain.Width = this.Width - flowLayoutPanelMainWidthOffset;
                    flowLayoutPanelMain.Height = this.Height - flowLayoutPanelMainHeightOffset;

                    this.AutoScroll = false;
                }

                // Redraws the current screen after the layout change, so its content can adapt to
                // the new panel size.
                UpdateActiveUI();
            }

            // Runs on every resize, not only on a state change. A normal window never keeps scroll
            // bars from an earlier maximized state.
            if (this.WindowState == FormWindowState.Normal)
                this.AutoScroll = false;
        }

        // Function for click events on pitureBoxTimer
        private void pictureBoxTimer_Click(object? sender, EventArgs e)
        {
            // Toggles the flag, the timer, the image and the label together, so these four stay
            // consistent.
            if (_savedAutoTimerActive)
            {
                _statusRefreshTimer.Stop();     // Stop running refresh timer
                this._savedAutoTimerActive = false;
                this.pictureBoxTimer.Image = global::Wallbox_Verwaltungs_Tool.Properties.Resources.Timer2_Off;
                textBoxTimer.Text = _translator.Translate("textBoxTimerInactive");
            }
            else
            {
                _statusRefreshTimer.Start();    // Start existing refresh timer to restore overview UI functions
                this._savedAutoTimerActive = true;
                this.pictureBoxTimer.Image = global::Wallbox_Verwaltungs_Tool.Properties.Resources.Timer2;
                textBoxTimer.Text = _translator.Translate("textBoxTimerActive");
            }
        }

        // Function for click events on back buttons
        private void PanelBackButton_Click(object? sender, EventArgs e)
        {
            try
            {
                // Only a Button sender leads to navigation. Other senders do nothing.
                Button? button = sender as Button;

                if (button != null)
                {
                    // Redraws the saved screen. It does not change _savedActiveUI itself, so any
                    // update of that field is left to the called methods.
                    switch (_savedActiveUI)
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
                            // The whitelist screen is rebuilt from the configuration currently in
                            // memory, so edits made since the last visit are shown.
                            UI_Whitelist_whitelistModificationUI(_actualChargingParkConfiguration);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelBackButton_Click: Button error");
            }
        }

        // Function for timer events to refresh the status of all wallboxes and meters in the overview UI
        private void timerStatusRefresh_Tick(object? sender, EventArgs e)
        {
            // Ticks that arrive while another screen is shown are ignored. Wallbox status updates
            // only while the overview is visible.
            if (_activeUI == ActiveUI.Overview)
            {
                UpdateWallboxesOfOverviewUI();
            }
        }

        // Function for "wallboxAutomaticToolStripMenuItem.Click" events
        private void wallboxAutomaticToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            try
            {
                LogHelper.Logger.Info("Automatic wallbox search started");
                // The _scanTime of 5 passed here is smaller than the 6000 ms wait set below.
                CustomTimerMessageBox.Show(_translator.Translate("messageAutomaticWallboxSearch"), _translator.Translate("titleAutomaticWallboxSearch"), _scanTime, MessageBoxPosition(), _translator.Translate("unitAutomaticWallboxSearch"));

                // WallboxSearch is called before the timer starts. The 6000 ms count begins only
                // after WallboxSearch returns.
                WallboxSearch();

                // wait 6 sec. for asynchronous BackgroundWorker
                timerWallboxSearch.Interval = 6000;
                // The same timer gets its interval set again on every menu click, so a repeated
                // search restarts the wait at 6000 ms.
                timerWallboxSearch.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "wallboxAutomaticToolStripMenuItem_Click: Error while automatically adding a wallbox to the config");
            }
        }

        // Function for click events of "wallboxManualToolStripMenuItem"
        private void wallboxManualToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            try
            {
                // Wallboxes are collected here first and added to the configuration only after the
                // user leaves the loop. Leaving early still adds those already collected.
                List<Wallbox> wallboxList = new List<Wallbox>();  // list of wallboxes
                bool addMore = true;  //flag for end of loop
                bool newAdded = false;
                string ipAddress = string.Empty;
                string serialNumber = string.Empty;

                // The loop keeps running while "addMore" is true. It ends only when the user answers
                // No to one of the three questions.
                while (addMore)
                {
                    // get ip address from user
                    ipAddress = InputBox.Show(_translator.Translate("ip1WallboxManual"), _translator.Translate("ip2WallboxManual"), MessageBoxPosition());

                    if (IsValidIpAddress(ipAddress) == true)
                    {
                        // get serial number from user
                        serialNumber = InputBox.Show(_translator.Translate("sn1WallboxManual"), _translator.Translate("sn2WallboxManual"), MessageBoxPosition());

                        // The ref overload turns an "x" separator into "-" before the Wallbox is
                        // built, so stored names always use "-".
                        if (IsValidWbName(ref serialNumber) == true)
                        {
                            // try to add new wallbox
                            try
                            {
                                Wallbox newWallb = new Wallbox(serialNumber, ipAddress);
                                wallboxList.Add(newWallb);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "wallboxManualToolStripMenuItem_Click: Error creating and adding new wallbox");

                                // A failed construction skips only this entry. The user is still
                                // asked whether to add more.
                                CustomMessageBox.Show(_translator.Translate("error1WallboxManual"), "", CustomMessageBox.CustomMessageBoxButtons.Ok,
                                        CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            // ask if there are more wallboxes to add
                            if (CustomMessageBox.Show(_translator.Translate("info1WallboxManual"), "", CustomMessageBox.CustomMessageBoxButtons.YesNo,
                                                                CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator) == DialogResult.No)
                            {
                                addMore = false;
                            }
                        }
                        else
                        {
                            // An invalid serial number does not save the IP address that was
                            // already entered. If the user answers Yes, the loop starts again with
                            // a new IP prompt.
                            if (CustomMessageBox.Show(_translator.Translate("nameError1WallboxManual"), _translator.Translate("nameError2WallboxManual"), CustomMessageBox.CustomMessageBoxButtons.YesNo,
                                CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator) == DialogResult.No)
                            {
                                addMore = false;
                            }
                        }
                    }
                    else
                    {
                        if (CustomMessageBox.Show(_translator.Translate("ipError1WallboxManual"), _translator.Translate("ipError2WallboxManual"), CustomMessageBox.CustomMessageBoxButtons.YesNo,
                            CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator) == DialogResult.No)
                        {
                            addMore = false;
                        }
                    }
                }
                // add wallboxes to wallbox list if not already on it
                foreach (Wallbox wallb in wallboxList)
                {
                    // Each entry is checked against the configuration after the earlier entries of
                    // this loop have been added. Entries already on the list are skipped without a
                    // message.
                    if (_actualChargingParkConfiguration.IsWallboxOnList(wallb) == false)
                    {
                        newAdded = true;
                        _actualChargingParkConfiguration.AddWallboxToList(wallb);
                    }
                }

                // inform the user if no new wallbox was added
                if (newAdded == false)
                {
                    CustomMessageBox.Show(_translator.Translate("info2WallboxManual"), "", CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                    CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                }

                // Runs even if nothing was added, so the overview is redrawn after every use of
                // the dialog.
                UpdateOverviewUI();
            }
            // catch exception
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "wallboxManualToolStripMenuItem_Click: Error while manually adding a wallbox to the config");
            }
        }
        #endregion
    }
}
