/*
 * Builds and handles the dynamic wallbox and solar DLM screens of the main form, where generated
 * controls carry their meaning in their Name or Tag strings. The wallbox handlers parse those
 * strings and either send a REST button command to the matching wallbox or record the edited value
 * through AddEntryToKeyValueList with a type label such as "int", "triple" or "enum".
 * UpdateSolarDlmUI rebuilds the three layout panels from the current charging park configuration
 * and the _dataSet_SolarDlm values, and wires every generated control to the solar DLM handlers.
 * Lock and unlock find the five control buttons by the names UpdateSolarDlmUI gives them, so those
 * names must stay in step.
 */
using System.Linq;

namespace Wallbox_Verwaltungs_Tool {
    public partial class Form1 : Form {
        #region Events from UI elements
        /// <summary>
        /// Expects the button Tag to hold two space-separated words, serial number then command;
        /// for a tag "S1 C" it sends command "C" to every wallbox whose SerialNumber is "S1", and
        /// shows an error box for each call that returns false.
        /// </summary>
        private void PanelWallboxButtonAction_Click(object sender, EventArgs e) {
            if (sender is Button button) {
                try {
                    string command = string.Empty;
                    string serialNumber = string.Empty;
                    // A non-string Tag leaves both values empty, so only a wallbox with an empty
                    // serial number would match; a string Tag without a space makes substrings[1]
                    // throw, and the catch below logs it.
                    if (button.Tag is string buttonTag) {
                        string[] substrings = buttonTag.Split(' ');
                        serialNumber = substrings[0];
                        command = substrings[1];
                    }
                    foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes) {
                        // The && short-circuits, so RestPostButtonCommand runs only for the
                        // matching serial number and the error box appears only when that call
                        // reports failure.
                        if (serialNumber == wallbox.SerialNumber && !wallbox.RestPostButtonCommand(command)) {
                            CustomMessageBox.Show(_translator.Translate("error1PanelWallboxButtonAction"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                        }
                    }
                } catch (System.Exception ex) {
                    LogHelper.Logger.Error(ex, "PanelWallboxButtonAction_Click: Error while trying to do REST action from wallbox panel button.");
                }
            }
        }

        /// <summary>
        /// Rebuilds one three-part value whenever any of its three boxes changes, so the stored
        /// entry always holds all three current texts rather than just the edited one.
        /// </summary>
        private void PanelWallboxTextBoxTriple_TextChanged(object? sender, EventArgs e) {
            try {
                if (sender is TextBox textBox) {
                    // Box names follow "Base N" with N from 1 to 3; only the first word is used as
                    // the key, so for "Max 2" the key is "Max" and the siblings are "Max 1", "Max
                    // 2" and "Max 3".
                    string[] nameParts = textBox.Name.Split(' ');
                    string key = nameParts[0];
                    string key1 = nameParts[0] + " 1";
                    string key2 = nameParts[0] + " 2";
                    string key3 = nameParts[0] + " 3";
                    // Controls.Find with true searches every nested container of the form; if any
                    // of the three boxes is missing or not a TextBox, nothing is recorded and no
                    // error is logged.
                    if (Controls.Find(key1, true).FirstOrDefault() is TextBox textBox1 && Controls.Find(key2, true).FirstOrDefault() is TextBox textBox2 && Controls.Find(key3, true).FirstOrDefault() is TextBox textBox3) {
                        // Texts are joined as they are, without parsing; boxes holding 16, 16 and
                        // 10 give "[16,16,10]", and an empty box gives an empty slot such as
                        // "[16,,10]".
                        string value = "[" + textBox1.Text + "," + textBox2.Text + "," + textBox3.Text + "]";
                        AddEntryToKeyValueList(key, value, "triple");
                    }
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "PanelWallboxTextBoxTriple_TextChanged: Textbox triple TextChanged event error");
            }
        }

        /// <summary>
        /// The box Name is the key and the raw text the value; no number check happens here, the
        /// "int" label is passed on with the unparsed text.
        /// </summary>
        private void PanelWallboxTextBoxInt_TextChanged(object? sender, EventArgs e) {
            try {
                if (sender is TextBox textBox) {
                    AddEntryToKeyValueList(textBox.Name, textBox.Text, "int");
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "PanelWallboxTextBoxInt_TextChanged: Textbox integer TextChanged event error");
            }
        }

        /// <summary>
        /// Same key-from-Name rule as the integer handler, but tagged "password" so the entry can
        /// be told apart from plain strings.
        /// </summary>
        private void PanelWallboxTextBoxPw_TextChanged(object? sender, EventArgs e) {
            try {
                if (sender is TextBox textBox) {
                    AddEntryToKeyValueList(textBox.Name, textBox.Text, "password");
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "PanelWallboxTextBoxPw_TextChanged: Textbox password TextChanged event error");
            }
        }

        /// <summary>
        /// Plain text setting: the Name is the key, the current text the value, and the type label
        /// is "string".
        /// </summary>
        private void PanelWallboxTextBox_TextChanged(object? sender, EventArgs e) {
            try {
                if (sender is TextBox textBox) {
                    AddEntryToKeyValueList(textBox.Name, textBox.Text, "string");
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "PanelWallboxTextBox_TextChanged: Textbox TextChanged event error");
            }
        }

        /// <summary>
        /// Each visible combobox named N has a hidden partner named "N X"; the visible one shows
        /// the choices, while the hidden one supplies the value that is actually recorded under key
        /// N with type "enum".
        /// </summary>
        private void PanelWallboxComboBox_SelectedIndexChanged(object? sender, EventArgs e) {
            try {
                if (sender is ComboBox comboBox) {
                    string hiddenComboBoxName = comboBox.Name + " X";
                    if (Controls.Find(hiddenComboBoxName, true).FirstOrDefault() is ComboBox hiddenComboBox) {
                        // The visible SelectedIndex is handed over so the hidden box's selection
                        // follows it before its SelectedItem is read below.
                        SetComboBoxSelectedItem(hiddenComboBox, comboBox.SelectedIndex);
                        if (hiddenComboBox.SelectedItem?.ToString() is string hiddenValue) {
                            AddEntryToKeyValueList(comboBox.Name, hiddenValue, "enum");
                        }
                        else {
                            // No entry is written when the hidden box has no selection, so the
                            // previously recorded value stays in place.
                            LogHelper.Logger.Error("PanelWallboxComboBox_SelectedIndexChanged: SelectedItem == null");
                        }
                    }
                    else {
                        LogHelper.Logger.Error("PanelWallboxComboBox_SelectedIndexChanged: Hidden combobox not found");
                    }
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "PanelWallboxComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error");
            }
        }
        #endregion

        /// <summary>
        /// Builds the solar DLM screen: five action buttons in flowLayoutPanelControl2, an info
        /// text in flowLayoutPanelControl, and one bordered panel of settings rows in
        /// flowLayoutPanelMain.
        /// </summary>
        private void UpdateSolarDlmUI() {
            try {
                // Marks this screen as the active one before anything is built, so the value is
                // already set even if building fails and the catch below runs.
                _activeUI = ActiveUI.SolarDlm;
                int y = 5;
                // Fixed first word for the button tags, so they keep the same two-word "first
                // second" shape as the wallbox panel tags; the second word names the action.
                string tag = "xxxxxx-xxx";
                // All three panels are emptied first so repeated calls do not stack old controls
                // under the new ones.
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = false;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);
                Button buttonBack = new() { Text = _translator.Translate("backButtonUpdateSolarDlmUI"), Name = "Back", Tag = tag + " Back", BackColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Enabled = true, Width = 200, Height = 70 };
                // All five buttons share one click handler, which can tell them apart by Name or
                // by the second word of the Tag.
                buttonBack.Click += new EventHandler(PanelSolarDlmControlButtons_Click);
                Button buttonSave = new() { Text = _translator.Translate("saveButtonUpdateSolarDlmUI"), Name = "Save", Tag = tag + " Save", BackColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Enabled = true, Width = 200, Height = 70 };
                buttonSave.Click += new EventHandler(PanelSolarDlmControlButtons_Click);
                Button buttonLoadWbValues = new() { Text = _translator.Translate("loadWbValuesButtonUpdateSolarDlmUI"), Name = "LoadWallboxValues", Tag = tag + " LoadWallboxValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Enabled = true, Width = 200, Height = 70 };
                buttonLoadWbValues.Click += new EventHandler(PanelSolarDlmControlButtons_Click);
                Button buttonLoadPresetValues = new() { Text = _translator.Translate("loadPresetValuesButtonUpdateSolarDlmUI"), Name = "LoadPresetValues", Tag = tag + " LoadPresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Enabled = true, Width = 200, Height = 70 };
                buttonLoadPresetValues.Click += new EventHandler(PanelSolarDlmControlButtons_Click);
                Button buttonSavePresetValues = new() { Text = _translator.Translate("savePresetValuesButtonUpdateSolarDlmUI"), Name = "SavePresetValues", Tag = tag + " SavePresetValues", BackColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Enabled = true, Width = 200, Height = 70 };
                buttonSavePresetValues.Click += new EventHandler(PanelSolarDlmControlButtons_Click);
                TextBox topText = new() { Multiline = true, Height = 90, Width = 340, ReadOnly = true, BackColor = Color.White, Name = "textBoxSolarDlm" };
                topText.Text = _translator.Translate("controlTextBoxSolarDlmUI");
                flowLayoutPanelControl.Controls.Add(topText);
                flowLayoutPanelControl2.Controls.Add(buttonBack);
                flowLayoutPanelControl2.Controls.Add(buttonSave);
                flowLayoutPanelControl2.Controls.Add(buttonLoadWbValues);
                flowLayoutPanelControl2.Controls.Add(buttonLoadPresetValues);
                flowLayoutPanelControl2.Controls.Add(buttonSavePresetValues);
                // The Height of 740 is only a starting value; it is replaced at the end by the
                // height the rows actually use.
                Panel panelMain = new() { Width = 840, Height = 740, BorderStyle = BorderStyle.FixedSingle, Name = "panelSolarDlm" };
                List<Wallbox> wbs = _actualChargingParkConfiguration.Wallboxes;
                List<Meter> meters = _actualChargingParkConfiguration.Meters;
                // Each row sits 35 pixels below the previous one, labels at x 5 and inputs at x
                // 505; y starts at 5, so the heading is at 5 and the first input row at 40.
                Label labelSolarDlmSection = new() { Text = _translator.Translate("lbSolarDlmSectionUpdateSolarDlmUI"), Font = _headingFont, AutoSize = true, ForeColor = _headingColor, Location = new Point(5, y), Name = "labelExternalInput1SectionExternalInput" };
                panelMain.Controls.Add(labelSolarDlmSection); y += 35;

                Label labelWallbox = new() { Text = _translator.Translate("cbWallboxUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelWallboxSolarDlm" };
                panelMain.Controls.Add(labelWallbox);
                ComboBox comboBoxWallbox = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxWallboxSolarDlm" };
                foreach (Wallbox wb in wbs) {
                    comboBoxWallbox.Items.Add(wb.SerialNumber);
                }
                // A stored wallbox is reselected if it is set; otherwise the first wallbox is
                // chosen when any exist, and the catch falls back to the first entry if the
                // assignment throws.
                if (_dataSet_SolarDlm.Wallbox != string.Empty) {
                    try { comboBoxWallbox.SelectedItem = _dataSet_SolarDlm.Wallbox; } catch { comboBoxWallbox.SelectedIndex = 0; }
                } else if (comboBoxWallbox.Items.Count > 0) { comboBoxWallbox.SelectedIndex = 0; }
                // Writes the shown choice back into the data set, so an empty stored value with
                // wallboxes "A" and "B" becomes "A"; with no wallboxes SelectedItem is null and
                // the stored value is kept.
                if (comboBoxWallbox.SelectedItem?.ToString() is string stringWallbox) {
                    _dataSet_SolarDlm.Wallbox = stringWallbox;
                }
                // Subscribed only after the initial selection, so building the screen does not run
                // the change handler for the preselected value.
                comboBoxWallbox.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxWallbox); y += 35;

                Label labelMeter = new() { Text = _translator.Translate("cbMeterUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelMeterSolarDlm" };
                panelMain.Controls.Add(labelMeter);
                ComboBox comboBoxMeter = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxMeterSolarDlm" };
                foreach (Meter met in meters) {
                    comboBoxMeter.Items.Add(met.Name);
                }
                // Same select-or-first rule as the wallbox row, applied to meter names.
                if (_dataSet_SolarDlm.Meter != string.Empty) {
                    try { comboBoxMeter.SelectedItem = _dataSet_SolarDlm.Meter; } catch { comboBoxMeter.SelectedIndex = 0; }
                } else if (comboBoxMeter.Items.Count > 0) { comboBoxMeter.SelectedIndex = 0; }
                // Keeps the data set's meter in line with what is shown, exactly as for the
                // wallbox row.
                if (comboBoxMeter.SelectedItem?.ToString() is string stringMeter) {
                    _dataSet_SolarDlm.Meter = stringMeter;
                }
                comboBoxMeter.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxMeter); y += 35;

                Label labelCi = new() { Text = _translator.Translate("cbIpUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelCiSolarDlm" };
                panelMain.Controls.Add(labelCi);
                ComboBox comboBoxCi = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxCiSolarDlm" };
                // Two fixed entries; the Boolean ImbalanceProtection picks "On" for true and "Off"
                // for false, so one of them is always selected.
                comboBoxCi.Items.Add("Off");
                comboBoxCi.Items.Add("On");
                if (_dataSet_SolarDlm.ImbalanceProtection) {
                    comboBoxCi.SelectedItem = "On";
                }
                else {
                    comboBoxCi.SelectedItem = "Off";
                }
                // As with the other rows, the handler is attached after the initial selection so
                // the preset does not count as a user change.
                comboBoxCi.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxCi); y += 35;

                Label labelIn = new() { Text = _translator.Translate("cbItUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelIn" };
                panelMain.Controls.Add(labelIn);
                ComboBox comboBoxIn = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxInSolarDlm" };
                comboBoxIn.Items.Add("Off");
                comboBoxIn.Items.Add("On");
                // Same Off/On mapping as the row above, driven by ItNetworkAvailable.
                if (_dataSet_SolarDlm.ItNetworkAvailable) {
                    comboBoxIn.SelectedItem = "On";
                }
                else {
                    comboBoxIn.SelectedItem = "Off";
                }
                comboBoxIn.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxIn); y += 35;

                Label labelSd = new() { Text = _translator.Translate("cbSclUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelSdSolarDlm" };
                panelMain.Controls.Add(labelSd);
                // Three boxes of width 83 sit at x 505, 588 and 671, covering 249 pixels, about
                // the 250-pixel width of the comboboxes above.
                int w = 83;
                // Text is set in the initializer before TextChanged is attached, so loading the
                // stored limits does not trigger the triple handler.
                TextBox textBoxSd1 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.SubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxSd1SolarDlm" }; 
                TextBox textBoxSd2 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.SubDistributionLimit2.ToString(), Location = new Point(505 + w, y), Name = "textBoxSd2SolarDlm" }; 
                TextBox textBoxSd3 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.SubDistributionLimit3.ToString(), Location = new Point(505 + (2 * w), y), Name = "textBoxSd3SolarDlm" };
                // All three boxes of a row share one handler, so editing any of them can update
                // the whole three-part value.
                textBoxSd1.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxSd2.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxSd3.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                panelMain.Controls.Add(textBoxSd1);
                panelMain.Controls.Add(textBoxSd2);
                panelMain.Controls.Add(textBoxSd3);
                y += 35;

                Label labelOsd = new() { Text = _translator.Translate("cbClUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelOsdSolarDlm" };
                panelMain.Controls.Add(labelOsd);
                w = 83;
                // Same three-box layout and load-before-subscribe order as the row above, filled
                // from the operator limits.
                TextBox textBoxOsd1 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.OperatorSubDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxOsd1SolarDlm" }; 
                TextBox textBoxOsd2 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.OperatorSubDistributionLimit2.ToString(), Location = new Point(505 + w, y), Name = "textBoxOsd2SolarDlm" }; 
                TextBox textBoxOsd3 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.OperatorSubDistributionLimit3.ToString(), Location = new Point(505 + (2 * w), y), Name = "textBoxOsd3SolarDlm" };
                textBoxOsd1.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxOsd2.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxOsd3.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                panelMain.Controls.Add(textBoxOsd1);
                panelMain.Controls.Add(textBoxOsd2);
                panelMain.Controls.Add(textBoxOsd3);
                y += 35;

                Label labelMc = new() { Text = _translator.Translate("cbMccUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelMcSolarDlm" };
                panelMain.Controls.Add(labelMc);
                ComboBox comboBoxMc = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxMcSolarDlm" };
                // Offers whole numbers from 6 to 16 inclusive, 11 entries, as strings.
                for (int i = 6; i <= 16; i++) {
                    comboBoxMc.Items.Add(i.ToString());
                }
                // Preselection only takes hold when MinimumCurrent.ToString() equals one of those
                // strings exactly, such as "10"; the catch falls back to the first entry, "6", if
                // the assignment throws.
                try { comboBoxMc.SelectedItem = _dataSet_SolarDlm.MinimumCurrent.ToString(); } catch { comboBoxMc.SelectedIndex = 0; }
                comboBoxMc.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxMc);
                y += 35;

                Label labelMdl = new() { Text = _translator.Translate("cbMclUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelMdlSolarDlm" };
                panelMain.Controls.Add(labelMdl);
                w = 83;
                // Same three-box layout and load-before-subscribe order, filled from the main
                // distribution limits.
                TextBox textBoxMdl1 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.MainDistributionLimit1.ToString(), Location = new Point(505, y), Name = "textBoxMdl1SolarDlm" }; 
                TextBox textBoxMdl2 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.MainDistributionLimit2.ToString(), Location = new Point(505 + w, y), Name = "textBoxMdl2SolarDlm" }; 
                TextBox textBoxMdl3 = new() { Width = w, Height = 25, Text = _dataSet_SolarDlm.MainDistributionLimit3.ToString(), Location = new Point(505 + (2 * w), y), Name = "textBoxMdl3SolarDlm" };
                textBoxMdl1.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxMdl2.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                textBoxMdl3.TextChanged += new EventHandler(PanelSolarDlmTextBoxTriple_TextChanged);
                panelMain.Controls.Add(textBoxMdl1);
                panelMain.Controls.Add(textBoxMdl2);
                panelMain.Controls.Add(textBoxMdl3);
                y += 35;

                Label labelPs = new() { Text = _translator.Translate("cbPsmUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelPsSolarDlm" };
                panelMain.Controls.Add(labelPs);
                ComboBox comboBoxPs = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxPsSolarDlm" };
                comboBoxPs.Items.Add("No phase switching");
                comboBoxPs.Items.Add("1/3-phase switching");
                // The stored value is matched by its ToString() text, so it only selects an entry
                // when that text equals one of the two item strings exactly.
                try { comboBoxPs.SelectedItem = _dataSet_SolarDlm.PhaseSwitchingMode.ToString(); } catch { comboBoxPs.SelectedIndex = 0; }
                comboBoxPs.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxPs);
                y += 35;

                Label labelScm = new() { Text = _translator.Translate("cbCmUpdateSolarDlmUI"), Font = _labelFont, AutoSize = true, ForeColor = _labelColor, Location = new Point(5, y), Name = "labelScmSolarDlm" };
                panelMain.Controls.Add(labelScm);
                ComboBox comboBoxScm = new() { Width = 250, Height = 25, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(505, y), Name = "comboBoxScmSolarDlm" };
                comboBoxScm.Items.Add("DLM standard");
                comboBoxScm.Items.Add("PV surplus");
                comboBoxScm.Items.Add("PV surplus + grid support");
                // Same text-matching rule as the phase switching row, over three entries.
                try { comboBoxScm.SelectedItem = _dataSet_SolarDlm.SolarChargingMode.ToString(); } catch { comboBoxScm.SelectedIndex = 0; }
                comboBoxScm.SelectedIndexChanged += new EventHandler(PanelSolarDlmComboBox_SelectedIndexChanged);
                panelMain.Controls.Add(comboBoxScm);
                y += 35;

                // Shrinks the panel to the rows actually used: eleven 35-pixel steps from y 5
                // reach 390, plus 20 gives a height of 410.
                panelMain.Height = y + 20;
                flowLayoutPanelMain.Controls.Add(panelMain);
            } catch (System.Exception ex) {
                // Any exception while building the screen is logged here and not rethrown, so the
                // panels may be left partly built.
                LogHelper.Logger.Error(ex, "UpdateSolarDlmUI: Error while saving solar DLM parameters to the wallbox");
            }
        }

