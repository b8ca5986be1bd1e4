/*
 * Handles the charging-data screen. It answers that screen's buttons and wallbox selection, writes
 * the loaded charging sessions to a PDF table that spans several pages, sets main-menu visibility
 * by user level, redraws whichever screen is active, asks the user for save paths and checks
 * folders for write access. A button click is decoded from its Tag into a command. Export commands
 * first get a path from GetSaveFilePath, then call an exporter, and report the result in the text
 * box named textBoxChargingData, which several methods here overwrite one after another. Shared
 * form state used here includes _dataSet_ChargingData (its session list, plus the Wallbox name set
 * by the combo box handler), _translator for every user-visible string, _activeUI, and
 * _targetFilePath as the root of every save folder. Load and export branches lock the buttons
 * before the work and unlock them after the status text is set.
 */
namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Draws each entry of _dataSet_ChargingData.ChargingDataList as one row of a seven-column
        /// table and saves the document to filePath. It returns true only after Save has succeeded.
        /// A null filePath returns false with only the "in progress" status shown. Any exception is
        /// caught here, reported through the status text box and turned into false, so callers
        /// never receive it and must rely on the return value.
        /// </summary>
        private bool ExportPdfChargingData(string filePath)
        {
            bool generationRetVal = false;

            // The status box is looked up by control name on each call. When it is missing, every
            // status update below is skipped and the export still runs.
            TextBox tbox = this.flowLayoutPanelControl.Controls["textBoxChargingData"] as TextBox;

            try
            {
                // Show status
                if (tbox != null)
                {
                    tbox.Text = _translator.Translate("infoMessage1ExportPdfChargingData");
                }

                // With a null path nothing is created or written, and the method falls through to
                // return false.
                if (filePath != null)
                {
                    // Create a new PDF document
                    PdfSharp.Pdf.PdfDocument document = new();

                    // Set the title of the document
                    document.Info.Title = "Charging Data Export";

                    // Add a new page
                    PdfSharp.Pdf.PdfPage? page = document.AddPage();

                    // Get a graphics object for the page
                    PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);

                    // Create a font for the text
                    PdfSharp.Drawing.XFont fontData = new("Arial", 10, PdfSharp.Drawing.XFontStyleEx.Regular);

                    // Create a header font
                    PdfSharp.Drawing.XFont fontHeader = new("Arial", 10, PdfSharp.Drawing.XFontStyleEx.Bold);

                    // Check
                    if (page != null)
                    {
                        // Positions are PDF points from the top-left corner. The header line sits
                        // 40 points down, each following row is 20 points lower, and columnOffsets
                        // holds each column's left x position: 60 points after the first column,
                        // then 70 points apart.
                        double yOffset = 40;
                        double rowOffset = 20;
                        // Both drawing loops index this array by column, so it needs at least as
                        // many entries as columnNames and rowValues. A column added without an
                        // offset throws IndexOutOfRangeException, which the catch turns into a
                        // failed export.
                        double[] columnOffsets = [20, 80, 150, 220, 290, 360, 430];

                        // Draw header
                        string[] columnNames = ["SessionId", "StartDate", "StartTime", "Duration", "Energy", "TagId", "TagName"];
                        // The header is drawn only on the first page. Pages added by the page
                        // break below start directly with data rows at the top margin.
                        for (int col = 0; col < columnNames.Length; col++)
                        {
                            gfx.DrawString(columnNames[col], fontHeader, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(columnOffsets[col], yOffset));
                        }
                        yOffset += rowOffset;

                        // Rows follow the list's order. An empty list still produces a one-page
                        // document that holds only the header, and the method returns true.
                        foreach (ChargingData chargingData in _dataSet_ChargingData.ChargingDataList)
                        {
                            // The values must stay in the same order as columnNames so each one
                            // lands under its heading. Each value is drawn as a single line at its
                            // column's x position, with no width limit or wrapping.
                            string[] rowValues =
                            [
                                chargingData.SessionId.ToString(),
                                chargingData.StartDate,
                                chargingData.StartTime,
                                chargingData.Duration,
                                chargingData.Energy,
                                chargingData.TagId,
                                chargingData.TagName
                            ];

                            for (int col = 0; col < rowValues.Length; col++)
                            {
                                gfx.DrawString(rowValues[col], fontData, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(columnOffsets[col], yOffset));
                            }
                            // yOffset now points at the next row's baseline, and the page-break
                            // test below uses this value. This means a row is always drawn on the
                            // current page before the test runs.
                            yOffset += rowOffset;

                            // The break happens once the next row would start less than 40 points
                            // above the bottom edge. Example with a page 842 points tall: the
                            // limit is 802. On the first page, rows are drawn at 60, 80, … 800, so
                            // 38 rows fit; after the 38th row, yOffset is 820 and a new page
                            // starts. Later pages start at 40 and hold 39 rows (40 … 800).
                            if (yOffset > page.Height.Point - 40)
                            {
                                // Drawing switches to a graphics object for the new page, so the
                                // rows that follow go there. yOffset returns to the same 40-point
                                // top margin the first page used for its header.
                                page = document.AddPage();
                                gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                                yOffset = 40;
                            }
                        }

                        // Save the document
                        document.Save(filePath);

                        // Pdf document successfully saved
                        generationRetVal = true;

                        // Show status
                        if (tbox != null)
                        {
                            // When the export is started from the click handler, this success text
                            // is replaced straight away by the handler's own message.
                            tbox.Text = _translator.Translate("infoMessage2ExportPdfChargingData");
                        }
                    }
                }
            }
            catch
            {
                // Show status
                if (tbox != null)
                {
                    // Any failure from page setup through saving ends here. The exception itself
                    // is not logged in this method, only shown as a translated status text.
                    tbox.Text = _translator.Translate("infoMessage3ExportPdfChargingData");
                }
            }

            // False unless Save completed: a null path, a null page or a caught exception all
            // leave this unset.
            return generationRetVal;
        }

        /// <summary>
        /// Dispatches clicks from the charging-data panel's buttons. Each button's Tag must hold
        /// the name of a ButtonCommandsChargingDataUI value. A sender that is not a Button is
        /// ignored silently, while a missing or unparsable Tag is only logged. Exceptions that
        /// escape the branches are caught and logged at the end, so a click never throws out of the
        /// event handler.
        /// </summary>
        private void PanelChargingDataControlButtons_Click(object? sender, EventArgs e)
        {
            try
            {
                // String
                string saveFilePath = string.Empty;

                // Get status text box
                TextBox tbox = this.flowLayoutPanelControl.Controls["textBoxChargingData"] as TextBox;

                // Button
                if (sender is Button button)
                {
                    // Get enum from tag
                    if (button?.Tag is string enumAsString)
                    {
                        // This overload of Enum.TryParse is case-sensitive and also accepts
                        // numeric text. A Tag of "2", for example, maps to the enum value numbered
                        // 2.
                        if (Enum.TryParse(enumAsString, out ButtonCommandsChargingDataUI command))
                        {
                            switch (command)
                            {
                                // Switches back to the overview without locking or unlocking the
                                // buttons.
                                case ButtonCommandsChargingDataUI.Back:
                                    {
                                        // Show overview
                                        UpdateOverviewUI();

                                        break;
                                    }

                                case ButtonCommandsChargingDataUI.Load:
                                    {
                                        // Locks the buttons so another command cannot start while
                                        // this load runs. They are unlocked only after the status
                                        // text has been set.
                                        LockButtonsChargingData();

                                        // The false argument is the only difference from the
                                        // LoadAll branch, which passes true.
                                        LoadChargingData(false);

                                        // Show status, unless the load ended in its failure
                                        // message
                                        if (tbox != null && tbox.Text != _translator.Translate("infoMessage2LoadChargingData"))
                                        {
                                            // The comparison above uses the translated failure
                                            // text, so it only works if LoadChargingData writes
                                            // exactly that string into this same text box. Any
                                            // other text left by the load, such as a success
                                            // message of its own, is replaced by this generic one.
                                            tbox.Text = _translator.Translate("Info1PanelChargingDataControlButtons");
                                        }

                                        UnlockButtonsChargingData();

                                        break;
                                    }

                                case ButtonCommandsChargingDataUI.LoadAll:
                                    {
                                        LockButtonsChargingData();

                                        // The load runs synchronously inside the click, so the
                                        // buttons stay locked until it returns.
                                        LoadChargingData(true);

                                        // Show status, unless the load ended in its failure
                                        // message
                                        if (tbox != null && tbox.Text != _translator.Translate("infoMessage2LoadChargingData"))
                                        {
                                            tbox.Text = _translator.Translate("Info1PanelChargingDataControlButtons");
                                        }

                                        UnlockButtonsChargingData();

                                        break;
                                    }

                                // The flow is: dialog for a path, then the PDF export, then a
                                // status line. The suggested name is the selected wallbox name, an
                                // underscore and the current local time in yy.MM.dd-HH.mm.ss form;
                                // GetSaveFilePath adds a translated prefix and the .pdf extension.
                                // If the dialog is cancelled, the status text stays as it was and
                                // the buttons are simply unlocked.
                                case ButtonCommandsChargingDataUI.ExportPdf:
                                    {
                                        LockButtonsChargingData();

                                        try
                                        {
                                            // Get save file path
                                            if (GetSaveFilePath(ref saveFilePath,
                                                FileFormat.ChargingDataPdf,
                                                _dataSet_ChargingData.Wallbox + "_" + DateTime.Now.ToString("yy.MM.dd-HH.mm.ss")))
                                            {
                                                // Create and save pdf document
                                                if (ExportPdfChargingData(saveFilePath))
                                                {
                                                    // Pdf document successfully saved

                                                    // Show status
                                                    if (tbox != null)
                                                    {
                                                        // Replaces the success text that
                                                        // ExportPdfChargingData has just written with this
                                                        // handler's own message.
                                                        tbox.Text = _translator.Translate("Info2PanelChargingDataControlButtons");
                                                    }
                                                }
                                                else
                                                {
                                                    // Show status
                                                    if (tbox != null)
                                                    {
                                                        // ExportPdfChargingData has already shown its own
                                                        // failure text in the box; this line replaces it
                                                        // with the handler's message.
                                                        tbox.Text = _translator.Translate("Info3PanelChargingDataControlButtons");
                                                    }

                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Both GetSaveFilePath and ExportPdfChargingData catch
                                            // their own exceptions, so only errors raised outside
                                            // them reach this point, such as one thrown while
                                            // building the suggested name. The failure is shown in
                                            // a modal message box instead of the status box.
                                            LogHelper.Logger.Error(ex, "PanelChargingDataControlButtons_Click: Error saving pdf report");

                                            // Show toast message
                                            _ = CustomMessageBox.Show(_translator.Translate("Info3PanelChargingDataControlButtons"),
                                                                            "",
                                                                            CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                                            CustomMessageBox.CustomMessageBoxIcon.Error,
                                                                            MessageBoxPosition(),
                                                                            _translator);
                                        }

                                        // Runs after success, cancel, a reported failure or a
                                        // caught exception alike, so the buttons end up unlocked
                                        // in each of these cases.
                                        UnlockButtonsChargingData();

                                        break;
                                    }

                                // Follows the PDF branch with the CSV format,
                                // ExportCsvChargingData and its own status keys. The outcome is
                                // judged only by the Boolean that the exporter returns.
                                case ButtonCommandsChargingDataUI.ExportCsv:
                                    {
                                        LockButtonsChargingData();

                                        try
                                        {
                                            // Get save file path
                                            if (GetSaveFilePath(ref saveFilePath,
                                                FileFormat.ChargingDataCsv,
                                                _dataSet_ChargingData.Wallbox + "_" + DateTime.Now.ToString("yy.MM.dd-HH.mm.ss")))
                                            {
                                                // Create and save csv file
                                                if (ExportCsvChargingData(saveFilePath))
                                                {
                                                    // Show status
                                                    if (tbox != null)
                                                    {
                                                        // Shown only when ExportCsvChargingData returns
                                                        // true; whatever that method wrote to the box before
                                                        // is replaced.
                                                        tbox.Text = _translator.Translate("Info4PanelChargingDataControlButtons");
                                                    }
                                                }
                                                else
                                                {
                                                    // Show status
                                                    if (tbox != null)
                                                    {
                                                        tbox.Text = _translator.Translate("Info5PanelChargingDataControlButtons");
                                                    }

                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs the exception, then shows the CSV failure text
                                            // in a message box, the same text the status box shows
                                            // for an export that returns false.
                                            LogHelper.Logger.Error(ex, "PanelChargingDataControlButtons_Click: Error saving csv report");

                                            // Show toast message
                                            _ = CustomMessageBox.Show(_translator.Translate("Info5PanelChargingDataControlButtons"),
                                                                            "",
                                                                            CustomMessageBox.CustomMessageBoxButtons.Ok,
                                                                            CustomMessageBox.CustomMessageBoxIcon.Error,
                                                                            MessageBoxPosition(),
                                                                            _translator);
                                        }

                                        // Unlocks the buttons after every outcome of the CSV
                                        // branch, as in the PDF branch.
                                        UnlockButtonsChargingData();

                                        break;
                                    }

                                default:
                                    {
                                        // Reached for an enum value that parses from a Tag but has
                                        // no case above.
                                        LogHelper.Logger.Error("PanelChargingDataControlButtons_Click: default reached");

                                        UnlockButtonsChargingData();
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // The Tag was a string but matched no name or number of
                            // ButtonCommandsChargingDataUI; no command runs and the buttons are
                            // not touched.
                            LogHelper.Logger.Error("PanelChargingDataControlButtons_Click: ClickedButton != enum");
                        }
                    }
                    else
                    {
                        // The Tag is null or not a string.
                        LogHelper.Logger.Error("PanelChargingDataControlButtons_Click: ClickedButton tag == null");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from UpdateOverviewUI, the load calls and the lock and unlock
                // calls, and logs them, so that nothing propagates to the message loop.
                LogHelper.Logger.Error(ex, "PanelChargingDataControlButtons_Click: Error");
            }
        }

        /// <summary>
        /// Stores the wallbox chosen in comboBoxWallboxChargingData into
        /// _dataSet_ChargingData.Wallbox. The export branches above use that value as the start of
        /// the suggested file name. Any other combo box wired to this handler is only logged.
        /// </summary>
        private void PanelChargingDataComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                // Combobox
                if (sender is ComboBox comboBox)
                {
                    // The stored wallbox name is the selected item's ToString text. A null
                    // selection, for example after the list has been cleared, is logged and
                    // changes nothing.
                    string? selectedItem = comboBox.SelectedItem?.ToString();
                    if (selectedItem != null)
                    {
                        if (comboBox.Name == "comboBoxWallboxChargingData")
                        {
                            // An index of -1 means no selection. In that case the previous Wallbox
                            // value is kept, even though SelectedItem was not null.
                            if (comboBox.SelectedIndex != -1)
                            {
                                _dataSet_ChargingData.Wallbox = selectedItem;
                            }
                        }
                        else
                        {
                            LogHelper.Logger.Error("PanelChargingDataComboBox_SelectedIndexChanged: default reached");
                        }
                    }
                    else
                    {
                        LogHelper.Logger.Error("PanelChargingDataComboBox_SelectedIndexChanged: SelectedItem == null");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelChargingDataComboBox_SelectedIndexChanged: Error");
            }
        }

        /// <summary>
        /// Sets menu visibility for a user level. Both known levels show the file, devices and
        /// config menus. Admin also shows every config sub-item, while User hides dlmItem,
        /// solarDlmItem and externalInputItem but keeps whiteListItem and chargingItem visible.
        /// Items are only shown or hidden here, never removed or disabled. Any other level is
        /// logged and leaves the menus as they were.
        /// </summary>
        private void UpdateMenuStrip(User.UserLevel userLevel)
        {
            switch (userLevel)
            {
                case User.UserLevel.Admin:
                    {
                        // Find with searchAllChildren set to true also searches nested drop-down
                        // items. Only the first match by name is used, and a missing match, or one
                        // that is not a ToolStripMenuItem, is skipped.
                        var fileMenuItems = this.menuStripMainMenu.Items.Find("fileMenu", true);
                        ToolStripMenuItem? item = fileMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;
                        }

                        var devicesMenuItems = this.menuStripMainMenu.Items.Find("devicesMenu", true);
                        item = devicesMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;
                        }

                        var configMenuItems = this.menuStripMainMenu.Items.Find("configMenu", true);
                        item = configMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;

                            // Sub-items are found through FindMenuItems instead of the strip's
                            // Find, and only when configMenu itself was found. If configMenu is
                            // missing, all five sub-items keep whatever visibility they had
                            // before.
                            var dlmMenuItems = FindMenuItems("dlmItem");
                            ToolStripMenuItem? subItem = dlmMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }

                            var solarDlmMenuItems = FindMenuItems("solarDlmItem");
                            subItem = solarDlmMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }

                            var externalInputMenuItems = FindMenuItems("externalInputItem");
                            subItem = externalInputMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }

                            var whitelistMenuItems = FindMenuItems("whiteListItem");
                            subItem = whitelistMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }

                            var chargingMenuItems = FindMenuItems("chargingItem");
                            subItem = chargingMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }
                        }

                        break;
                    }

                // Same steps as the Admin case; only the three sub-item Visible values below
                // differ. Switching from Admin to User therefore hides them again, and switching
                // back shows them again.
                case User.UserLevel.User:
                    {
                        var fileMenuItems = this.menuStripMainMenu.Items.Find("fileMenu", true);
                        ToolStripMenuItem? item = fileMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;
                        }

                        var devicesMenuItems = this.menuStripMainMenu.Items.Find("devicesMenu", true);
                        item = devicesMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;
                        }

                        var configMenuItems = this.menuStripMainMenu.Items.Find("configMenu", true);
                        item = configMenuItems.FirstOrDefault() as ToolStripMenuItem;
                        if (item is not null)
                        {
                            item.Visible = true;

                            var dlmMenuItems = FindMenuItems("dlmItem");
                            ToolStripMenuItem? subItem = dlmMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                // Hidden for this level, along with solarDlmItem and
                                // externalInputItem below.
                                subItem.Visible = false;
                            }

                            var solarDlmMenuItems = FindMenuItems("solarDlmItem");
                            subItem = solarDlmMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = false;
                            }

                            var externalInputMenuItems = FindMenuItems("externalInputItem");
                            subItem = externalInputMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = false;
                            }

                            var whitelistMenuItems = FindMenuItems("whiteListItem");
                            subItem = whitelistMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                // Whitelist and charging entries stay available to this level, as
                                // they are for Admin.
                                subItem.Visible = true;
                            }

                            var chargingMenuItems = FindMenuItems("chargingItem");
                            subItem = chargingMenuItems.FirstOrDefault() as ToolStripMenuItem;
                            if (subItem is not null)
                            {
                                subItem.Visible = true;
                            }
                        }

                        break;
                    }

                default:
                    {
                        // Reached for any other UserLevel value; no menu's visibility is changed.
                        LogHelper.Logger.Error($"UpdateMenuStrip: Default state");
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds whichever screen _activeUI names by calling that screen's update method, so
        /// callers can refresh the visible view without knowing which one it is. Wallbox redraws
        /// using _savedWallbox and Whitelist using _actualChargingParkConfiguration, so those
        /// fields must hold the current selection before this runs. A value with no case does
        /// nothing and is not logged. Exceptions from any update method are logged and swallowed.
        /// </summary>
        private void UpdateActiveUI()
        {
            try
            {
                switch (_activeUI)
                {
                    case ActiveUI.Faq:
                        {
                            UpdateFaqUI();
                            break;
                        }

                    case ActiveUI.Imprint:
                        {
                            UpdateImprintUI();
                            break;
                        }

                    case ActiveUI.Agb:
                        {
                            UpdateAgbUI();
                            break;
                        }

                    case ActiveUI.User:
                        {
                            UpdateUserUI();
                            break;
                        }

                    case ActiveUI.Overview:
                        {
                            UpdateOverviewUI();
                            break;
                        }

                    case ActiveUI.Wallbox:
                        {
                            UpdateWallboxUI(_savedWallbox);
                            break;
                        }

                    case ActiveUI.SolarDlm:
                        {
                            UpdateSolarDlmUI();
                            break;
                        }

                    case ActiveUI.Dlm:
                        {
                            UpdateDlmUI();
                            break;
                        }

                    case ActiveUI.ExternalInput:
                        {
                            UpdateExternalInputUI();
                            break;
                        }

                    case ActiveUI.ChargingData:
                        {
                            UpdateChargingDataUI();
                            break;
                        }

                    case ActiveUI.Whitelist:
                        {
                            UI_Whitelist_whitelistModificationUI(_actualChargingParkConfiguration);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UpdateActiveUI: Error");
            }
        }

        /// <summary>
        /// Runs IsWritable on a thread-pool task and waits at most timeoutMilliseconds, 2000 by
        /// default. On timeout it returns false while the probe keeps running in the background. If
        /// the probe finishes in time, its own result is returned.
        /// </summary>
        public static bool IsWritableWithTimeout(string path, int timeoutMilliseconds = 2000)
        {
            try
            {
                // Checking writable status can take some time if the path is not reachable
                Task<bool> task = Task.Run(() => IsWritable(path));
                // Result is read only after Wait has returned true, so it no longer blocks; on
                // timeout the && short-circuits. Example: a path on an unreachable network share
                // whose check takes 30 seconds to fail gives false after 2 seconds.
                return task.Wait(timeoutMilliseconds) && task.Result;
            }
            catch
            {
                // Reached, for example, when the timeout is less than -1, which Wait rejects with
                // ArgumentOutOfRangeException; IsWritable itself catches its own exceptions.
                return false;
            }
        }

        /// <summary>
        /// Tests write access by actually creating a file in the folder. A missing folder, or any
        /// exception such as access denied, read-only media or an I/O error, gives false.
        /// </summary>
        private static bool IsWritable(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return false;
                }

                using FileStream fs = File.Create(Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose);

                // The probe file has a random name, so a clash with an existing file is unlikely.
                // It also uses a 1-byte buffer and DeleteOnClose, so disposing the stream at the
                // end of this scope removes the file again. Reaching this line means the file was
                // created.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a save dialog for the given format. The starting folder is a format-specific
        /// subfolder under _targetFilePath, and the suggested name is a translated prefix, then
        /// fileName, then the format's extension. filePath is written only when the user confirms
        /// with OK, and true is then returned. Cancel, an unknown format or any logged exception
        /// return false and leave filePath unchanged.
        /// </summary>
        private bool GetSaveFilePath(ref string filePath, FileFormat fileFormat, string fileName)
        {
            bool retVal = false;

            try
            {
                string folderPath = string.Empty;

                // The cases differ only in subfolder, translation-key family and extension. PDF
                // and CSV charging data share ChargingData, and the three preset formats share
                // PresetData. ConfigurationData uses ConfigData with .json,
                // ExportConfigurationData uses Export with .enc, and WhitelistData uses
                // WhitelistData with .csv.
                switch (fileFormat)
                {
                    case FileFormat.ChargingDataPdf:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "ChargingData");

                            // The folder is created before the dialog opens so the dialog can
                            // start in it; CreateDirectory also creates any missing parent
                            // folders. If this fails, for example without write permission under
                            // _targetFilePath, the catch returns false and no dialog appears.
                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            // The dialog is disposed when the using block ends. ShowDialog blocks
                            // until the user closes it, so the caller's locked buttons stay locked
                            // the whole time.
                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathPdf1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathPdf2");
                                // DefaultExt is the extension added when the user types a name
                                // without one.
                                saveFileDialog.DefaultExt = "pdf";
                                // Example: for a fileName of a wallbox name plus a time stamp, the
                                // suggested name is the translated prefix, then that text, then
                                // ".pdf". The filter text also comes from the translator, so each
                                // language's entry must be a valid filter string.
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathPdf3") + fileName + ".pdf";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    // FileName is the full path the user confirmed. With
                                    // OverwritePrompt at its default value, the dialog has already
                                    // asked before an existing file is accepted.
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // Same folder as the PDF case, but with CSV keys and the .csv extension.
                    case FileFormat.ChargingDataCsv:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "ChargingData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathCsv1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathCsv2");
                                saveFileDialog.DefaultExt = "csv";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathCsv3") + fileName + ".csv";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // Uses the ConfigData folder and .json.
                    case FileFormat.ConfigurationData:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "ConfigData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathJson1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathJson2");
                                saveFileDialog.DefaultExt = "json";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathJson3") + fileName + ".json";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // Uses its own Export folder and the .enc extension.
                    case FileFormat.ExportConfigurationData:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "Export");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathEncJson1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathEncJson2");
                                saveFileDialog.DefaultExt = "enc";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathEncJson3") + fileName + ".enc";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // The three preset formats share the PresetData folder and differ by extension
                    // (.dlm, .sdlm, .ext), so presets of each kind can sit side by side.
                    case FileFormat.PresetDataDlm:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "PresetData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathDlm1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathDlm2");
                                saveFileDialog.DefaultExt = "dlm";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathDlm3") + fileName + ".dlm";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    case FileFormat.PresetDataSolarDlm:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "PresetData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathSDlm1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathSDlm2");
                                saveFileDialog.DefaultExt = "sdlm";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathSDlm3") + fileName + ".sdlm";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    case FileFormat.PresetDataExt:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "PresetData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathExt1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathExt2");
                                saveFileDialog.DefaultExt = "ext";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathExt3") + fileName + ".ext";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // Also writes .csv, but into WhitelistData and with whitelist translation
                    // keys, so it stays apart from charging-data CSV files.
                    case FileFormat.WhitelistData:
                        {
                            // Create folder
                            folderPath = Path.Combine(_targetFilePath, "Prirenia", "WhitelistData");

                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            using (SaveFileDialog saveFileDialog = new())
                            {
                                saveFileDialog.Title = _translator.Translate("GetSaveFilePathWl1");
                                saveFileDialog.Filter = _translator.Translate("GetSaveFilePathWl2");
                                saveFileDialog.DefaultExt = "csv";
                                saveFileDialog.FileName = _translator.Translate("GetSaveFilePathWl3") + fileName + ".csv";
                                saveFileDialog.InitialDirectory = folderPath;
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    filePath = saveFileDialog.FileName;
                                    retVal = true;
                                }
                            }

                            break;
                        }

                    // Reached for a FileFormat value with no case. retVal stays false and no
                    // dialog is shown.
                    default:
                        {
                            LogHelper.Logger.Error("GetSaveFilePath: Error unknown file extension");
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Covers failures from folder creation and from the dialog. The user sees nothing,
                // and the caller only gets false, the same as for a cancel.
                LogHelper.Logger.Error(ex, "GetSaveFilePath: Error");
            }

            // True only when a dialog was confirmed with OK and filePath was set.
            return retVal;
        }
    }
}
