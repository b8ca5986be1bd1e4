/*
 * Manages the whitelist page of the main form. User entries made of ID, number, name and tag type
 * are shown in a grid. They can be loaded from a semicolon-separated file or from one wallbox,
 * saved back to a file, written to the checked target wallboxes, or cleared on them. Data always
 * passes through the grid: loads go in through UI_Whitelist_UpdateDataGridViewWhitelist, which
 * binds a freshly built DataTable, and saves or writes come out through
 * UI_Whitelist_GetWhitelistFromDataGridView, which reads the cells back into entries. Controls are
 * looked up by name inside the "panelWhitelist" panel of flowLayoutPanelMain on every call, and
 * only wallboxes whose SynchronizeState is "Synchronized" are contacted.
 */
using System.Data;
using static Wallbox_Verwaltungs_Tool.Wallbox;
using static Wallbox_Verwaltungs_Tool.LogHelper;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        #region UI Whitelist

        /// <summary>
        /// This event handler is used to save the actual *.cvs whitelist table in the data grid view to file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_ButtonWhitelistSaveToFile_Click(object sender, EventArgs e)
        {
            // Each handler catches and logs its own exceptions, so an error while saving is
            // recorded in the log instead of being passed on to the form.
            try
            {
                // Check the sender's type and update based on the UI element.
                if (sender is Button)
                {
                    // The returned list is created inside that method and never replaced, so it is
                    // not null here. It holds one entry per grid row whose four cells are all
                    // non-null. That includes the blank row an empty grid shows, so such a grid is
                    // saved as the header plus one line of three semicolons.
                    List<WhitelistEntry>? whitelistEntries = UI_Whitelist_GetWhitelistFromDataGridView();
                    if (whitelistEntries != null)
                    {
                        string filePath = string.Empty;

                        // The path is used only when GetSaveFilePath returns true. The last
                        // argument is built from the current time with two-digit year, month, day,
                        // hour, minute and second fields.
                        if (GetSaveFilePath(ref filePath, FileFormat.WhitelistData, (DateTime.Now.ToString("yy.MM.dd-HH.mm.ss"))))
                        {
                            // FileMode.Create makes a new file or truncates an existing one, so a
                            // file already at that path is replaced in full.
                            using (FileStream fs = new(filePath, FileMode.Create))
                            {
                                StreamWriter sw = new(fs);

                                // The header uses the same four column names as the grid. The load
                                // handler drops the first line of a file, so a file written here
                                // loads back without its header turning into an entry.
                                sw.WriteLine("ID;Number;Name;Tag type");

                                foreach (WhitelistEntry entry in whitelistEntries)
                                {
                                    // Fields are joined with ';' exactly as they stand, without
                                    // quoting or escaping.
                                    sw.WriteLine(entry.id + ";" + entry.number + ";" + entry.name + ";" + entry.tagType);
                                }

                                // The writer is closed before the stream so that its buffered text
                                // is flushed into the file first.
                                sw.Close();
                                fs.Close();

                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info1UI_Whitelist_ButtonWhitelistSaveToFile"), true, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_ButtonWhitelistSaveToFile_Click: Control button load from file error");
            }
        }

        /// <summary>
        /// This event handler is used to load a *.cvs whitelist file into the data grid view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_ButtonLoadFromFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    string filePath = string.Empty;

                    // Load file from path.
                    if (GetLoadFilePath(ref filePath, FileFormat.WhitelistData, ""))
                    {
                        // Every line of the file, the header included, becomes one entry through
                        // UI_Whitelist_ReadSingleWhitelistEntryFromCsv. An empty file gives an
                        // empty array and so an empty list.
                        List<WhitelistEntry> newWhitelist = File.ReadAllLines(filePath).Select(v => UI_Whitelist_ReadSingleWhitelistEntryFromCsv(v)).ToList();

                        // For an empty file the grid is not touched, so it keeps whatever it
                        // showed before; only the scene and the user message change.
                        if (newWhitelist.Count == 0)
                        {
                            // The loaded file was empty.
                            UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromFile);

                            UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info1UI_Whitelist_ButtonLoadFromFile"), true, false);
                        }
                        else
                        {
                            if (newWhitelist.Count > 0)
                            {
                                // The first entry comes from the header line and is dropped. A
                                // file with the header and two user lines gives three entries, and
                                // two are shown. A file holding only the header leaves an empty
                                // list, which the grid shows as one blank row.
                                newWhitelist.RemoveAt(0);
                            }

                            // The grid is rebuilt from the remaining entries, and the target
                            // selection scene is reached only after a file with at least one line
                            // was read.
                            UI_Whitelist_UpdateDataGridViewWhitelist(newWhitelist);

                            UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.targetSelectSourceFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_ButtonLoadFromFile_Click: Control button load from file error");
            }
        }

        /// <summary>
        /// This event handler is used to delete the whitelists from the selected target wallboxes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_ButtonDeleteWhitelists_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    // Nothing is deleted unless the user answers Yes in the warning box.
                    if (DialogResult.Yes == CustomMessageBox.Show(_translator.Translate("info1UI_Whitelist_ButtonDeleteWhitelists"), _translator.Translate("info2UI_Whitelist_ButtonDeleteWhitelists"), CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator))
                    {
                        // Both lookups are by control name. A missing panel or target list is
                        // logged, and the handler stops before any wallbox is touched.
                        Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                        if (panelWhitelist == null)
                        {
                            LogHelper.Logger.Error("UI_Whitelist_ButtonDeleteWhitelists_Click: Delete whitelist error: Panel not found.");
                            return;
                        }

                        CheckedListBox? targetWallboxesCheckedList = panelWhitelist.Controls["targetSelectListBoxWallboxWhitelist"] as CheckedListBox;

                        if (targetWallboxesCheckedList == null)
                        {
                            LogHelper.Logger.Error("UI_Whitelist_ButtonDeleteWhitelists_Click: Delete whitelist error: Target list not found.");
                            return;
                        }

                        // This opening message is written once before the loop, and each checked
                        // wallbox then adds one line of its own.
                        UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info3UI_Whitelist_ButtonDeleteWhitelists"), true, true);

                        // Item i of the checked list is taken to be wallbox i of
                        // _actualChargingParkConfiguration.Wallboxes. The list must therefore be
                        // filled in the same order as that collection and must not hold more items
                        // than it.
                        for (int i = 0; i < targetWallboxesCheckedList.Items.Count; i++)
                        {
                            if (targetWallboxesCheckedList.GetItemChecked(i))
                            {
                                // A wallbox that is not synchronized is never contacted. It is
                                // logged and reported with the same not-deleted message as a
                                // failed clear, naming its serial number.
                                if (@"Synchronized" == _actualChargingParkConfiguration.Wallboxes[i].SynchronizeState)
                                {
                                    // Reset the wallbox's whitelist and delete all users. A wallbox
                                    // that does not take it is named as not deleted.
                                    bool deleted = _actualChargingParkConfiguration.Wallboxes[i].ClearWhitelist();

                                    // A success message names the wallbox by Name, while a failure
                                    // message names it by SerialNumber.
                                    UI_Whitelist_WriteUserInformationToTextBox(deleted ? _translator.Translate("info4UI_Whitelist_ButtonDeleteWhitelists") + _actualChargingParkConfiguration.Wallboxes[i].Name + _translator.Translate("info5UI_Whitelist_ButtonDeleteWhitelists") : _translator.Translate("info6UI_Whitelist_ButtonDeleteWhitelists") + _actualChargingParkConfiguration.Wallboxes[i].SerialNumber + _translator.Translate("info7UI_Whitelist_ButtonDeleteWhitelists"), true, false);
                                }
                                else
                                {
                                    LogHelper.Logger.Error("UI_Whitelist_ButtonDeleteWhitelists_Click: Wallbox " + _actualChargingParkConfiguration.Wallboxes[i].SerialNumber + " not synchronized.");

                                    UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info6UI_Whitelist_ButtonDeleteWhitelists") + _actualChargingParkConfiguration.Wallboxes[i].SerialNumber + _translator.Translate("info7UI_Whitelist_ButtonDeleteWhitelists"), true, false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_ButtonDeleteWhitelists_Click: Control button delete whitelists");
            }
        }

        /// <summary>
        /// This event handler is used to handle the whitelist control panel buttons (back and save to the selected wallboxes).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_PanelWhitelistControlButtons_Click(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a Button, or a Button without a Tag, is ignored without any
                // log entry.
                Button? selectedButton = sender as Button;

                if (selectedButton != null && selectedButton.Tag != null)
                {
                    // The inner catch logs failures of the action itself, such as a Tag with no
                    // space, under its own message. The outer catch covers everything else.
                    try
                    {
                        string action = string.Empty;

                        string? tag = (selectedButton)?.Tag as string;

                        if (tag != null)
                        {
                            // The Tag must hold at least two space-separated words, and the second
                            // one picks the action, e.g. a tag "<prefix> Save" gives "Save". A tag
                            // with no space throws here, and the inner catch logs it. A Tag that
                            // is not a string leaves action empty, which ends in the default
                            // branch.
                            action = tag.Split(' ')[1];
                        }

                        // "Back" leaves the page through UpdateOverviewUI, and "Save" writes the
                        // grid to the checked wallboxes. Any other word, including the empty
                        // action from a non-string Tag, is only logged.
                        switch (action)
                        {
                            case "Back":
                                UpdateOverviewUI();
                                break;
                            case "Save":
                                {
                                    List<WhitelistEntry> targetWhitelist = new();

                                    // If the panel is missing, Save does nothing and logs nothing.
                                    if (flowLayoutPanelMain.Controls["panelWhitelist"] is Panel panelWhitelist)
                                    {
                                        // The grid rows are read back as entries. Rows with a null
                                        // cell are already left out at this point.
                                        targetWhitelist = UI_Whitelist_GetWhitelistFromDataGridView();

                                        // The blank row that an empty grid shows is no entry, so a
                                        // grid holding only that row counts as an empty list.
                                        targetWhitelist.RemoveAll(entry => entry.id == "" && entry.number == "" && entry.name == "" && entry.tagType == "");

                                        // When no real entries are left, no wallbox is written and
                                        // only the log records it. The user gets no message.
                                        if (targetWhitelist.Count > 0)
                                        {
                                            // If the checked list is missing, Save ends without
                                            // writing and without a message.
                                            if (panelWhitelist.Controls["targetSelectListBoxWallboxWhitelist"] is CheckedListBox targetWallboxesCheckedList)
                                            {
                                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info1UI_Whitelist_PanelWhitelistControlButtons"), true, true);

                                                // As in the delete handler, item i of the checked
                                                // list stands for wallbox i of the configuration.
                                                for (int i = 0; i < targetWallboxesCheckedList.Items.Count; i++)
                                                {
                                                    if (targetWallboxesCheckedList.GetItemChecked(i))
                                                    {
                                                        if (@"Synchronized" == _actualChargingParkConfiguration.Wallboxes[i].SynchronizeState)
                                                        {
                                                            // The list is handed to the wallbox through its
                                                            // Whitelist property, because the ClearWhitelist and
                                                            // SetWhitelist calls below take no arguments.
                                                            _actualChargingParkConfiguration.Wallboxes[i].Whitelist = targetWhitelist;

                                                            // Reset the wallbox's whitelist and delete all users.
                                                            bool written = _actualChargingParkConfiguration.Wallboxes[i].ClearWhitelist();

                                                            // Set the new whitelist. A wallbox that does not
                                                            // take both is named as not written.
                                                            written = _actualChargingParkConfiguration.Wallboxes[i].SetWhitelist() && written;

                                                            // written ends true only when both ClearWhitelist
                                                            // and SetWhitelist returned true. SetWhitelist sits
                                                            // on the left of the &&, so it still runs after a
                                                            // failed clear.
                                                            UI_Whitelist_WriteUserInformationToTextBox(written ? _translator.Translate("info2UI_Whitelist_PanelWhitelistControlButtons") + _actualChargingParkConfiguration.Wallboxes[i].Name + _translator.Translate("info3UI_Whitelist_PanelWhitelistControlButtons") : _translator.Translate("info4UI_Whitelist_PanelWhitelistControlButtons") + _actualChargingParkConfiguration.Wallboxes[i].SerialNumber + _translator.Translate("info5UI_Whitelist_PanelWhitelistControlButtons"), true, false);
                                                        }
                                                        else
                                                        {
                                                            // The log names the wallbox by Name here, while the
                                                            // user message below uses its SerialNumber.
                                                            LogHelper.Logger.Error("UI_Whitelist_PanelWhitelistControlButtons_Click: Wallbox " + _actualChargingParkConfiguration.Wallboxes[i].Name + " not synchronized.");

                                                            UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info4UI_Whitelist_PanelWhitelistControlButtons") + _actualChargingParkConfiguration.Wallboxes[i].SerialNumber + _translator.Translate("info5UI_Whitelist_PanelWhitelistControlButtons"), true, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.Logger.Error("UI_Whitelist_PanelWhitelistControlButtons_Click: Write whitelist to wallbox(es) error: Whitelist to be written is empty.");
                                        }
                                    }
                                }

                                break;
                            default:
                                LogHelper.Logger.Error("UI_Whitelist_PanelWhitelistControlButtons_Click: Default reached.");
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "UI_Whitelist_PanelWhitelistControlButtons_Click: Error while trying to do action from control panel button.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_PanelWhitelistControlButtons_Click: Control button error");
            }
        }

        /// <summary>
        /// This event handler is used to update the whitelist overview, when the source is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_RadioButton_SelectedChanged(object sender, EventArgs e)
        {
            try
            {
                // Check if the sender object is a RadioButton
                RadioButton? selectedButton = sender as RadioButton;

                if (selectedButton != null)
                {
                    // The grid is emptied first, leaving one blank row, so entries from the
                    // previous source do not stay on screen while the new source is chosen.
                    UI_Whitelist_UpdateDataGridViewWhitelist(new List<WhitelistEntry>());

                    string radioButtonName = string.Empty;

                    string? buttonName = (selectedButton)?.Name;

                    if (buttonName != null)
                    {
                        radioButtonName = buttonName;
                    }

                    // Trigger the scene of what should be done after a new selection (UI is locked till selection is made)
                    if (@"radioButtonSourceWallbox" == radioButtonName)
                    {
                        UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromWallbox);
                    }
                    else if (@"radioButtonSourceFile" == radioButtonName)
                    {
                        UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromFile);
                    }
                    else if (@"radioButtonDeleteWhitelist" == radioButtonName)
                    {
                        UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.deleteWhitelist);
                    }
                    else
                    {
                        LogHelper.Logger.Error("UI_Whitelist_RadioButton_SelectedChanged: RadioButton_SelectedChanged unkown selection error");
                    }
                }
                else
                {
                    LogHelper.Logger.Error("UI_Whitelist_RadioButton_SelectedChanged: selectedButton == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_RadioButton_SelectedChanged: RadioButton_SelectedChanged event error");
            }
        }

        /// <summary>
        /// This event handler is used to select a new wallbox in the combobox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_PanelWhitelistControlComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Check if the sender is a ComboBox and its name is "comboBoxWallboxWhitelist".
                ComboBox? selectedComboBox = sender as ComboBox;

                if (selectedComboBox != null && selectedComboBox.Name == "comboBoxWallboxWhitelist")
                {
                    // Index 0 is the placeholder item and only resets the scene. For any other
                    // item the index is shifted down by one, so SelectedIndex 3 refers to
                    // Wallboxes[2].
                    if (selectedComboBox.SelectedIndex != 0)
                    {
                        // -1 because first item is "Select systems" because this entry is always shown in the selection combobox.
                        int wallboxIndex = selectedComboBox.SelectedIndex - 1;

                        if (@"Synchronized" == _actualChargingParkConfiguration.Wallboxes[wallboxIndex].SynchronizeState)
                        {
                            // Whitelist is read only after GetWhitelist has been called on the
                            // same wallbox.
                            _actualChargingParkConfiguration.Wallboxes[wallboxIndex].GetWhitelist();

                            // Both branches show the wallbox's Whitelist in the grid and move to
                            // the same scene. An empty list also gets a message naming the serial
                            // number, and the grid then shows one blank row.
                            if (_actualChargingParkConfiguration.Wallboxes[wallboxIndex].Whitelist.Count == 0)
                            {
                                // No whitelist user was found in the wallbox.
                                UI_Whitelist_UpdateDataGridViewWhitelist(_actualChargingParkConfiguration.Wallboxes[wallboxIndex].Whitelist);

                                UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.targetSelectSourceWallbox);

                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info1UI_Whitelist_PanelWhitelistControlComboBox") + _actualChargingParkConfiguration.Wallboxes[wallboxIndex].SerialNumber + _translator.Translate("info2UI_Whitelist_PanelWhitelistControlComboBox"), true, true);
                            }
                            else
                            {
                                // The wallbox has whitelist user stored
                                UI_Whitelist_UpdateDataGridViewWhitelist(_actualChargingParkConfiguration.Wallboxes[wallboxIndex].Whitelist);

                                UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.targetSelectSourceWallbox);
                            }
                        }
                        else
                        {
                            // For an unsynchronized wallbox the grid is not updated and keeps its
                            // previous contents, while the scene goes back to choosing a wallbox.
                            UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromWallbox);

                            UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info3UI_Whitelist_PanelWhitelistControlComboBox") + _actualChargingParkConfiguration.Wallboxes[wallboxIndex].SerialNumber + _translator.Translate("info4UI_Whitelist_PanelWhitelistControlComboBox"), true, false);
                        }
                    }
                    else
                    {
                        UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromWallbox);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_PanelWhitelistControlComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error");
            }
        }

        /// <summary>
        /// This event handler is used to select all wallboxes in the check box list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_TargetSelectAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox? allCheckbox = sender as CheckBox;

                if (allCheckbox != null)
                {
                    // Checking the box checks every target, and unchecking it unchecks every
                    // target. Only items whose state differs are changed; items already in the
                    // wanted state are left as they are.
                    if (allCheckbox.Checked)
                    {
                        // Whitelist
                        Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                        if (panelWhitelist != null)
                        {
                            CheckedListBox? whitelistWriteToWallbox = panelWhitelist.Controls["targetSelectListBoxWallboxWhitelist"] as CheckedListBox;

                            if (whitelistWriteToWallbox != null)
                            {
                                for (int i = 0; i < whitelistWriteToWallbox.Items.Count; i++)
                                {
                                    if (!whitelistWriteToWallbox.GetItemChecked(i))
                                    {
                                        whitelistWriteToWallbox.SetItemChecked(i, true);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Whitelist
                        Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                        if (panelWhitelist != null)
                        {
                            CheckedListBox? whitelistWriteToWallbox = panelWhitelist.Controls["targetSelectListBoxWallboxWhitelist"] as CheckedListBox;

                            if (whitelistWriteToWallbox != null)
                            {
                                for (int i = 0; i < whitelistWriteToWallbox.Items.Count; i++)
                                {
                                    if (whitelistWriteToWallbox.GetItemChecked(i))
                                    {
                                        whitelistWriteToWallbox.SetItemChecked(i, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "Checking targets action error");
            }
        }

        /// <summary>
        /// This event handler is used to update the total selection count of target wallboxes and the state of the select all check box in whitelist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UI_Whitelist_TargetSelectListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                // Check the sender's type and update based on the UI element.
                CheckedListBox? clb = sender as CheckedListBox;

                // WinForms raises ItemCheck before it applies the new state, so CheckedItems would
                // still report the old selection. Setting e.NewValue here first makes the count
                // below include this change. SetItemCheckState raises ItemCheck itself, so without
                // detaching, the handler would call itself again.
                if (clb != null)
                {
                    // Temporarily remove this handler to avoid changing the check-state
                    clb.ItemCheck -= UI_Whitelist_TargetSelectListBox_ItemCheck;

                    // Update the state of the item
                    clb.SetItemCheckState(e.Index, e.NewValue);

                    // Set the handler once again.
                    clb.ItemCheck += UI_Whitelist_TargetSelectListBox_ItemCheck;

                    CheckedListBox? targetWallboxesCheckedList = sender as CheckedListBox;

                    if (targetWallboxesCheckedList != null)
                    {
                        // BeginInvoke queues the console write to run after this event has
                        // finished. It prints the number of selected items, which is not the same
                        // as the number of checked items.
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            Console.WriteLine(targetWallboxesCheckedList.SelectedItems.Count);
                        }));

                        //Update Whitelist checkbox

                        Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                        if (panelWhitelist != null)
                        {
                            CheckBox? selectAllCheckBoxWriteWhitelists = panelWhitelist.Controls["checkBoxSelectAllTargets"] as CheckBox;

                            if (selectAllCheckBoxWriteWhitelists != null)
                            {
                                // The select-all box is ticked only when every item is checked.
                                // With three items and two of them checked, it is cleared. An
                                // empty list counts as fully checked, since 0 equals 0.
                                if (targetWallboxesCheckedList.CheckedItems.Count == targetWallboxesCheckedList.Items.Count)
                                {
                                    selectAllCheckBoxWriteWhitelists.Checked = true;
                                }
                                else
                                {
                                    selectAllCheckBoxWriteWhitelists.Checked = false;
                                }
                            }
                        }

                        UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.updateLastScene);
                    }
                }
                else
                {
                    LogHelper.Logger.Error("UI_Whitelist_TargetSelectListBox_ItemCheck: clb == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_TargetSelectListBox_ItemCheck: Checking targets action error");
            }
        }

        /// <summary>
        /// This method is used to update the data grid view in the UI whitelist with the filtered loaded whitelist
        /// from file or wallbox to UI overview.
        /// </summary>
        /// <param name="newWhitelist"></param>
        private void UI_Whitelist_UpdateDataGridViewWhitelist(List<WhitelistEntry> newWhitelist)
        {
            try
            {
                Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                if (panelWhitelist == null)
                {
                    LogHelper.Logger.Error("UI_Whitelist_UpdateDataGridViewWhitelist: RadioButton changed action: Main panel not found.");
                    return;
                }

                DataGridView? dataGridView = panelWhitelist.Controls["dgvWallboxWhitelist"] as DataGridView;

                if (dataGridView != null)
                {
                    // The bindings and the DataSource are removed before Rows.Clear because a
                    // DataGridView will not clear its rows while it is bound to a data source.
                    dataGridView.DataBindings.Clear();
                    dataGridView.DataSource = null;

                    dataGridView.Rows.Clear();
                    dataGridView.Refresh();

                    // Both branches build the same four string columns in the same order.
                    // UI_Whitelist_GetWhitelistFromDataGridView reads them by position: 0 ID, 1
                    // Number, 2 Name, 3 Tag type.
                    if (newWhitelist.Count != 0)
                    {
                        DataTable whitelistTable = new DataTable();

                        whitelistTable.Columns.Add("ID", typeof(string));
                        whitelistTable.Columns.Add("Number", typeof(string));
                        whitelistTable.Columns.Add("Name", typeof(string));
                        whitelistTable.Columns.Add("Tag type", typeof(string));

                        foreach (WhitelistEntry entry in newWhitelist)
                        {
                            whitelistTable.Rows.Add(
                            entry.id,
                            entry.number,
                            entry.name,
                            entry.tagType);
                        }

                        dataGridView.DataSource = whitelistTable;
                        dataGridView.Refresh();

                        // The grid is enabled after every successful rebuild, whether or not it
                        // received entries.
                        dataGridView.Enabled = true;
                    }
                    else
                    {
                        // With no entries, one row of four empty strings is shown so that the
                        // columns stay visible. The Save action removes such all-empty rows before
                        // writing to wallboxes, but saving to a file keeps it.
                        DataTable whitelistTable = new DataTable();

                        whitelistTable.Columns.Add("ID", typeof(string));
                        whitelistTable.Columns.Add("Number", typeof(string));
                        whitelistTable.Columns.Add("Name", typeof(string));
                        whitelistTable.Columns.Add("Tag type", typeof(string));

                        whitelistTable.Rows.Add(
                        "",
                        "",
                        "",
                        "");

                        dataGridView.DataSource = whitelistTable;
                        dataGridView.Refresh();

                        dataGridView.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_UpdateDataGridViewWhitelist: Error");
            }
        }

        /// <summary>
        /// This method is used to load from the data grid view to the internal whitelist list.
        /// </summary>
        /// <returns></returns>
        private List<WhitelistEntry> UI_Whitelist_GetWhitelistFromDataGridView()
        {
            // The list is created before the try, so the caller always receives a list. It is
            // empty when the panel or grid is missing, and holds the rows read so far when an
            // exception stops the loop.
            List<WhitelistEntry> newWhitelist = new();

            try
            {
                Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                if (panelWhitelist == null)
                {
                    LogHelper.Logger.Error("UI_Whitelist_GetWhitelistFromDataGridView: Main panel not found.");
                    return newWhitelist;
                }

                DataGridView? dataGridViewNewWhitelist = panelWhitelist.Controls["dgvWallboxWhitelist"] as DataGridView;

                if (dataGridViewNewWhitelist != null)
                {
                    // Each row is read as four cells at fixed indexes. A row with null in any cell
                    // is skipped as a whole, while empty strings count as values.
                    for (int i = 0; i < dataGridViewNewWhitelist.Rows.Count; i++)
                    {
                        WhitelistEntry whitelistEntry = new();
                        int cellNumber = 0;
                        bool anyNullCell = false;

                        object cellValue = dataGridViewNewWhitelist.Rows[i].Cells[cellNumber].Value;

                        if (cellValue != null)
                        {
                            // A non-null cell value is stored as its ToString text, so a value
                            // that is not a string is kept in text form.
                            whitelistEntry.id = cellValue.ToString();
                        }
                        else
                        {
                            anyNullCell = true;
                        }

                        cellNumber++;

                        cellValue = dataGridViewNewWhitelist.Rows[i].Cells[cellNumber].Value;

                        if (cellValue != null)
                        {
                            whitelistEntry.number = cellValue.ToString();
                        }
                        else
                        {
                            anyNullCell = true;
                        }

                        cellNumber++;

                        cellValue = dataGridViewNewWhitelist.Rows[i].Cells[cellNumber].Value;

                        if (cellValue != null)
                        {
                            whitelistEntry.name = cellValue.ToString();
                        }
                        else
                        {
                            anyNullCell = true;
                        }

                        cellNumber++;

                        cellValue = dataGridViewNewWhitelist.Rows[i].Cells[cellNumber].Value;

                        if (cellValue != null)
                        {
                            whitelistEntry.tagType = cellValue.ToString();
                        }
                        else
                        {
                            anyNullCell = true;
                        }

                        cellNumber++;

                        // An entry is added only once all four of its fields have been filled from
                        // non-null cells.
                        if (!anyNullCell)
                        {
                            newWhitelist.Add(whitelistEntry);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_GetWhitelistFromDataGridView: Control button load from file error");
            }

            return newWhitelist;
        }

        #endregion
    }
}