        /// <summary>
        /// Disables the five solar DLM control buttons, finding each by the Name given in
        /// UpdateSolarDlmUI; if a name is absent, the lookup returns no Button and that button is
        /// skipped.
        /// </summary>
        private void LockButtonsSolarDlmUI() {            
            try {
                if (flowLayoutPanelControl2.Controls["Back"] is Button buttonBack) {
                    buttonBack.Enabled = false;
                }
                if (flowLayoutPanelControl2.Controls["Save"] is Button buttonSave) {
                    buttonSave.Enabled = false;
                }
                if (flowLayoutPanelControl2.Controls["LoadWallboxValues"] is Button buttonLoadWbValues) {
                    buttonLoadWbValues.Enabled = false;
                }
                if (flowLayoutPanelControl2.Controls["LoadPresetValues"] is Button buttonLoadPresetValues) {
                    buttonLoadPresetValues.Enabled = false;
                }
                if (flowLayoutPanelControl2.Controls["SavePresetValues"] is Button buttonSavePresetValues) {
                    buttonSavePresetValues.Enabled = false;
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "LockButtonsSolarDlmUI: Error");
            }
        }

        /// <summary>
        /// Counterpart to LockButtonsSolarDlmUI: it looks up the same five names in
        /// flowLayoutPanelControl2 and enables each button it finds, skipping names that are
        /// absent.
        /// </summary>
        private void UnlockButtonsSolarDlmUI() {
            try {
                if (flowLayoutPanelControl2.Controls["Back"] is Button buttonBack) {
                    buttonBack.Enabled = true;
                }
                if (flowLayoutPanelControl2.Controls["Save"] is Button buttonSave) {
                    buttonSave.Enabled = true;
                }
                if (flowLayoutPanelControl2.Controls["LoadWallboxValues"] is Button buttonLoadWbValues) {
                    buttonLoadWbValues.Enabled = true;
                }
                if (flowLayoutPanelControl2.Controls["LoadPresetValues"] is Button buttonLoadPresetValues) {
                    buttonLoadPresetValues.Enabled = true;
                }
                if (flowLayoutPanelControl2.Controls["SavePresetValues"] is Button buttonSavePresetValues) {
                    buttonSavePresetValues.Enabled = true;
                }
            } catch (System.Exception ex) {
                LogHelper.Logger.Error(ex, "UnlockButtonsSolarDlmUI: Error");
            }
        }
    }
}
