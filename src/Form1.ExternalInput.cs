using System.Text.Json;
using static Wallbox_Verwaltungs_Tool.Form1;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        private void UpdateExternalInputUI()
        {
            try
            {
                _activeUI = ActiveUI.ExternalInput;

                int y = 5;
                // The click handler splits the Tag on a space and reads the second part as the
                // operation, so this prefix must not contain a space.
                string iden = "xxxxxx-xxx";

                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = false;

                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                // The Name is the key that the lock and unlock methods look up. The Tag carries
                // the operation that the click handler reads.
                Button b = new Button() { Text = _translator.Translate("backButtonUpdateExternInputUI"), Name = "Back", Tag = iden + " Back", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = pictureBoxTimerLocationOffsetY };
                b.Click += PanelExternInputControlButtons_Click;

                Button b2 = new Button() { Text = _translator.Translate("saveButtonUpdateExternInputUI"), Name = "Save", Tag = iden + " Save", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = pictureBoxTimerLocationOffsetY };
                b2.Click += PanelExternInputControlButtons_Click;

                Button b4 = new Button() { Text = _translator.Translate("loadWbValuesButtonUpdateExternInputUI"), Name = "LoadWallboxValues", Tag = iden + " LoadWallboxValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = pictureBoxTimerLocationOffsetY };
                b4.Click += PanelExternInputControlButtons_Click;

                Button b5 = new Button() { Text = _translator.Translate("loadPresetValuesButtonUpdateExternInputUI"), Name = "LoadPresetValues", Tag = iden + " LoadPresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = pictureBoxTimerLocationOffsetY };
                b5.Click += PanelExternInputControlButtons_Click;

                Button b6 = new Button() { Text = _translator.Translate("savePresetValuesButtonUpdateExternInputUI"), Name = "SavePresetValues", Tag = iden + " SavePresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = pictureBoxTimerLocationOffsetY };
                b6.Click += PanelExternInputControlButtons_Click;

                TextBox tb = new TextBox();
                tb.Multiline = true;
                tb.Height = 90;
                tb.Width = 340;
                tb.ReadOnly = true;
                tb.BackColor = Color.White;
                // The Save, Load and error paths find this box by this name to show their status
                // text.
                tb.Name = "textBoxExternalInput";
                tb.Text = "Set all values to configure the external input.";
                flowLayoutPanelControl.Controls.Add(tb);

                flowLayoutPanelControl2.Controls.Add(b);
                flowLayoutPanelControl2.Controls.Add(b2);
                flowLayoutPanelControl2.Controls.Add(b4);
                flowLayoutPanelControl2.Controls.Add(b5);
                flowLayoutPanelControl2.Controls.Add(b6);

                // The Save handler finds this panel by name to check its combo boxes.
                Panel p = new Panel
                {
                    Width = 840,
                    Height = 740,
                    BorderStyle = BorderStyle.FixedSingle,
                    Name = "panelExternalInput"
                };

                List<Wallbox> wallboxes = _actualChargingParkConfiguration.Wallboxes;

                Label lab = new Label() { Text = _translator.Translate("lbExternalInputSectionUpdateExternInputUI"), Font = _capt1, AutoSize = true, ForeColor = _col1, Location = new Point(5, y), Name = "labelExternalInput1SectionExternalInput" };
                p.Controls.Add(lab);
                y += 35;

                Label lab1 = new Label() { Text = _translator.Translate("cbWallboxUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelWallboxExternalInput" };
                p.Controls.Add(lab1);

                // Items are the wallboxes' serial numbers. The selected text is stored as the data
                // set's wallbox and matched against SerialNumber on save and load.
                ComboBox cB6 = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxWallboxExternalInput" };
                foreach (Wallbox wallbox in wallboxes)
                {
                    cB6.Items.Add(wallbox.SerialNumber);
                }

                if (_dataSet_ExternalInput.Wallbox != String.Empty)
                {
                    try
                    {
                        cB6.SelectedItem = _dataSet_ExternalInput.Wallbox;
                    }
                    catch
                    {
                        cB6.SelectedIndex = 0;
                    }
                }
                else
                {
                    // With an empty wallbox list this line throws. The outer catch then logs, and
                    // the panel is never added.
                    cB6.SelectedIndex = 0;
                }

                // The selection is copied back so the data set matches what is shown. The handler
                // is attached only afterwards, so this initial selection raises no event.
                string? cB6Selected = cB6.SelectedItem?.ToString();
                if (cB6Selected != null)
                {
                    _dataSet_ExternalInput.Wallbox = cB6Selected;
                }

                cB6.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;
                p.Controls.Add(cB6);
                y += 35;

                Label lab2 = new Label() { Text = _translator.Translate("cbExternalInputEnableUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelEi1e" };
                p.Controls.Add(lab2);

                ComboBox cB1 = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxEi1eExternalInput" };
                cB1.Items.Add("Off");
                cB1.Items.Add("On");

                if (_dataSet_ExternalInput.ExternalInput1Enable)
                {
                    cB1.SelectedItem = "On";
                }
                else
                {
                    cB1.SelectedItem = "Off";
                }

                // The handlers are attached after the initial selection, so filling the form from
                // the data set never writes back into it.
                cB1.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(cB1);

                y += 35;

                Label lab3 = new Label() { Text = _translator.Translate("cbExternalInputPolarityUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelEi1p" };
                p.Controls.Add(lab3);

                ComboBox cB2 = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxEi1pExternalInput" };
                cB2.Items.Add("Active high");
                cB2.Items.Add("Active low");

                // true stands for "Active low", matching the handler and the value 1 sent on save.
                if (_dataSet_ExternalInput.ExternalInput1Polarity)
                {
                    cB2.SelectedItem = "Active low";
                }
                else
                {
                    cB2.SelectedItem = "Active high";
                }

                cB2.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(cB2);

                y += 35;

                Label lab4 = new Label() { Text = _translator.Translate("cbSclUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelSdExternalInput" };
                p.Controls.Add(lab4);

                TextBox n3 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxSd1ExternalInput" };
                TextBox n4 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit2.ToString(), Location = new Point(588, y), Name = "textBoxSd2ExternalInput" };
                TextBox n5 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit3.ToString(), Location = new Point(671, y), Name = "textBoxSd3ExternalInput" };

                n3.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                n4.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                n5.TextChanged += PanelExternInputTextBoxTriple_TextChanged;

                p.Controls.Add(n3);
                p.Controls.Add(n4);
                p.Controls.Add(n5);
                y += 35;

                Label lab5 = new Label() { Text = _translator.Translate("cbClUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelOsdExternalInput" };
                p.Controls.Add(lab5);

                TextBox n0 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxOsd1ExternalInput" };
                TextBox n1 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit2.ToString(), Location = new Point(588, y), Name = "textBoxOsd2ExternalInput" };
                TextBox n2 = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit3.ToString(), Location = new Point(671, y), Name = "textBoxOsd3ExternalInput" };

                n0.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                n1.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                n2.TextChanged += PanelExternInputTextBoxTriple_TextChanged;

                p.Controls.Add(n0);
                p.Controls.Add(n1);
                p.Controls.Add(n2);
                y += 35;

                Label lab6 = new Label() { Text = _translator.Translate("cbExternalInputOffsetUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelOsExternalInput" };
                p.Controls.Add(lab6);

                ComboBox cB3 = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxOsExternalInput" };
                // "0" is offered only for the reduced current, next to 6 to 16. The minimum
                // current list below has no 0.
                cB3.Items.Add("0");
                for (int i = 6; i <= 16; i++)
                {
                    cB3.Items.Add(i.ToString());
                }

                try
                {
                    cB3.SelectedItem = _dataSet_ExternalInput.LimitedCurrent.ToString();
                }
                catch
                {
                    cB3.SelectedIndex = 0;
                }

                cB3.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(cB3);
                y += 35;

                Label lab7 = new Label() { Text = _translator.Translate("cbMccUpdateExternInputUI"), Font = _capt2, AutoSize = true, ForeColor = _col3, Location = new Point(5, y), Name = "labelMcExternalInput" };
                p.Controls.Add(lab7);

                ComboBox cB4 = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxMcExternalInput" };
                for (int i = 6; i <= 16; i++)
                {
                    cB4.Items.Add(i.ToString());
                }

                try
                {
                    cB4.SelectedItem = _dataSet_ExternalInput.MinimumCurrent.ToString();
                }
                catch
                {
                    cB4.SelectedIndex = 0;
                }

                cB4.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(cB4);
                y += 35;

                // This replaces the initial height of 740, so the panel fits the rows that were
                // actually added.
                p.Height = y + 20;

                flowLayoutPanelMain.Controls.Add(p);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UpdateExternInputUI: Error");
            }
        }

        /// <summary>
        /// Disables the five control buttons while an operation runs, so they can't be clicked
        /// again meanwhile. Buttons are found by Name, and any that are missing are skipped.
        /// </summary>
        private void LockButtonsExternalInputUI()
        {
            try
            {
                Button? c = flowLayoutPanelControl2.Controls["Back".ToString()] as Button;
                Button? c1 = flowLayoutPanelControl2.Controls["Save".ToString()] as Button;
                Button? c3 = flowLayoutPanelControl2.Controls["LoadWallboxValues".ToString()] as Button;
                Button? c4 = flowLayoutPanelControl2.Controls["LoadPresetValues".ToString()] as Button;
                Button? c5 = flowLayoutPanelControl2.Controls["SavePresetValues".ToString()] as Button;

                if (c != null)
                {
                    c.Enabled = false;
                }
                if (c1 != null)
                {
                    c1.Enabled = false;
                }
                if (c3 != null)
                {
                    c3.Enabled = false;
                }
                if (c4 != null)
                {
                    c4.Enabled = false;
                }
                if (c5 != null)
                {
                    c5.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "LockButtonsExternalInputUI: Error");
            }
        }

        /// <summary>
        /// Re-enables the five control buttons by Name. If the screen was rebuilt meanwhile, these
        /// are the new buttons.
        /// </summary>
        private void UnlockButtonsExternalInputUI()
        {
            try
            {
                Button? c = flowLayoutPanelControl2.Controls["Back".ToString()] as Button;
                Button? c1 = flowLayoutPanelControl2.Controls["Save".ToString()] as Button;
                Button? c3 = flowLayoutPanelControl2.Controls["LoadWallboxValues".ToString()] as Button;
                Button? c4 = flowLayoutPanelControl2.Controls["LoadPresetValues".ToString()] as Button;
                Button? c5 = flowLayoutPanelControl2.Controls["SavePresetValues".ToString()] as Button;

                if (c != null)
                {
                    c.Enabled = true;
                }
                if (c1 != null)
                {
                    c1.Enabled = true;
                }
                if (c3 != null)
                {
                    c3.Enabled = true;
                }
                if (c4 != null)
                {
                    c4.Enabled = true;
                }
                if (c5 != null)
                {
                    c5.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UnlockButtonsExternalInputUI: Error");
            }
        }

        /// <summary>
        /// Builds the device parameter payload from the current data set and sends it to the
        /// wallbox chosen in the data set.
        /// </summary>
        private bool SaveExternalInputUI()
        {
            string s = String.Empty;
            bool operationSuccessful = false;
            Wallbox wallboxEdit = new Wallbox();
            int currentSetting = 0;
            string firstValue = String.Empty;
            string secondValue = String.Empty;
            string thirdValue = String.Empty;

            try
            {
                // There is no break, so if several wallboxes share the serial number, the last
                // match is the one written to.
                foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    if (wallbox.SerialNumber == _dataSet_ExternalInput.Wallbox)
                    {
                        wallboxEdit = wallbox;
                    }
                }

                // Every save sends DlmMode_dlm as 1, whatever the screen shows.
                s = s + @"{""key"":""DlmMode_dlm"",""value"":" + "1" + @"},";

                if (_dataSet_ExternalInput.ExternalInput1Enable)
                {
                    currentSetting = 1;
                }
                else
                {
                    currentSetting = 0;
                }

                // The enable flag goes out under DlmInput1CurrOffsetConfig_dlm, with On as 1 and
                // Off as 0.
                s = s + @"{""key"":""DlmInput1CurrOffsetConfig_dlm"",""value"":" + currentSetting.ToString() + @"},";

                if (_dataSet_ExternalInput.ExternalInput1Polarity)
                {
                    currentSetting = 1;
                }
                else
                {
                    currentSetting = 0;
                }

                // The polarity flag true means "Active low", the same mapping as the combo box and
                // its handler. It is sent as 1.
                s = s + @"{""key"":""DlmInput1Polarity_dlm"",""value"":" + currentSetting.ToString() + @"},";

                // Offset for phase 1 is the sub-distribution limit minus the reduced current. A
                // negative difference becomes 0 and a positive one is negated, so the value sent
                // is always zero or below. Example: limit 32, reduced 10 gives 22, sent as -22.
                // Limit 6, reduced 10 gives -4, sent as 0. With reduced current "0", the whole
                // limit is sent as a negative value, e.g. -32.
                int firstNumber = _dataSet_ExternalInput.SubDistributionLimit1 - _dataSet_ExternalInput.LimitedCurrent;
                if (firstNumber < 0)
                {
                    firstNumber = 0;
                }

                if (firstNumber > 0)
                {
                    firstNumber = firstNumber * -1;
                }

                firstValue = firstNumber.ToString();

                // Same rule as phase 1, applied to phase 2's limit.
                int SecondNumber = _dataSet_ExternalInput.SubDistributionLimit2 - _dataSet_ExternalInput.LimitedCurrent;
                if (SecondNumber < 0)
                {
                    SecondNumber = 0;
                }

                if (SecondNumber > 0)
                {
                    SecondNumber = SecondNumber * -1;
                }

                secondValue = SecondNumber.ToString();

                // Same rule as phase 1, applied to phase 3's limit.
                int thirdNumber = _dataSet_ExternalInput.SubDistributionLimit3 - _dataSet_ExternalInput.LimitedCurrent;
                if (thirdNumber < 0)
                {
                    thirdNumber = 0;
                }

                if (thirdNumber > 0)
                {
                    thirdNumber = thirdNumber * -1;
                }

                thirdValue = thirdNumber.ToString();

                // The offsets go out as one array in phase order 1, 2, 3. The phase limits and
                // operator limits below use the same order.
                s = s + @"{""key"":""DlmInput1OffsetPhase_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                firstValue = _dataSet_ExternalInput.SubDistributionLimit1.ToString();
                secondValue = _dataSet_ExternalInput.SubDistributionLimit2.ToString();
                thirdValue = _dataSet_ExternalInput.SubDistributionLimit3.ToString();

                s = s + @"{""key"":""DlmPhaseLimit_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                firstValue = _dataSet_ExternalInput.OperatorSubDistributionLimit1.ToString();
                secondValue = _dataSet_ExternalInput.OperatorSubDistributionLimit2.ToString();
                thirdValue = _dataSet_ExternalInput.OperatorSubDistributionLimit3.ToString();

                s = s + @"{""key"":""DlmOperatorLimit_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                currentSetting = _dataSet_ExternalInput.MinimumCurrent;

                // This is the only entry without a trailing comma. The payload is a
                // comma-separated list of key/value objects, so any entry added after this one
                // needs a comma in front of it.
                s = s + @"{""key"":""DlmMinCurrentRating_dlm"",""value"":" + currentSetting.ToString() + @"}";

                // The method returns true only when this call reports success. An exception shows
                // a message and leaves the result false.
                if (wallboxEdit.RestSetMultipleParameter(s, MessageBoxPosition(), _translator))
                {
                    operationSuccessful = true;
                }
                else
                {
                    LogHelper.Logger.Error("SaveExternalInputUI: Error while saving external input parameters to the wallbox");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SaveExternalInputUI: Error while saving external input parameters to the wallbox");
                CustomMessageBox.Show(_translator.Translate("error1SaveExternalInputUI"), _translator.Translate("error2SaveExternalInputUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
            }

            return operationSuccessful;
        }

        /// <summary>
        /// Dispatches on the operation word from the button Tag. Each long operation locks the
        /// buttons first and unlocks them after its own catch, on success and on failure alike.
        /// </summary>
        private void PanelExternInputControlButtons_Click(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Button clickedButton)
                {
                    string operation = string.Empty;
                    string? tag = clickedButton?.Tag as string;

                    if (tag != null)
                    {
                        string[] parts = tag.Split(' ');
                        // If a Tag has no space, this throws, and the outer catch only logs it.
                        operation = parts[1];
                    }

                    switch (operation)
                    {
                        case "Back":
                            UpdateOverviewUI();
                            break;

                        case "Save":
                            LockButtonsExternalInputUI();

                            try
                            {
                                bool operationSuccessful = false;

                                bool allSelected = true;
                                Panel? p = flowLayoutPanelMain.Controls["panelExternalInput"] as Panel;
                                if (p != null)
                                {
                                    // Only combo boxes are checked here. An unselected one has
                                    // index -1 and blocks the save.
                                    foreach (var control in p.Controls)
                                    {
                                        if (control is ComboBox)
                                        {
                                            if (((ComboBox)control).SelectedIndex < 0)
                                            {
                                                allSelected = false;
                                            }
                                        }
                                    }
                                }

                                // Because of the short-circuit, CheckValues runs only when every
                                // combo box has a selection.
                                if (allSelected && _dataSet_ExternalInput.CheckValues())
                                {
                                    operationSuccessful = SaveExternalInputUI();

                                    TextBox? t = flowLayoutPanelControl.Controls["textBoxExternalInput"] as TextBox;
                                    if (t != null)
                                    {
                                        if (operationSuccessful)
                                        {
                                            t.Text = _translator.Translate("infoMessage1ExternalInputControlButtonsClick");
                                        }
                                        else
                                        {
                                            t.Text = _translator.Translate("infoMessage2ExternalInputControlButtonsClick");
                                        }
                                    }
                                }
                                else
                                {
                                    TextBox? t = flowLayoutPanelControl.Controls["textBoxExternalInput"] as TextBox;
                                    if (t != null)
                                    {
                                        t.Text = _translator.Translate("errorMessage1ExternalInputControlButtonsClick");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelExternInputControlButtons_Click: Error saving values to wallbox");
                                CustomMessageBox.Show(_translator.Translate("errorMessage5ExternalInputControlButtonsClick"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            // This runs after the catch, so the buttons come back even when the
                            // save throws.
                            UnlockButtonsExternalInputUI();
                            break;

                        case "LoadWallboxValues":
                            LockButtonsExternalInputUI();

                            try
                            {
                                // Rebuilding the screen clears and recreates every control,
                                // including the buttons. The unlock that follows then acts on the
                                // new ones.
                                foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (_dataSet_ExternalInput.Wallbox == wallbox.SerialNumber)
                                    {
                                        DataSet_ExternalInput dataset_ExternalInput = new DataSet_ExternalInput();
                                        // The read fills the fresh instance. The screen's data set
                                        // is replaced only if this call reports values.
                                        if (wallbox.GetDataSetExternalInput(ref dataset_ExternalInput))
                                        {
                                            _dataSet_ExternalInput = dataset_ExternalInput;
                                        }
                                        UpdateExternalInputUI();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelExternInputControlButtons_Click: Error loading wallbox values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage4ExternalInputControlButtonsClick"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsExternalInputUI();
                            break;

                        case "LoadPresetValues":
                            LockButtonsExternalInputUI();
                            try
                            {
                                string filePath = string.Empty;
                                if (GetLoadFilePath(ref filePath, FileFormat.PresetDataExt, "ExternalInput"))
                                {
                                    // Malformed JSON throws and reaches the catch below. A file
                                    // holding only the JSON literal null makes this return null
                                    // instead.
                                    DataSet_ExternalInput? newDlm = JsonSerializer.Deserialize<DataSet_ExternalInput>(File.ReadAllText(filePath));
                                    if (newDlm != null)
                                    {
                                        _dataSet_ExternalInput = newDlm;
                                    }
                                    else
                                    {
                                        _dataSet_ExternalInput.SetToDefault();
                                    }

                                    // The screen is rebuilt whether or not the file gave a data
                                    // set.
                                    UpdateExternalInputUI();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelExternInputControlButtons_Click: Error loading preset values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage2ExternalInputControlButtonsClick"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsExternalInputUI();
                            break;

                        case "SavePresetValues":
                            LockButtonsExternalInputUI();
                            try
                            {
                                string filePath = string.Empty;

                                // Nothing is written unless a path is returned.
                                if (GetSaveFilePath(ref filePath, FileFormat.PresetDataExt, "ExternalInput"))
                                {
                                    // The whole data set is written, including the chosen
                                    // wallbox's serial number. A preset loaded later therefore
                                    // also reselects that wallbox if it is present.
                                    string jsonString = JsonSerializer.Serialize(_dataSet_ExternalInput);
                                    File.WriteAllText(filePath, jsonString);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Logger.Error(ex, "PanelExternInputControlButtons_Click: Error saving preset values");
                                CustomMessageBox.Show(_translator.Translate("errorMessage3ExternalInputControlButtonsClick"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                            }

                            UnlockButtonsExternalInputUI();
                            break;

                        default:
                            LogHelper.Logger.Error("PanelExternInputControlButtons_Click: Default reached");
                            // Unlocking here is harmless: no lock was taken for an unknown
                            // operation.
                            UnlockButtonsExternalInputUI();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelExternInputControlButtons_Click; Error");
            }
        }

        /// <summary>
        /// Writes a combo box's choice into the data set, using the control Name to tell the boxes
        /// apart. These names must stay in step with the ones given in UpdateExternalInputUI.
        /// </summary>
        private void PanelExternInputComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                ComboBox? cb = sender as ComboBox;
                if (cb != null)
                {
                    // Index -1 means nothing is selected. That is logged and the data set is left
                    // unchanged.
                    if (cb.SelectedIndex >= 0)
                    {
                        string? comboBoxSelectedText = cb.SelectedItem?.ToString();

                        if (comboBoxSelectedText != null)
                        {
                            switch (cb.Name)
                            {
                                case "comboBoxWallboxExternalInput":
                                    _dataSet_ExternalInput.Wallbox = comboBoxSelectedText;
                                    break;

                                case "comboBoxEi1eExternalInput":
                                    // Any text other than "On" or "Off" leaves the flag as it was.
                                    if (comboBoxSelectedText == "On")
                                    {
                                        _dataSet_ExternalInput.ExternalInput1Enable = true;
                                    }
                                    else if (comboBoxSelectedText == "Off")
                                    {
                                        _dataSet_ExternalInput.ExternalInput1Enable = false;
                                    }

                                    break;

                                case "comboBoxEi1pExternalInput":
                                    if (comboBoxSelectedText == "Active low")
                                    {
                                        _dataSet_ExternalInput.ExternalInput1Polarity = true;
                                    }
                                    else if (comboBoxSelectedText == "Active high")
                                    {
                                        _dataSet_ExternalInput.ExternalInput1Polarity = false;
                                    }

                                    break;

                                case "comboBoxOsExternalInput":
                                    // The items are "0" and "6" to "16", so the conversion always
                                    // gets a number.
                                    _dataSet_ExternalInput.LimitedCurrent = Convert.ToInt32(comboBoxSelectedText);
                                    break;

                                case "comboBoxMcExternalInput":
                                    // The items are "6" to "16", so the minimum current is always
                                    // between 6 and 16 when set from here.
                                    _dataSet_ExternalInput.MinimumCurrent = Convert.ToInt32(comboBoxSelectedText);
                                    break;

                                default:
                                    LogHelper.Logger.Error("PanelExternInputComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error - default reached");
                                    break;
                            }
                        }
                        else
                        {
                            LogHelper.Logger.Error("PanelExternInputComboBox_SelectedIndexChanged: Combobox SelectedItem == null");
                        }
                    }
                    else
                    {
                        LogHelper.Logger.Error("PanelExternInputComboBox_SelectedIndexChanged: Combobox SelectedIndex < 0");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelExternInputComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error");
            }
        }
    }
}
