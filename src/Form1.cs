/*
 * Main window of the wallbox management tool. The constructor builds the File, Devices,
 * Configuration, Info and Settings menus in code, places the controls using offsets from the
 * current window size, and picks a writable base folder where it creates the data subfolder tree.
 * It then creates the user service on that tree's UserData folder, applies translations and
 * refreshes the user UI. The public helper methods at the end let worker threads change controls:
 * each one checks InvokeRequired and, if needed, calls itself again on the UI thread through
 * Invoke.
 */
using NLog;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Base folder for all data subfolders, chosen in the constructor. It stays empty if the
        /// folder selection throws before any assignment.
        /// </summary>
        private string _targetFilePath = string.Empty;
        // Data sets
        private DataSet_SolarDlm _dataSet_SolarDlm = new DataSet_SolarDlm();
        private DataSet_Dlm _dataSet_Dlm = new DataSet_Dlm();
        private DataSet_ExternalInput _dataSet_ExternalInput = new DataSet_ExternalInput();
        private DataSet_ChargingData _dataSet_ChargingData = new DataSet_ChargingData();

        // Focused data
        private ChargingParkConfiguration _actualChargingParkConfiguration;
        private List<MdnsDataStruct> _dnsDataList;
        // Translator
        Translator _translator;
        // UI
        private ActiveUI _activeUI;
        private ActiveUI _savedActiveUI;
        System.Windows.Forms.Timer _statusRefreshTimer = new System.Windows.Forms.Timer();

        // Timer
        private const int _scanTime = 5;    // Scan time [s]

        // Services
        private UserService _userService;
        // Actual user
        private User _actualUser;

        // Config
        List<KeyValueItem> _keyValueItemsToSend = new List<KeyValueItem>();
        Wallbox _savedWallbox = new Wallbox();
        bool _savedAutoTimerActive;
        // Window size
        private FormWindowState _lastWindowState = FormWindowState.Normal;  // Saves window state

        // Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStripMainMenu;
        private System.Windows.Forms.TextBox textBoxInfo;
        private System.Windows.Forms.Timer timerWallboxSearch;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelMain;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelControl;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelControl2;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.PictureBox pictureBoxTimer;
        private System.Windows.Forms.TextBox textBoxTimer;

        // Resizing Contol Defines
        private const int pictureBoxTimerLocationX = 12;
        /// <summary>
        /// Constants whose names contain Offset are subtracted from the form's Width or Height in
        /// the constructor, which keeps those controls near the right or bottom edge. The ones
        /// ending in plain LocationX or LocationY are used as absolute coordinates.
        /// </summary>
        private const int pictureBoxTimerLocationOffsetY = 70;
        private const int textBoxTimerLocationX = 50;
        private const int textBoxTimerLocationOffsetY = 65;

        private const int pictureBoxLogoLocationOffsetX = 350;
        private const int pictureBoxLogoLocationOffsetY = 125;

        private const int textBoxInfoLocationOffsetX = 378;
        private const int textBoxInfoLocationOffsetY = 150;

        private const int flowLayoutPanelControlLocationOffsetX = 382;
        private const int flowLayoutPanelControlLocationY = 27;

        private const int flowLayoutPanelControl2LocationOffsetX = 382;
        private const int flowLayoutPanelControl2LocationY = 130;

        private const int flowLayoutPanelMainLocationX = 12;
        private const int flowLayoutPanelMainLocationY = 27;
        private const int flowLayoutPanelMainWidthOffset = 400;
        private const int flowLayoutPanelMainHeightOffset = 100;
        private const int flowLayoutPanelMainSeparatorWidthOffset = 50;
        private const int flowLayoutPanelMainHLWidthOffset = 50;

        public Form1()
        {
            // InitializeComponent has to run first, because the menu strip, panels, picture boxes
            // and text boxes used below are dereferenced right after it.
            InitializeComponent();

            // PDF text rendering uses the fonts installed on Windows. The failsafe resolver is set
            // as the fallback for fonts that cannot be resolved.
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();

            // The status refresh timer gets its 5000 ms interval and Tick handler here but is left
            // stopped, and nothing in the constructor starts it. The matching Settings submenu is
            // also hidden further down.
            _statusRefreshTimer.Interval = 5000;    // 5s
            _statusRefreshTimer.Tick += new EventHandler(timerStatusRefresh_Tick);
            _statusRefreshTimer.Stop();

            // Set translator
            string translationFilePath = Path.Combine(Application.StartupPath, "translation.json");
            // The translator must exist before the textBoxTimer caption is translated a few lines
            // below. Its source is translation.json next to the executable.
            _translator = new Translator(translationFilePath);

            // Make sure FlowLayoutPanel has AutoScroll and WrapContents properties set correctly
            flowLayoutPanelMain.AutoScroll = true;                       // Enable internal scrolling
            flowLayoutPanelMain.WrapContents = true;                      // Ensure controls wrap

            // Read the FileVersion
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            // The FileVersion attribute can be missing, which gives null, or empty. Both cases
            // fall back to "0.0.0" so the window title always shows some version.
            if (version == null || version == string.Empty)
            {
                version = "0.0.0";
            }

            this.Text = "Prirenia Wallbox Management-Tool " + version;
            // Hide TextBox for Infos
            textBoxInfo.Visible = false;

            // Set timerStatus textbox to inactive
            textBoxTimer.ReadOnly = true;
            textBoxTimer.BackColor = Color.White;
            textBoxTimer.BorderStyle = BorderStyle.None;
            textBoxTimer.Text = _translator.Translate("textBoxTimerInactive");

            // Set ActiveControl to menuStripMainMenu
            ActiveControl = menuStripMainMenu;

            // Set location and size of controls

            AutoScroll = false;           // Child controls will NOT scroll in full window

            // Positions are computed once, from the size the form has at this point. For example,
            // with a 1200 x 800 form the timer icon lands at (12, 730), the timer text at (50,
            // 735), the logo at (850, 675) and the info box at (822, 650). Both control panels go
            // to x = 818, at y = 27 and y = 130.
            pictureBoxTimer.Location = new Point(pictureBoxTimerLocationX,
                this.Height - pictureBoxTimerLocationOffsetY);

            textBoxTimer.Location = new Point(textBoxTimerLocationX,
                    this.Height - textBoxTimerLocationOffsetY);

            pictureBoxLogo.Location = new Point(this.Width - pictureBoxLogoLocationOffsetX,
                this.Height - pictureBoxLogoLocationOffsetY);

            textBoxInfo.Location = new Point(this.Width - textBoxInfoLocationOffsetX,
                this.Height - textBoxInfoLocationOffsetY);

            flowLayoutPanelControl.Location = new Point(this.Width - flowLayoutPanelControlLocationOffsetX,
                flowLayoutPanelControlLocationY);

            flowLayoutPanelControl2.Location = new Point(this.Width - flowLayoutPanelControl2LocationOffsetX,
                flowLayoutPanelControl2LocationY);

            // The main panel keeps a fixed top-left corner and takes the rest of the form: for a
            // 1200 x 800 form it is 800 wide and 700 high. This leaves room on the right for the
            // control panels and the logo.
            flowLayoutPanelMain.Location = new Point(flowLayoutPanelMainLocationX, flowLayoutPanelMainLocationY);
            flowLayoutPanelMain.Width = this.Width - flowLayoutPanelMainWidthOffset;
            flowLayoutPanelMain.Height = this.Height - flowLayoutPanelMainHeightOffset;

            // Form-level scrolling stays off while the controls are moved and is switched back on
            // only after every position and size is set.
            AutoScroll = true;

            // Add ToolStrip: menu -> File
            // Create the "File" menu and its submenus
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            // Each menu item gets a Name besides its caption, so it can be identified no matter
            // which text is shown.
            fileMenu.Name = "fileMenu";

            ToolStripMenuItem newItem = new ToolStripMenuItem("New");
            newItem.Name = "newItem";
            ToolStripMenuItem loadItem = new ToolStripMenuItem("Load");
            loadItem.Name = "loadItem";
            ToolStripMenuItem saveItem = new ToolStripMenuItem("Save");
            saveItem.Name = "saveItem";
            ToolStripMenuItem exportItem = new ToolStripMenuItem("Export");
            exportItem.Name = "exportItem";
            ToolStripMenuItem importItem = new ToolStripMenuItem("Import");
            importItem.Name = "importItem";

            newItem.Click += newToolStripMenuItem_Click;
            loadItem.Click += loadToolStripMenuItem_Click;
            saveItem.Click += saveToolStripMenuItem_Click;
            exportItem.Click += exportToolStripMenuItem_Click;
            importItem.Click += importToolStripMenuItem_Click;

            fileMenu.DropDownItems.Add(newItem);
            fileMenu.DropDownItems.Add(loadItem);
            fileMenu.DropDownItems.Add(saveItem);
            fileMenu.DropDownItems.Add(exportItem);
            fileMenu.DropDownItems.Add(importItem);

            // Add to MenuStrip
            menuStripMainMenu.Items.Add(fileMenu);

            // Devices holds two nested submenus. Wallbox offers manual search, automatic search
            // and delete; Meter offers only manual search and delete.
            ToolStripMenuItem devicesMenu = new ToolStripMenuItem("Devices");
            devicesMenu.Name = "devicesMenu";

            // Sub menu Wallbox
            ToolStripMenuItem wallboxItem = new ToolStripMenuItem("Wallbox");
            wallboxItem.Name = "wallboxItem";

            ToolStripMenuItem wallboxManualItem = new ToolStripMenuItem("Manual search");
            wallboxManualItem.Name = "wallboxManualItem";

            ToolStripMenuItem wallboxAutomaticItem = new ToolStripMenuItem("Automatic search");
            wallboxAutomaticItem.Name = "wallboxAutomaticItem";

            ToolStripMenuItem wallboxDeleteItem = new ToolStripMenuItem("Delete");
            wallboxDeleteItem.Name = "wallboxDeleteItem";

            wallboxManualItem.Click += wallboxManualToolStripMenuItem_Click;
            wallboxAutomaticItem.Click += wallboxAutomaticToolStripMenuItem_Click;
            wallboxDeleteItem.Click += wallboxDeleteToolStripMenuItem_Click;
            // Add sub menu Wallbox
            devicesMenu.DropDownItems.Add(wallboxItem);
            // wallboxItem is added to devicesMenu before it gets its own items. The order does not
            // matter, because the item is the same object either way.
            wallboxItem.DropDownItems.Add(wallboxManualItem);
            wallboxItem.DropDownItems.Add(wallboxAutomaticItem);
            wallboxItem.DropDownItems.Add(wallboxDeleteItem);

            // Sub menu Meter
            ToolStripMenuItem meterItem = new ToolStripMenuItem("Meter");
            meterItem.Name = "meterItem";

            ToolStripMenuItem meterManualItem = new ToolStripMenuItem("Manual search");
            meterManualItem.Name = "meterManualItem";

            ToolStripMenuItem meterDeleteItem = new ToolStripMenuItem("Delete");
            meterDeleteItem.Name = "meterDeleteItem";

            meterManualItem.Click += meterManualToolStripMenuItem_Click;
            meterDeleteItem.Click += meterDeleteToolStripMenuItem_Click;

            // Add sub menu Meter
            devicesMenu.DropDownItems.Add(meterItem);
            meterItem.DropDownItems.Add(meterManualItem);
            meterItem.DropDownItems.Add(meterDeleteItem);

            // Add to MenuStrip
            menuStripMainMenu.Items.Add(devicesMenu);

            // Create the "Configuration" menu and its submenus
            ToolStripMenuItem configMenu = new ToolStripMenuItem("Configuration");
            // The five Configuration entries each get their own click handler and appear in the
            // order they are added below.
            configMenu.Name = "configMenu";

            ToolStripMenuItem dlmItem = new ToolStripMenuItem("DLM");
            dlmItem.Name = "dlmItem";

            ToolStripMenuItem solarDlmItem = new ToolStripMenuItem("Solar DLM");
            solarDlmItem.Name = "solarDlmItem";

            ToolStripMenuItem externalInputItem = new ToolStripMenuItem("External input");
            externalInputItem.Name = "externalInputItem";

            ToolStripMenuItem whiteListItem = new ToolStripMenuItem("Whitelist");
            whiteListItem.Name = "whiteListItem";

            ToolStripMenuItem chargingItem = new ToolStripMenuItem("Charging statistics");
            chargingItem.Name = "chargingItem";

            dlmItem.Click += dlmToolStripMenuItem_Click;
            solarDlmItem.Click += solarDlmToolStripMenuItem_Click;
            externalInputItem.Click += externalInputToolStripMenuItem_Click;
            whiteListItem.Click += whiteListToolStripMenuItem_Click;
            chargingItem.Click += chargingDataToolStripMenuItem_Click;

            configMenu.DropDownItems.Add(dlmItem);
            configMenu.DropDownItems.Add(solarDlmItem);
            configMenu.DropDownItems.Add(externalInputItem);
            configMenu.DropDownItems.Add(whiteListItem);
            configMenu.DropDownItems.Add(chargingItem);

            // Add to MenuStrip
            menuStripMainMenu.Items.Add(configMenu);

            // Create the "Info" menu and its submenus
            ToolStripMenuItem infoMenu = new ToolStripMenuItem("Info");
            // The Info menu holds three entries: FAQ, Imprint and AGB.
            infoMenu.Name = "infoMenu";

            ToolStripMenuItem faqItem = new ToolStripMenuItem("FAQ");
            faqItem.Name = "faqItem";

            ToolStripMenuItem imprintItem = new ToolStripMenuItem("Imprint");
            imprintItem.Name = "imprintItem";

            ToolStripMenuItem agbItem = new ToolStripMenuItem("AGB");
            agbItem.Name = "agbItem";

            faqItem.Click += faqItemToolStripMenuItem_Click;
            imprintItem.Click += imprintToolStripMenuItem_Click;
            agbItem.Click += agbToolStripMenuItem_Click;

            infoMenu.DropDownItems.Add(faqItem);
            infoMenu.DropDownItems.Add(imprintItem);
            infoMenu.DropDownItems.Add(agbItem);

            // Add to MenuStrip
            menuStripMainMenu.Items.Add(infoMenu);

            // Create the "Settings" menu and its submenus
            ToolStripMenuItem settingsMenu = new ToolStripMenuItem("Settings");
            // Settings collects the language choice, the hidden timer switch, the user menu and a
            // shortcut to the data folder.
            settingsMenu.Name = "settingsMenu";

            ToolStripMenuItem userItem = new ToolStripMenuItem("User menu");
            userItem.Name = "userItem";

            // Define Menu language selection under the submenu Language
            ToolStripMenuItem languageItem = new ToolStripMenuItem("Language");
            languageItem.Name = "languageItem";

            ToolStripMenuItem englishItem = new ToolStripMenuItem("English");
            englishItem.Name = "englishItem";

            ToolStripMenuItem germanItem = new ToolStripMenuItem("German");
            germanItem.Name = "germanItem";

            ToolStripMenuItem timerItem = new ToolStripMenuItem("Automatic status update");
            timerItem.Name = "timerItem";

            ToolStripMenuItem timerOnItem = new ToolStripMenuItem("Activated");
            timerOnItem.Name = "timerOnItem";

            ToolStripMenuItem timerOffItem = new ToolStripMenuItem("Deactivated");
            timerOffItem.Name = "timerOffItem";

            ToolStripMenuItem folderItem = new ToolStripMenuItem("Open data folder");
            folderItem.Name = "folderItem";

            // Add click event handlers
            userItem.Click += userToolStripMenuItem_Click;
            germanItem.Click += germanToolStripMenuItem_Click;
            englishItem.Click += englishToolStripMenuItem_Click;
            timerOnItem.Click += timerOnItem_Click;
            timerOffItem.Click += timerOffItem_Click;
            folderItem.Click += folderItem_Click;

            // Set timer menu invisible
            timerItem.Visible = false;

            // Add language Item to settings
            settingsMenu.DropDownItems.Add(languageItem);
            languageItem.DropDownItems.Add(englishItem);
            languageItem.DropDownItems.Add(germanItem);

            // Add timer Item to settings
            settingsMenu.DropDownItems.Add(timerItem);
            // The timer submenu still receives its Activated and Deactivated items and their
            // handlers. While timerItem is hidden, the user cannot reach them.
            timerItem.DropDownItems.Add(timerOnItem);
            timerItem.DropDownItems.Add(timerOffItem);

            // Add user Item to settings
            settingsMenu.DropDownItems.Add(userItem);

            // Add data folder to settings
            settingsMenu.DropDownItems.Add(folderItem);

            // Add to MenuStrip
            menuStripMainMenu.Items.Add(settingsMenu);

            // Set logger
            LogHelper.SetupLogger();
            // The logger is set up on the line just above this first Info call. The folder
            // selection below logs through it, so the setup has to come before that block.
            LogHelper.Logger.Info("##################################################################");
            LogHelper.Logger.Info("Starting programm");
            LogHelper.Logger.Info("##################################################################");

            // Focused data
            _actualChargingParkConfiguration = new ChargingParkConfiguration();
            // The current configuration and the mDNS result list start empty, never null, so later
            // code can use them without null checks.
            _dnsDataList = new List<MdnsDataStruct>();
            // Request the folder path for writing pdf file
            try
            {
                // An appdata/local folder is always writable
                // It is save it at desktop or one of the special folders to easy access the file
                string docuPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // Three candidate base folders are read: Documents, the user profile and local
                // application data.
                string userPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // The candidates are probed in this order with 3000 ms per probe, and the first
                // writable one wins. At worst all three probes together take about 9 s before the
                // fallback.
                if (IsWritableWithTimeout(docuPath, 3000))
                {
                    _targetFilePath = docuPath;
                }
                else if (IsWritableWithTimeout(userPath, 3000))
                {
                    _targetFilePath = userPath;
                }
                else if (IsWritableWithTimeout(localAppDataPath, 3000))
                {
                    _targetFilePath = localAppDataPath;
                }
                else
                {
                    // This should never happens
                    LogHelper.Logger.Error("Error: Constructor - No file path fits");
                    // Fallback used only when none of the three probes succeeds.
                    _targetFilePath = "C:\\Temp";
                }

                // Log file path
                LogHelper.Logger.Info("Info: Constructor - File path: " + _targetFilePath.ToString());

                // Overwrite settings only with settings set
                if (Wallbox_Verwaltungs_Tool.Properties.Settings.Default.UseAppFolder.Contains("yes"))
                {
                    // The settings overrides are applied after the probe and in sequence, so the
                    // last matching one wins. If both UseUserFolder and UseDesktopFolder contain
                    // "yes", the Desktop is used. Contains is a substring test, so any value
                    // containing "yes" counts. An override path is not checked for writability.
                    _targetFilePath = Path.Combine(Application.StartupPath);
                }

                if (Wallbox_Verwaltungs_Tool.Properties.Settings.Default.UseUserFolder.Contains("yes"))
                {
                    _targetFilePath = userPath;
                }

                if (Wallbox_Verwaltungs_Tool.Properties.Settings.Default.UseAppDataFolder.Contains("yes"))
                {
                    _targetFilePath = localAppDataPath;
                }

                if (Wallbox_Verwaltungs_Tool.Properties.Settings.Default.UseDesktopFolder.Contains("yes"))
                {
                    _targetFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }

                // The top folder and its six subfolders are created under the chosen base:
                // ChargingData, ConfigData, Export, PresetData, WhitelistData and UserData. The
                // Exists checks make repeated starts a no-op. If any step throws, the catch below
                // skips the rest of the tree, and the folders after that point are not created.
                string specifiedPath = Path.Combine(_targetFilePath, "Prirenia");

                // Prepare folder
                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                // Each subfolder path is rebuilt from _targetFilePath rather than from the
                // previous specifiedPath, so the subfolders stay siblings.
                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "ChargingData");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "ConfigData");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "Export");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "PresetData");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "WhitelistData");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                specifiedPath = Path.Combine(_targetFilePath, "Prirenia", "UserData");

                if (!Directory.Exists(specifiedPath))
                {
                    Directory.CreateDirectory(specifiedPath);
                }

                LogHelper.Logger.Error("Info: Constructor - File path: " + _targetFilePath.ToString());
            }
            catch (Exception ex)
            {
                // Any error while choosing or creating folders is only logged. The constructor
                // goes on with whatever _targetFilePath holds at this point.
                LogHelper.Logger.Error(ex,
                    "Error: Constructor - File path");
            }

            // Set user service
            string userDataFolderPath = string.Empty;

            // Prepare user folder
            try
            {
                // The UserData folder is created again here, in case the block above threw before
                // reaching it. If _targetFilePath is still empty, the combined path is relative to
                // the working directory.
                userDataFolderPath = Path.Combine(_targetFilePath, "Prirenia", "UserData");

                if (!Directory.Exists(userDataFolderPath))
                {
                    Directory.CreateDirectory(userDataFolderPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex,
                    "Error: Constructor - User Service");
            }

            // The user service is created even when the folder preparation failed. In that case it
            // gets the path built above, or an empty string if Path.Combine itself threw.
            _userService = new UserService(userDataFolderPath);

            // Starts with a default user object. The UI update below then shows the state for that
            // user.
            _actualUser = new User();

            // Apply Translation
            ApplyTranslations();

            // Aktualisiere die Benutzeroberfläche
            UpdateUserUI();
        }

        /// <summary>
        /// Normal / cyclic data logger thread funtion.
        /// </summary>
        private void DataLoggerThreadLoop()
        {
            while (true)
            {
                // Dummy loop
            }
        }

        #region Thread-safe Functions

        // Thread-safe TextBox control update
        // Shows text from any thread in the given text box
        public void SetTextBox_Append_CRLF(TextBox textBox, string text)
        {
            // InvokeRequired is true when the caller is not on the thread that owns the control.
            // In that case this same method is queued on the UI thread through the form's Invoke,
            // and the caller waits until it has run. On the UI thread the else branch applies the
            // change directly.
            if (textBox.InvokeRequired)
            {
                SetTextBoxCallback d = new SetTextBoxCallback(SetTextBox_Append_CRLF);
                Invoke(d, new object[] { textBox, text });
            }
            else
            {
                // Appends a CR LF pair after the text, so each call adds one line.
                textBox.AppendText(text + "\r\n");
            }
        }

        // Thread-safe TextBox control update
        // Shows text from any thread in the given text box
        public void SetTextBox_Append(TextBox textBox, string text)
        {
            // Same marshalling pattern as above, but the text is appended exactly as given,
            // without a line break.
            if (textBox.InvokeRequired)
            {
                SetTextBoxCallback d = new SetTextBoxCallback(SetTextBox_Append);
                Invoke(d, new object[] { textBox, text });
            }
            else
            {
                textBox.AppendText(text);
            }
        }

        // Thread-safe TextBox control update
        // Shows text from any thread in the given text box
        public void SetTextBox_Replace(TextBox textBox, string text)
        {
            // Replaces the whole content instead of appending to it.
            if (textBox.InvokeRequired)
            {
                SetTextBoxCallback d = new SetTextBoxCallback(SetTextBox_Replace);
                Invoke(d, new object[] { textBox, text });
            }
            else
            {
                textBox.Text = text;
            }
        }

        // Thread-safe clear textbox text
        public void ClearTextBox(TextBox textBox)
        {
            // Takes only the text box as its argument; the Invoke argument array has a single
            // element to match.
            if (textBox.InvokeRequired)
            {
                ClearTextBoxCallback d = new ClearTextBoxCallback(ClearTextBox);
                Invoke(d, new object[] { textBox });
            }
            else
            {
                textBox.Clear();
            }
        }

        // Thread-safe combobox con enable/disable 
        public void EnableComboBox(System.Windows.Forms.ComboBox comboBox, bool state)
        {
            // Enables or disables the combo box, switching to the UI thread through Invoke when
            // the caller is on another thread.
            if (comboBox.InvokeRequired)
            {
                EnableComboBoxCallback d = new EnableComboBoxCallback(EnableComboBox);
                Invoke(d, new object[] { comboBox, state });
            }
            else
            {
                comboBox.Enabled = state;
            }
        }

        /// <summary>
        /// Enables or disables the button, switching to the UI thread through Invoke when the
        /// caller is on another thread.
        /// </summary>
        public void EnableButton(Button button, bool state)
        {
            if (button.InvokeRequired)
            {
                EnableButtonCallback d = new EnableButtonCallback(EnableButton);
                Invoke(d, new object[] { button, state });
            }
            else
            {
                button.Enabled = state;
            }
        }

        /// <summary>
        /// Enables or disables the group box, switching to the UI thread through Invoke when the
        /// caller is on another thread.
        /// </summary>
        public void EnableGroupBox(System.Windows.Forms.GroupBox groupBox, bool state)
        {
            if (groupBox.InvokeRequired)
            {
                EnableGroupBoxCallback d = new EnableGroupBoxCallback(EnableGroupBox);
                Invoke(d, new object[] { groupBox, state });
            }
            else
            {
                groupBox.Enabled = state;
            }
        }

        /// <summary>
        /// Sets the button caption, switching to the UI thread through Invoke when the caller is on
        /// another thread.
        /// </summary>
        public void SetButtonText(Button button, string text)
        {
            if (button.InvokeRequired)
            {
                SetButtonTextCallback d = new SetButtonTextCallback(SetButtonText);
                Invoke(d, new object[] { button, text });
            }
            else
            {
                button.Text = text;
            }
        }

        public void SetButtonColor(Button button, Color color)
        {
            // Thread safe call
            if (button.InvokeRequired)
            {
                // The Color struct is boxed into the argument array and unboxed again when the
                // re-entered call runs on the UI thread.
                SetButtonColorCallback d = new SetButtonColorCallback(SetButtonColor);
                Invoke(d, new object[] { button, color });
            }
            else
            {
                button.BackColor = color;
            }
        }

        /// <summary>
        /// Sets the track bar value on the UI thread after limiting it to the bar's range.
        /// </summary>
        public void SetTrackbarValue(TrackBar trackBar, int value)
        {
            // Thread safe call
            if (trackBar.InvokeRequired)
            {
                SetTrackbarCallback d = new SetTrackbarCallback(SetTrackbarValue);
                Invoke(d, new object[] { trackBar, value });
            }
            else
            {
                // The value is clamped, because TrackBar.Value throws ArgumentOutOfRangeException
                // outside Minimum..Maximum. For example, with a range of 0 to 32 an input of 40
                // becomes 32 and an input of -5 becomes 0. Clamping happens only on the UI thread,
                // after any Invoke, so the current limits are read.
                if (value > trackBar.Maximum)
                {
                    value = trackBar.Maximum;
                }

                if (value < trackBar.Minimum)
                {
                    value = trackBar.Minimum;
                }

                trackBar.Value = value;
            }
        }

        /// <summary>
        /// Fixed to the info text box. From another thread it goes through the general
        /// SetTextBox_Append, which ends in the same AppendText call without a line break.
        /// </summary>
        public void SetTextBoxInfo_Append(string text)
        {
            if (textBoxInfo.InvokeRequired)
            {
                SetTextBoxCallback d = new SetTextBoxCallback(SetTextBox_Append);
                Invoke(d, new object[] { textBoxInfo, text });
            }
            else
            {
                textBoxInfo.AppendText(text);
            }
        }
        #endregion
    }
}
