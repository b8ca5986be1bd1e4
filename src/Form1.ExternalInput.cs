/*
 * Builds and runs a screen for setting one wallbox's external input and its load-management
 * limits. All its methods read and write _dataSet_ExternalInput, the one piece of state they
 * share. UpdateExternalInputUI rebuilds every control from that data set, and the combo box
 * handler copies each new choice straight back into it; SaveExternalInputUI reads only the data
 * set when it builds the request. The Save button first checks that every combo box has a
 * selection and that CheckValues passes, then sends the data set to the wallbox whose serial
 * number matches. Loading from the wallbox or from a preset file replaces the data set and
 * rebuilds the screen, and saving a preset writes the data set as JSON.
 */
using System.Text.Json;
using static Wallbox_Verwaltungs_Tool.Form1;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Empties the three flow panels and rebuilds this screen from _dataSet_ExternalInput. It
        /// adds a read-only status box, five action buttons and one bordered panel that holds a row
        /// per setting. Rows are stacked by adding 35 to y, so the heading sits at y=5, the wallbox
        /// row at 40 and the minimum-current row at 250. An exception is logged and stops the build
        /// where it happened. Controls already added stay in place.
        /// </summary>
        private void UpdateExternalInputUI()
        {
            try
            {
                // Set before any control is built, so the active screen is recorded even if the
                // build fails part way.
                _activeUI = ActiveUI.ExternalInput;

                int y = 5;
                // Every button Tag is this prefix, then one space, then the operation name. The
                // click handler splits the Tag on spaces and takes the second piece, so the prefix
                // must contain no space, or the handler would read the wrong piece.
                string tagPrefix = "xxxxxx-xxx";

                // The panels are emptied through ClearAndDisposeControls before anything is added.
                // This method runs again after every load and creates a complete new set of
                // controls each time.
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = false;

                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                // The Name lets the lock and unlock methods find each button by key. The Tag
                // carries the operation that the shared click handler switches on. All five
                // buttons use the same handler.
                Button backButton = new Button() { Text = _translator.Translate("backButtonUpdateExternInputUI"), Name = "Back", Tag = tagPrefix + " Back", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = 70 };
                backButton.Click += PanelExternInputControlButtons_Click;

                Button saveButton = new Button() { Text = _translator.Translate("saveButtonUpdateExternInputUI"), Name = "Save", Tag = tagPrefix + " Save", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = 70 };
                saveButton.Click += PanelExternInputControlButtons_Click;

                Button loadWallboxValuesButton = new Button() { Text = _translator.Translate("loadWbValuesButtonUpdateExternInputUI"), Name = "LoadWallboxValues", Tag = tagPrefix + " LoadWallboxValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = 70 };
                loadWallboxValuesButton.Click += PanelExternInputControlButtons_Click;

                Button loadPresetValuesButton = new Button() { Text = _translator.Translate("loadPresetValuesButtonUpdateExternInputUI"), Name = "LoadPresetValues", Tag = tagPrefix + " LoadPresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = 70 };
                loadPresetValuesButton.Click += PanelExternInputControlButtons_Click;

                Button savePresetValuesButton = new Button() { Text = _translator.Translate("savePresetValuesButtonUpdateExternInputUI"), Name = "SavePresetValues", Tag = tagPrefix + " SavePresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Enabled = true, Width = 200, Height = 70 };
                savePresetValuesButton.Click += PanelExternInputControlButtons_Click;

                // Status box for results and error messages. The Save branch finds it again by the
                // name textBoxExternalInput and replaces its text with a translated message.
                TextBox tb = new TextBox();
                tb.Multiline = true;
                tb.Height = 90;
                tb.Width = 340;
                tb.ReadOnly = true;
                tb.BackColor = Color.White;
                tb.Name = "textBoxExternalInput";
                tb.Text = "Set all values to configure the external input.";
                flowLayoutPanelControl.Controls.Add(tb);

                flowLayoutPanelControl2.Controls.Add(backButton);
                flowLayoutPanelControl2.Controls.Add(saveButton);
                flowLayoutPanelControl2.Controls.Add(loadWallboxValuesButton);
                flowLayoutPanelControl2.Controls.Add(loadPresetValuesButton);
                flowLayoutPanelControl2.Controls.Add(savePresetValuesButton);

                // Holds all setting rows. The Save branch finds it by its Name to check the combo
                // boxes. Its Height is recomputed from y once the last row is placed.
                Panel p = new Panel
                {
                    Width = 840,
                    Height = 740,
                    BorderStyle = BorderStyle.FixedSingle,
                    Name = "panelExternalInput"
                };

                List<Wallbox> wallboxes = _actualChargingParkConfiguration.Wallboxes;

                Label sectionLabel = new Label() { Text = _translator.Translate("lbExternalInputSectionUpdateExternInputUI"), Font = _headingFont, AutoSize = true, ForeColor = _headingColor, Location = new Point(5, y), Name = "labelExternalInput1SectionExternalInput" };
                p.Controls.Add(sectionLabel);
                y += 35;

                Label wallboxLabel = new Label() { Text = _translator.Translate("cbWallboxUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelWallboxExternalInput" };
                p.Controls.Add(wallboxLabel);

                // In every row the label sits at x=5 and the input at x=505, and both use the same
                // y.
                ComboBox wallboxComboBox = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxWallboxExternalInput" };
                // Lists the serial numbers of the configured wallboxes in list order. The serial
                // number is what the data set stores and what the save and load paths match on.
                foreach (Wallbox wallbox in wallboxes)
                {
                    wallboxComboBox.Items.Add(wallbox.SerialNumber);
                }

                // Restores the stored wallbox serial if there is one, otherwise picks the first
                // entry. If the wallbox list is empty and no serial is stored, setting index 0
                // throws ArgumentOutOfRangeException, which the outer catch logs before the panel
                // is added.
                if (_dataSet_ExternalInput.Wallbox != String.Empty)
                {
                    try
                    {
                        // A stored serial that is not among the listed wallboxes does not become
                        // the selection. The catch picks the first entry only if this assignment
                        // throws.
                        wallboxComboBox.SelectedItem = _dataSet_ExternalInput.Wallbox;
                    }
                    catch
                    {
                        wallboxComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    wallboxComboBox.SelectedIndex = 0;
                }

                // Writes the shown selection back into the data set so the two agree. For example,
                // an empty stored serial becomes the first wallbox's serial. This is done here by
                // hand because the change handler is only attached after this point. Nothing is
                // written when no item is selected.
                string? selectedWallbox = wallboxComboBox.SelectedItem?.ToString();
                if (selectedWallbox != null)
                {
                    _dataSet_ExternalInput.Wallbox = selectedWallbox;
                }

                // The handler is attached after the selection was set in code, so that selection
                // does not fire PanelExternInputComboBox_SelectedIndexChanged; only later changes
                // by the user do. Every combo box below follows the same order.
                wallboxComboBox.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;
                p.Controls.Add(wallboxComboBox);
                y += 35;

                Label enableLabel = new Label() { Text = _translator.Translate("cbExternalInputEnableUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelEi1e" };
                p.Controls.Add(enableLabel);

                ComboBox enableComboBox = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxEi1eExternalInput" };
                enableComboBox.Items.Add("Off");
                enableComboBox.Items.Add("On");

                // The enable flag maps true to On and false to Off. The combo box handler maps the
                // text back the same way.
                if (_dataSet_ExternalInput.ExternalInput1Enable)
                {
                    enableComboBox.SelectedItem = "On";
                }
                else
                {
                    enableComboBox.SelectedItem = "Off";
                }

                enableComboBox.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(enableComboBox);

                y += 35;

                Label polarityLabel = new Label() { Text = _translator.Translate("cbExternalInputPolarityUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelEi1p" };
                p.Controls.Add(polarityLabel);

                ComboBox polarityComboBox = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxEi1pExternalInput" };
                polarityComboBox.Items.Add("Active high");
                polarityComboBox.Items.Add("Active low");

                // The polarity flag is true for Active low and false for Active high. Index 0
                // (Active high) therefore stands for false.
                if (_dataSet_ExternalInput.ExternalInput1Polarity)
                {
                    polarityComboBox.SelectedItem = "Active low";
                }
                else
                {
                    polarityComboBox.SelectedItem = "Active high";
                }

                polarityComboBox.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(polarityComboBox);

                y += 35;

                Label subDistributionLimitLabel = new Label() { Text = _translator.Translate("cbSclUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelSdExternalInput" };
                p.Controls.Add(subDistributionLimitLabel);

                // Three boxes of 83 pixels at x=505, 588 and 671, together filling the 250-pixel
                // input column of the other rows. They show the three values that
                // SaveExternalInputUI sends as one array, in the same order.
                TextBox subDistributionLimit1TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxSd1ExternalInput" };
                TextBox subDistributionLimit2TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit2.ToString(), Location = new Point(588, y), Name = "textBoxSd2ExternalInput" };
                TextBox subDistributionLimit3TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.SubDistributionLimit3.ToString(), Location = new Point(671, y), Name = "textBoxSd3ExternalInput" };

                // Text edits go to PanelExternInputTextBoxTriple_TextChanged. The selection check
                // in the Save branch looks only at combo boxes, never at these text boxes.
                subDistributionLimit1TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                subDistributionLimit2TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                subDistributionLimit3TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;

                p.Controls.Add(subDistributionLimit1TextBox);
                p.Controls.Add(subDistributionLimit2TextBox);
                p.Controls.Add(subDistributionLimit3TextBox);
                y += 35;

                Label operatorSubDistributionLimitLabel = new Label() { Text = _translator.Translate("cbClUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelOsdExternalInput" };
                p.Controls.Add(operatorSubDistributionLimitLabel);

                TextBox operatorSubDistributionLimit1TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxOsd1ExternalInput" };
                TextBox operatorSubDistributionLimit2TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit2.ToString(), Location = new Point(588, y), Name = "textBoxOsd2ExternalInput" };
                TextBox operatorSubDistributionLimit3TextBox = new TextBox { Width = 83, Height = 25, Text = _dataSet_ExternalInput.OperatorSubDistributionLimit3.ToString(), Location = new Point(671, y), Name = "textBoxOsd3ExternalInput" };

                operatorSubDistributionLimit1TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                operatorSubDistributionLimit2TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;
                operatorSubDistributionLimit3TextBox.TextChanged += PanelExternInputTextBoxTriple_TextChanged;

                p.Controls.Add(operatorSubDistributionLimit1TextBox);
                p.Controls.Add(operatorSubDistributionLimit2TextBox);
                p.Controls.Add(operatorSubDistributionLimit3TextBox);
                y += 35;

                Label limitedCurrentLabel = new Label() { Text = _translator.Translate("cbExternalInputOffsetUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelOsExternalInput" };
                p.Controls.Add(limitedCurrentLabel);

                ComboBox limitedCurrentComboBox = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxOsExternalInput" };
                // The items are 0 and then 6 to 16, twelve entries in all. 0 is offered here but
                // not in the minimum-current list.
                limitedCurrentComboBox.Items.Add("0");
                for (int i = 6; i <= 16; i++)
                {
                    limitedCurrentComboBox.Items.Add(i.ToString());
                }

                // A stored value that is not in the list does not become the selection. The catch
                // selects index 0, the entry 0, only when the assignment throws.
                try
                {
                    limitedCurrentComboBox.SelectedItem = _dataSet_ExternalInput.LimitedCurrent.ToString();
                }
                catch
                {
                    limitedCurrentComboBox.SelectedIndex = 0;
                }

                limitedCurrentComboBox.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(limitedCurrentComboBox);
                y += 35;

                Label minimumCurrentLabel = new Label() { Text = _translator.Translate("cbMccUpdateExternInputUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelMcExternalInput" };
                p.Controls.Add(minimumCurrentLabel);

                ComboBox minimumCurrentComboBox = new ComboBox() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxMcExternalInput" };
                // Eleven entries, 6 to 16, with no 0.
                for (int i = 6; i <= 16; i++)
                {
                    minimumCurrentComboBox.Items.Add(i.ToString());
                }

                try
                {
                    minimumCurrentComboBox.SelectedItem = _dataSet_ExternalInput.MinimumCurrent.ToString();
                }
                catch
                {
                    minimumCurrentComboBox.SelectedIndex = 0;
                }

                minimumCurrentComboBox.SelectedIndexChanged += PanelExternInputComboBox_SelectedIndexChanged;

                p.Controls.Add(minimumCurrentComboBox);
                y += 35;

                // Shrinks the panel to fit its rows. After the last row y is 285, so the height
                // becomes 305, replacing the 740 set when the panel was created.
                p.Height = y + 20;

                // The panel is added last. An exception anywhere above therefore leaves
                // flowLayoutPanelMain empty, since it was emptied at the start.
                flowLayoutPanelMain.Controls.Add(p);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UpdateExternalInputUI: Error");
            }
        }

        /// <summary>
        /// Disables the five action buttons so they cannot be clicked while an operation runs. Each
        /// button is looked up by its Name in flowLayoutPanelControl2. A name that is not found
        /// gives null and is skipped, so calling this while another screen is shown does nothing.
        /// </summary>
        private void LockButtonsExternalInputUI()
        {
            try
            {
                Button? backButton = flowLayoutPanelControl2.Controls["Back"] as Button;
                Button? saveButton = flowLayoutPanelControl2.Controls["Save"] as Button;
                Button? loadWallboxValuesButton = flowLayoutPanelControl2.Controls["LoadWallboxValues"] as Button;
                Button? loadPresetValuesButton = flowLayoutPanelControl2.Controls["LoadPresetValues"] as Button;
                Button? savePresetValuesButton = flowLayoutPanelControl2.Controls["SavePresetValues"] as Button;

                if (backButton != null)
                {
                    backButton.Enabled = false;
                }
                if (saveButton != null)
                {
                    saveButton.Enabled = false;
                }
                if (loadWallboxValuesButton != null)
                {
                    loadWallboxValuesButton.Enabled = false;
                }
                if (loadPresetValuesButton != null)
                {
                    loadPresetValuesButton.Enabled = false;
                }
                if (savePresetValuesButton != null)
                {
                    savePresetValuesButton.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "LockButtonsExternalInputUI: Error");
            }
        }

        /// <summary>
        /// Enables the same five buttons again by Name. After a load the screen has been rebuilt,
        /// so this finds the new buttons, which were created enabled anyway.
        /// </summary>
        private void UnlockButtonsExternalInputUI()
        {
            try
            {
                Button? backButton = flowLayoutPanelControl2.Controls["Back"] as Button;
                Button? saveButton = flowLayoutPanelControl2.Controls["Save"] as Button;
                Button? loadWallboxValuesButton = flowLayoutPanelControl2.Controls["LoadWallboxValues"] as Button;
                Button? loadPresetValuesButton = flowLayoutPanelControl2.Controls["LoadPresetValues"] as Button;
                Button? savePresetValuesButton = flowLayoutPanelControl2.Controls["SavePresetValues"] as Button;

                if (backButton != null)
                {
                    backButton.Enabled = true;
                }
                if (saveButton != null)
                {
                    saveButton.Enabled = true;
                }
                if (loadWallboxValuesButton != null)
                {
                    loadWallboxValuesButton.Enabled = true;
                }
                if (loadPresetValuesButton != null)
                {
                    loadPresetValuesButton.Enabled = true;
                }
                if (savePresetValuesButton != null)
                {
                    savePresetValuesButton.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UnlockButtonsExternalInputUI: Error");
            }
        }

        /// <summary>
        /// Sends the whole data set to the selected wallbox in one call. It returns true only if
        /// RestSetMultipleParameter reports success. The payload is a comma-separated run of
        /// key/value JSON objects with no brackets around them, joined by string concatenation in a
        /// fixed order. Every value is an integer or an array of integers, so nothing needs
        /// escaping.
        /// </summary>
        private bool SaveExternalInputUI()
        {
            string payload = String.Empty;
            bool operationSuccessful = false;
            // Stays a freshly constructed Wallbox if no serial number matches, and the send below
            // is still made on that instance.
            Wallbox wallboxEdit = new Wallbox();
            int currentSetting = 0;
            string firstValue = String.Empty;
            string secondValue = String.Empty;
            string thirdValue = String.Empty;

            try
            {
                // The loop does not stop at the first match, so if serial numbers repeat, the last
                // matching wallbox is used.
                foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    if (wallbox.SerialNumber == _dataSet_ExternalInput.Wallbox)
                    {
                        wallboxEdit = wallbox;
                    }
                }

                // DlmMode_dlm is sent as 1 whatever the data set holds.
                payload = payload + @"{""key"":""DlmMode_dlm"",""value"":" + "1" + @"},";

                if (_dataSet_ExternalInput.ExternalInput1Enable)
                {
                    currentSetting = 1;
                }
                else
                {
                    currentSetting = 0;
                }

                // The enable flag goes out as 1 or 0, and the polarity flag below follows the same
                // rule.
                payload = payload + @"{""key"":""DlmInput1CurrOffsetConfig_dlm"",""value"":" + currentSetting.ToString() + @"},";

                if (_dataSet_ExternalInput.ExternalInput1Polarity)
                {
                    currentSetting = 1;
                }
                else
                {
                    currentSetting = 0;
                }

                payload = payload + @"{""key"":""DlmInput1Polarity_dlm"",""value"":" + currentSetting.ToString() + @"},";

                // Each offset is the limit minus the limited current, raised to zero if negative
                // and then negated, that is -max(0, limit - limited). For example, limit 32 with
                // limited 10 gives 22, which is sent as -22. Limit 6 with limited 10 gives -4,
                // which is clamped to 0. A limited current of 0 sends -32 for a limit of 32.
                int firstNumber = _dataSet_ExternalInput.SubDistributionLimit1 - _dataSet_ExternalInput.LimitedCurrent;
                if (firstNumber < 0)
                {
                    firstNumber = 0;
                }

                // Zero is left unchanged, so an offset that is sent is never positive.
                if (firstNumber > 0)
                {
                    firstNumber = firstNumber * -1;
                }

                firstValue = firstNumber.ToString();

                int secondNumber = _dataSet_ExternalInput.SubDistributionLimit2 - _dataSet_ExternalInput.LimitedCurrent;
                if (secondNumber < 0)
                {
                    secondNumber = 0;
                }

                if (secondNumber > 0)
                {
                    secondNumber = secondNumber * -1;
                }

                secondValue = secondNumber.ToString();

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

                // The three offsets go out as one array in the order 1, 2, 3.
                payload = payload + @"{""key"":""DlmInput1OffsetPhase_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                // The limits themselves are sent unchanged as a second array, and the operator
                // limits as a third.
                firstValue = _dataSet_ExternalInput.SubDistributionLimit1.ToString();
                secondValue = _dataSet_ExternalInput.SubDistributionLimit2.ToString();
                thirdValue = _dataSet_ExternalInput.SubDistributionLimit3.ToString();

                payload = payload + @"{""key"":""DlmPhaseLimit_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                firstValue = _dataSet_ExternalInput.OperatorSubDistributionLimit1.ToString();
                secondValue = _dataSet_ExternalInput.OperatorSubDistributionLimit2.ToString();
                thirdValue = _dataSet_ExternalInput.OperatorSubDistributionLimit3.ToString();

                payload = payload + @"{""key"":""DlmOperatorLimit_dlm"",""value"":[" + firstValue + "," + secondValue + "," + thirdValue + @"]},";

                currentSetting = _dataSet_ExternalInput.MinimumCurrent;

                // The last entry has no trailing comma, so the payload ends right after the
                // minimum current.
                payload = payload + @"{""key"":""DlmMinCurrentRating_dlm"",""value"":" + currentSetting.ToString() + @"}";

                // MessageBoxPosition() and _translator are handed to the wallbox call along with
                // the payload.
                if (wallboxEdit.RestSetMultipleParameter(payload, MessageBoxPosition(), _translator))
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
                // An exception while building or sending is logged and shown in a message box with
                // the information icon. The method then returns false.
                LogHelper.Logger.Error(ex, "SaveExternalInputUI: Error while saving external input parameters to the wallbox");
                CustomMessageBox.Show(_translator.Translate("error1SaveExternalInputUI"), _translator.Translate("error2SaveExternalInputUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
            }

            return operationSuccessful;
        }

        /// <summary>
        /// One handler serves all five buttons. The operation comes from the second space-separated
        /// piece of the button's Tag. A null Tag gives an empty operation and ends in the default
        /// branch. A Tag with no space makes parts[1] throw, and the outer catch logs it. Every
        /// branch except Back locks the buttons first and unlocks them after its own try/catch, so
        /// the buttons are usable again even after a failure.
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
                                // Checks that every combo box in the settings panel has a
                                // selection. If the panel is not found, allSelected stays true and
                                // the check passes.
                                Panel? p = flowLayoutPanelMain.Controls["panelExternalInput"] as Panel;
                                if (p != null)
                                {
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

                                // Both the selection check and CheckValues must pass before
                                // anything is sent. If either fails, only the status text changes.
                                if (allSelected && _dataSet_ExternalInput.CheckValues())
                                {
                                    // The status box then reports whether the send succeeded.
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

                            UnlockButtonsExternalInputUI();
                            break;

                        case "LoadWallboxValues":
                            LockButtonsExternalInputUI();

                            try
                            {
                                // The loop rebuilds the screen for each wallbox with a matching
                                // serial number, even when the read reports no values. In that
                                // case the rebuild redraws the unchanged data set.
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
                                        // Rebuilding replaces the locked buttons with new enabled
                                        // ones. The unlock below then acts on this new set.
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
                                // Nothing happens unless GetLoadFilePath returns true and fills in
                                // a path.
                                if (GetLoadFilePath(ref filePath, FileFormat.PresetDataExt, "ExternalInput"))
                                {
                                    // Read errors and malformed JSON throw and reach the catch,
                                    // leaving the data set unchanged. A file holding the JSON
                                    // literal null deserializes to null, and the data set is reset
                                    // to defaults instead.
                                    DataSet_ExternalInput? newDataSet = JsonSerializer.Deserialize<DataSet_ExternalInput>(File.ReadAllText(filePath));
                                    if (newDataSet != null)
                                    {
                                        _dataSet_ExternalInput = newDataSet;
                                    }
                                    else
                                    {
                                        _dataSet_ExternalInput.SetToDefault();
                                    }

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

                                // Writes the current data set as JSON only when GetSaveFilePath
                                // returns true. File.WriteAllText overwrites any existing file at
                                // that path.
                                if (GetSaveFilePath(ref filePath, FileFormat.PresetDataExt, "ExternalInput"))
                                {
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

                        // An unknown or empty operation is only logged. Unlocking here changes
                        // nothing because no branch locked the buttons.
                        default:
                            LogHelper.Logger.Error("PanelExternInputControlButtons_Click: Default reached");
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
        /// Copies the user's combo box choice into _dataSet_ExternalInput, choosing the field by
        /// the control's Name. The names given in UpdateExternalInputUI must therefore match these
        /// cases. On/Off sets the enable flag, Active low/Active high sets the polarity flag, and
        /// the two current lists go through Convert.ToInt32, which their fixed digit strings always
        /// satisfy.
        /// </summary>
        private void PanelExternInputComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                ComboBox? cb = sender as ComboBox;
                if (cb != null)
                {
                    // A cleared selection (index -1) is logged and leaves the data set unchanged.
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
                                    // Text other than On or Off leaves the flag as it was.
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
                                    _dataSet_ExternalInput.LimitedCurrent = Convert.ToInt32(comboBoxSelectedText);
                                    break;

                                case "comboBoxMcExternalInput":
                                    _dataSet_ExternalInput.MinimumCurrent = Convert.ToInt32(comboBoxSelectedText);
                                    break;

                                // A combo box whose Name has no case here is only logged, and
                                // nothing in the data set changes.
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
