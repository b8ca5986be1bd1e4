/*
 * Builds the DLM settings screen and keeps its combo box choices in sync with the solar DLM data
 * set. UpdateDlmUI empties the three flow layout panels and refills them: five action buttons, a
 * read-only hint box, and one bordered panel of labelled rows. The rows read their starting values
 * from _dataSet_Dlm and list choices from the wallboxes and meters in
 * _actualChargingParkConfiguration. Handlers are attached only after each control is filled, so
 * building the screen does not fire them. LockButtonsDlmUI and UnlockButtonsDlmUI find the action
 * buttons by the Names given in UpdateDlmUI and toggle whichever are present.
 */
using System.Text.RegularExpressions;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Routes a combo box change into _dataSet_SolarDlm by switching on the sender's Name, so
        /// each combo box must carry one of the exact names below. Senders that are not ComboBoxes
        /// are ignored without logging. Any exception, such as a failed number conversion, is
        /// caught and logged, and the data set keeps its previous value for that field.
        /// </summary>
        private void PanelSolarDlmComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    // A null SelectedItem, as after clearing the selection, is logged and nothing
                    // is written.
                    if (comboBox.SelectedItem?.ToString() is string selectedItem)
                    {
                        // Guards against a cleared selection (index -1) reaching the switch.
                        if (comboBox.SelectedIndex >= 0)
                        {
                            switch (comboBox.Name)
                            {
                                // Names ending in "SolarDlm" are matched here; a combo box with
                                // any other name ends in the default branch and only logs.
                                case "comboBoxWallboxSolarDlm":
                                    _dataSet_SolarDlm.Wallbox = selectedItem;
                                    break;
                                case "comboBoxMeterSolarDlm":
                                    _dataSet_SolarDlm.Meter = selectedItem;
                                    break;
                                case "comboBoxCiSolarDlm":
                                    // Only the exact texts "On" and "Off" change the flag; any
                                    // other text leaves ImbalanceProtection as it was.
                                    if (selectedItem == "On")
                                        _dataSet_SolarDlm.ImbalanceProtection = true;
                                    else if (selectedItem == "Off")
                                        _dataSet_SolarDlm.ImbalanceProtection = false;
                                    break;
                                case "comboBoxInSolarDlm":
                                    // Same mapping as the imbalance case: "On" sets true, "Off"
                                    // sets false, and anything else is ignored.
                                    if (selectedItem == "On")
                                        _dataSet_SolarDlm.ItNetworkAvailable = true;
                                    else if (selectedItem == "Off")
                                        _dataSet_SolarDlm.ItNetworkAvailable = false;
                                    break;
                                case "comboBoxMcSolarDlm":
                                    // The item text must be a whole number such as "10"; otherwise
                                    // Convert.ToInt32 throws, the catch below logs it, and
                                    // MinimumCurrent is unchanged.
                                    _dataSet_SolarDlm.MinimumCurrent = Convert.ToInt32(selectedItem);
                                    break;
                                case "comboBoxPsSolarDlm":
                                    _dataSet_SolarDlm.PhaseSwitchingMode = selectedItem;
                                    break;
                                case "comboBoxScmSolarDlm":
                                    _dataSet_SolarDlm.SolarChargingMode = selectedItem;
                                    break;
                                // Reached when a combo box wired to this handler has a name not
                                // listed above, for example a newly added control whose case was
                                // never written.
                                default:
                                    LogHelper.Logger.Error("PanelSolarDlmComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error - default reached");
                                    break;
                            }
                        }
                        else
                            LogHelper.Logger.Error("PanelSolarDlmComboBox_SelectedIndexChanged: ComboBox SelectedIndex < 0");
                    }
                    else
                        LogHelper.Logger.Error("PanelSolarDlmComboBox_SelectedIndexChanged: ComboBox SelectedItem == null");
                }
            }
            catch (Exception ex)
            {
                // Keeps a UI event from propagating an exception; the error is only logged.
                LogHelper.Logger.Error(ex, "PanelSolarDlmComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error");
            }
        }

        /// <summary>
        /// Rebuilds the whole DLM screen from scratch on every call, so any unsaved state held only
        /// in controls is lost. Rows are placed top to bottom at x 5 for labels and x 505 for
        /// inputs, and the panel height is set at the end from the final row position. The master
        /// wallbox is resolved and written back before the slave list is built, because the slave
        /// list leaves out the current master.
        /// </summary>
        private void UpdateDlmUI()
        {
            try
            {
                // Marks the DLM screen as active before any control is built.
                _activeUI = ActiveUI.Dlm;

                // Vertical cursor for the next row; each single-line row advances it by 35 pixels.
                int posY = 5;

                // Each button's Tag is this prefix, a space and the button's Name.
                string uiTag = "xxxxxx-xxx";

                // Old controls are removed and disposed first so that repeated calls do not stack
                // a second copy of the screen.
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = false;

                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                // Control buttons:
                Button backButton = new()
                {
                    Text = _translator.Translate("backButtonUpdateDlmUI"),
                    Name = "Back",
                    Tag = uiTag + " " + "Back",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleRight,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                // The Names given to the buttons are the keys LockButtonsDlmUI and
                // UnlockButtonsDlmUI look them up by, so renaming one here stops it from being
                // locked or unlocked.
                backButton.Click += PanelDlmControlButtons_Click;

                Button saveButton = new()
                {
                    Text = _translator.Translate("saveButtonUpdateDlmUI"),
                    Name = "Save",
                    Tag = uiTag + " " + "Save",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleRight,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                saveButton.Click += PanelDlmControlButtons_Click;

                Button loadWbValuesButton = new()
                {
                    Text = _translator.Translate("loadWbValuesButtonUpdateDlmUI"),
                    Name = "LoadWallboxValues",
                    Tag = uiTag + " " + "LoadWallboxValues",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleRight,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                loadWbValuesButton.Click += PanelDlmControlButtons_Click;

                Button loadPresetValuesButton = new()
                {
                    Text = _translator.Translate("loadPresetValuesButtonUpdateDlmUI"),
                    Name = "LoadPresetValues",
                    Tag = uiTag + " " + "LoadPresetValues",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleRight,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                loadPresetValuesButton.Click += PanelDlmControlButtons_Click;

                Button savePresetValuesButton = new()
                {
                    Text = _translator.Translate("savePresetValuesButtonUpdateDlmUI"),
                    Name = "SavePresetValues",
                    Tag = uiTag + " " + "SavePresetValues",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleRight,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                savePresetValuesButton.Click += PanelDlmControlButtons_Click;

                // Control textbox:
                TextBox textBoxControl = new()
                {
                    Multiline = true,
                    Height = 90,
                    Width = 340,
                    ReadOnly = true,
                    BackColor = Color.White,
                    Name = "textBoxDlm",
                    Text = _translator.Translate("controlTextBoxDlmUI")
                };

                // UI panel:
                flowLayoutPanelControl.Controls.Add(textBoxControl);

                // UI panel-2:
                flowLayoutPanelControl2.Controls.Add(backButton);
                // The order of these calls is the order in which the flow panel lays out the
                // buttons.
                flowLayoutPanelControl2.Controls.Add(saveButton);
                flowLayoutPanelControl2.Controls.Add(loadWbValuesButton);
                flowLayoutPanelControl2.Controls.Add(loadPresetValuesButton);
                flowLayoutPanelControl2.Controls.Add(savePresetValuesButton);

                // Main panel:
                Panel dlmPanel = new Panel
                {
                    Width = 840,
                    Height = 740,
                    BorderStyle = BorderStyle.FixedSingle,
                    Name = "panelDlm"
                };

                // Collect all defined wallboxes:
                var allWallboxes = _actualChargingParkConfiguration.Wallboxes;

                // Collect all defined meters:
                var allMeters = _actualChargingParkConfiguration.Meters;

                // MASTER WALLBOX SECTION:
                Label labelMasterSection = new()
                {
                    Text = _translator.Translate("cbMasterSectionUpdateDlmUI"),
                    Font = _headingFont,
                    AutoSize = true,
                    ForeColor = _headingColor,
                    Location = new(5, posY),
                    Name = "labelMasterSectionDlm"
                };
                dlmPanel.Controls.Add(labelMasterSection);

                // Master wallbox:
                posY += 35;
                Label labelWallboxMaster = new()
                {
                    Text = _translator.Translate("cbMasterWallboxUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelWallboxMasterDlm"
                };
                dlmPanel.Controls.Add(labelWallboxMaster);

                ComboBox comboBoxWallboxMaster = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new(505, posY),
                    Name = "comboBoxWallboxMasterDlm"
                };

                // One entry per configured wallbox, identified by serial number.
                foreach (var wallbox in allWallboxes)
                {
                    comboBoxWallboxMaster.Items.Add(wallbox.SerialNumber);
                }

                // Set selected item:
                if (_dataSet_Dlm.MasterWallbox != string.Empty)
                {
                    try
                    {
                        comboBoxWallboxMaster.SelectedItem = _dataSet_Dlm.MasterWallbox;
                    }
                    catch
                    {
                        comboBoxWallboxMaster.SelectedIndex = 0;
                    }
                }
                // Covers every path that left nothing selected. Example: stored master empty with
                // three wallboxes configured, index 0 is chosen and the first serial becomes the
                // master. With no wallboxes, the selection stays -1 and the stored master is not
                // touched.
                if (comboBoxWallboxMaster.SelectedIndex < 0 && comboBoxWallboxMaster.Items.Count > 0)
                    comboBoxWallboxMaster.SelectedIndex = 0;

                // Set use variable:
                if (comboBoxWallboxMaster.SelectedItem?.ToString() is string selectedMaster)
                {
                    // Writes the shown choice back so the data set matches the screen even when
                    // the fallback picked a different wallbox; the slave list below depends on
                    // this value.
                    _dataSet_Dlm.MasterWallbox = selectedMaster;
                }

                // Add event handler for SelectedIndexChanged:
                comboBoxWallboxMaster.SelectedIndexChanged += new EventHandler(PanelDlmComboBox_SelectedIndexChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(comboBoxWallboxMaster);

                // Group identification number:
                posY += 35;
                // Group ID row: a free-text box whose TextChanged handler is attached only after
                // the stored value has been filled in.
                Label labelGroupId = new()
                {
                    Text = _translator.Translate("cbGroupIdUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelGroupIdDlm"
                };
                dlmPanel.Controls.Add(labelGroupId);

                TextBox textBoxGroupId = new()
                {
                    Width = 250,
                    Height = 25,
                    Text = _dataSet_Dlm.GroupId.ToString(),
                    Location = new(505, posY),
                    Name = "textBoxGroupIdDlm"
                };
                // Attached after Text is set, so filling the box does not count as an edit.
                textBoxGroupId.TextChanged += new EventHandler(PanelDlmTextBox_TextChanged);
                dlmPanel.Controls.Add(textBoxGroupId);

                // Check imbalance:
                posY += 35;
                Label labelCi = new()
                {
                    Text = _translator.Translate("cbImbalanceProtectionUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelCiDlm"
                };
                dlmPanel.Controls.Add(labelCi);

                ComboBox comboBoxCi = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new(505, posY),
                    Name = "comboBoxCiDlm"
                };
                // "Off" is index 0 and "On" index 1; the stored flag picks between them by text.
                comboBoxCi.Items.Add("Off");
                comboBoxCi.Items.Add("On");

                // Set selected item:
                if (_dataSet_Dlm.ImbalanceProtection)
                    comboBoxCi.SelectedItem = "On";
                else
                    comboBoxCi.SelectedItem = "Off";

                // Add event handler (SelectedIndexChanged):
                comboBoxCi.SelectedIndexChanged += new EventHandler(PanelDlmComboBox_SelectedIndexChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(comboBoxCi);

                // IT network:
                posY += 35;
                Label labelIn = new()
                {
                    Text = _translator.Translate("cbItNetworkUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelIn"
                };
                dlmPanel.Controls.Add(labelIn);

                // IT network row, built the same way as the imbalance row with the same two items.
                ComboBox comboBoxIn = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new(505, posY),
                    Name = "comboBoxInDlm"
                };
                comboBoxIn.Items.Add("Off");
                comboBoxIn.Items.Add("On");

                // Set selected item:
                if (_dataSet_Dlm.ItNetworkAvailable)
                    comboBoxIn.SelectedItem = "On";
                else
                    comboBoxIn.SelectedItem = "Off";

                // Add event handler (SelectedIndexChanged):
                comboBoxIn.SelectedIndexChanged += new EventHandler(PanelDlmComboBox_SelectedIndexChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(comboBoxIn);

                // Sub distribution limit:
                posY += 35;
                Label labelSd = new Label
                {
                    Text = _translator.Translate("cbSclUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelSdDlm"
                };
                dlmPanel.Controls.Add(labelSd);

                // Three narrow boxes, one per limit value, at x 505, 588 and 671, each 83 wide, so
                // they end at 754 and line up with the 250-wide combo boxes that end at 755.
                TextBox textBoxSd1 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.SubDistributionLimit1.ToString(),
                    Location = new(505, posY),
                    Name = "textBoxSd1Dlm"
                };
                TextBox textBoxSd2 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.SubDistributionLimit2.ToString(),
                    Location = new(588, posY),
                    Name = "textBoxSd2Dlm"
                };
                TextBox textBoxSd3 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.SubDistributionLimit3.ToString(),
                    Location = new(671, posY),
                    Name = "textBoxSd3Dlm"
                };

                // Add event handler (TextChanged):
                textBoxSd1.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                // All three boxes share one handler, which receives the individual box as sender.
                textBoxSd2.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                textBoxSd3.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(textBoxSd1);
                dlmPanel.Controls.Add(textBoxSd2);
                dlmPanel.Controls.Add(textBoxSd3);

                // Operator sub distribution limit:
                posY += 35;
                Label labelOsd = new Label
                {
                    Text = _translator.Translate("cbClUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelOsdDlm"
                };
                dlmPanel.Controls.Add(labelOsd);

                // Operator limit row, using the same three-box layout and handler as the row
                // above.
                TextBox textBoxOsd1 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.OperatorSubDistributionLimit1.ToString(),
                    Location = new(505, posY),
                    Name = "textBoxOsd1Dlm"
                };
                TextBox textBoxOsd2 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.OperatorSubDistributionLimit2.ToString(),
                    Location = new(588, posY),
                    Name = "textBoxOsd2Dlm"
                };
                TextBox textBoxOsd3 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.OperatorSubDistributionLimit3.ToString(),
                    Location = new(671, posY),
                    Name = "textBoxOsd3Dlm"
                };

                // Add event handler (TextChanged):
                textBoxOsd1.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                textBoxOsd2.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                textBoxOsd3.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(textBoxOsd1);
                dlmPanel.Controls.Add(textBoxOsd2);
                dlmPanel.Controls.Add(textBoxOsd3);

                // Minimum current control:
                posY += 35;
                Label labelMc = new()
                {
                    Text = _translator.Translate("cbMccUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelMcDlm"
                };
                dlmPanel.Controls.Add(labelMc);

                ComboBox comboBoxMc = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new(505, posY),
                    Name = "comboBoxMcDlm"
                };

                // Offers 11 items, "6" through "16", stored as text so they can be matched against
                // MinimumCurrent.ToString().
                for (int i = 6; i <= 16; i++)
                {
                    comboBoxMc.Items.Add(i.ToString());
                }

                // Set selected item:
                try
                {
                    // If MinimumCurrent is outside 6–16 (for example 32), no item matches. Unlike
                    // the master row, the shown value is not written back to the data set.
                    comboBoxMc.SelectedItem = _dataSet_Dlm.MinimumCurrent.ToString();
                }
                catch
                {
                    comboBoxMc.SelectedIndex = 0;
                }

                // Add event handler (SelectedIndexChanged):
                comboBoxMc.SelectedIndexChanged += new EventHandler(PanelDlmComboBox_SelectedIndexChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(comboBoxMc);

                // Meter control:
                posY += 35;
                Label labelMeter = new()
                {
                    Text = _translator.Translate("cbMeterUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelMeterDlm"
                };
                dlmPanel.Controls.Add(labelMeter);

                ComboBox comboBoxMeter = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new(505, posY),
                    Name = "comboBoxMeterDlm"
                };

                // "No Meter" is added first so that index 0, the fallback used below, means no
                // meter rather than the first real meter.
                comboBoxMeter.Items.Add("No Meter");

                foreach (var meter in allMeters)
                {
                    comboBoxMeter.Items.Add(meter.Name);
                }

                // An empty stored meter selects "No Meter"; a stored name is looked up among the
                // meter names.
                if (_dataSet_Dlm.Meter != string.Empty)
                {
                    try
                    {
                        comboBoxMeter.SelectedItem = _dataSet_Dlm.Meter;
                    }
                    catch
                    {
                        comboBoxMeter.SelectedIndex = 0;
                    }
                }
                else
                    comboBoxMeter.SelectedIndex = 0;

                // Add event handler (SelectedIndexChanged):
                comboBoxMeter.SelectedIndexChanged += new EventHandler(PanelDlmComboBox_SelectedIndexChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(comboBoxMeter);

                // Main distribution limit:
                posY += 35;
                Label labelMdl = new()
                {
                    Text = _translator.Translate("cbMclUpdateDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelMdlDlm"
                };
                dlmPanel.Controls.Add(labelMdl);

                // Main distribution limit row, using the same three-box layout and handler as the
                // other limit rows.
                TextBox textBoxMdl1 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.MainDistributionLimit1.ToString(),
                    Location = new(505, posY),
                    Name = "textBoxMdl1Dlm"
                };
                TextBox textBoxMdl2 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.MainDistributionLimit2.ToString(),
                    Location = new(588, posY),
                    Name = "textBoxMdl2Dlm"
                };
                TextBox textBoxMdl3 = new()
                {
                    Width = 83,
                    Height = 25,
                    Text = _dataSet_Dlm.MainDistributionLimit3.ToString(),
                    Location = new(671, posY),
                    Name = "textBoxMdl3Dlm"
                };

                // Add event handler (TextChanged):
                textBoxMdl1.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                textBoxMdl2.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);
                textBoxMdl3.TextChanged += new EventHandler(PanelDlmTextBoxTriple_TextChanged);

                // Add to UI panel:
                dlmPanel.Controls.Add(textBoxMdl1);
                dlmPanel.Controls.Add(textBoxMdl2);
                dlmPanel.Controls.Add(textBoxMdl3);

                // SLAVE WALLBOX SECTION:
                posY += 35;
                // Starts the slave section directly below the last master-section row.
                Label labelSlaveSection = new()
                {
                    Text = _translator.Translate("cbSlaveSectionUpdateDlmUI"),
                    Font = _headingFont,
                    AutoSize = true,
                    ForeColor = _headingColor,
                    Location = new(5, posY),
                    Name = "labelMasterSectionDlm"
                };
                dlmPanel.Controls.Add(labelSlaveSection);

                // Slave wallbox:
                posY += 35;
                // MaximumSize caps the label at 500 pixels wide so long translated text wraps
                // instead of running into the input column at x 505.
                Label labelWallboxSlave = new()
                {
                    Text = _translator.Translate("cbSlaveWallboxSolarDlmUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    MaximumSize = new(500, 0),
                    ForeColor = _labelColor,
                    Location = new(5, posY),
                    Name = "labelWallboxSlaveDlm"
                };
                dlmPanel.Controls.Add(labelWallboxSlave);

                CheckedListBox checkedListBoxWallboxSlave = new()
                {
                    Width = 250,
                    ItemHeight = 20,
                    Location = new(505, posY),
                    CheckOnClick = true,
                    Name = "checkedListBoxWallboxSlaveDlm"
                };

                // Leaves out the master resolved above, so one wallbox cannot be offered as both
                // master and slave.
                foreach (var wallbox in allWallboxes)
                {
                    // Don't add wallbox if already in master mode:
                    if (wallbox.SerialNumber != _dataSet_Dlm.MasterWallbox)
                        checkedListBoxWallboxSlave.Items.Add(wallbox.SerialNumber);
                }

                // Fix size to items:
                checkedListBoxWallboxSlave.Height = 20 * checkedListBoxWallboxSlave.Items.Count;
                // Sizes the list at 20 pixels per item. Example: 4 slaves give 80; 1 slave gives
                // 20 and 0 slaves give 0, and both are raised to 30.
                if (checkedListBoxWallboxSlave.Height <= 20)
                    checkedListBoxWallboxSlave.Height = 30;

                // Add to UI panel:
                dlmPanel.Controls.Add(checkedListBoxWallboxSlave);

                // The list is taller than a single row, so the cursor moves past its full height.
                // Example: the list starts at posY 390, and with 4 items (80 high) posY becomes
                // 505.
                posY += 35 + checkedListBoxWallboxSlave.Height;

                // Ticks each listed serial that is already stored as a slave. This runs before the
                // handler is attached, so restoring the ticks does not fire it. A stored slave
                // equal to the current master is not in the list and therefore stays unticked.
                for (int i = 0; i < checkedListBoxWallboxSlave.Items.Count; i++)
                {
                    string? slaveSerial = checkedListBoxWallboxSlave.Items[i].ToString();
                    if (slaveSerial != null && _dataSet_Dlm.SlaveWallboxes.Contains(slaveSerial))
                        checkedListBoxWallboxSlave.SetItemChecked(i, true);
                }

                // Add event handler (SelectedIndexChanged):
                checkedListBoxWallboxSlave.SelectedIndexChanged += new EventHandler(PanelDlmCheckedListBox_SelectedIndexChanged);

                // Replaces the initial height of 740 with one that fits the rows. Example: with
                // posY 505 the panel becomes 525 high.
                dlmPanel.Height = posY + 20;

                // Add UI:
                flowLayoutPanelMain.Controls.Add(dlmPanel);
            }
            catch (Exception ex)
            {
                // Any failure while building is only logged, which can leave the screen partly
                // built.
                LogHelper.Logger.Error(ex, "UpdateDlmUI: Update DLM UI error");
            }
        }

        /// <summary>
        /// Disables the five action buttons found by Name in the second control panel. If the DLM
        /// screen has not been built or was replaced, a lookup returns null and that button is
        /// skipped.
        /// </summary>
        private void LockButtonsDlmUI()
        {
            try
            {
                // The string indexer returns the first control with this Name, or null when none
                // exists; the "as" cast also yields null if that control is not a Button.
                Button? backButton = flowLayoutPanelControl2.Controls["Back"] as Button;
                Button? saveButton = flowLayoutPanelControl2.Controls["Save"] as Button;
                Button? loadWbValuesButton = flowLayoutPanelControl2.Controls["LoadWallboxValues"] as Button;
                Button? loadPresetValuesButton = flowLayoutPanelControl2.Controls["LoadPresetValues"] as Button;
                Button? savePresetValuesButton = flowLayoutPanelControl2.Controls["SavePresetValues"] as Button;

                // Back:
                if (backButton != null)
                    backButton.Enabled = false;
                // Save:
                if (saveButton != null)
                    saveButton.Enabled = false;
                // Preset values:
                if (loadWbValuesButton != null)
                    loadWbValuesButton.Enabled = false;
                if (loadPresetValuesButton != null)
                    loadPresetValuesButton.Enabled = false;
                if (savePresetValuesButton != null)
                    savePresetValuesButton.Enabled = false;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "LockButtonsDlmUI: Error");
            }
        }

        /// <summary>
        /// Re-enables the same five buttons LockButtonsDlmUI disables, looked up the same way;
        /// buttons that cannot be found are skipped.
        /// </summary>
        private void UnlockButtonsDlmUI()
        {
            try
            {
                Button? backButton = flowLayoutPanelControl2.Controls["Back"] as Button;
                Button? saveButton = flowLayoutPanelControl2.Controls["Save"] as Button;
                Button? loadWbValuesButton = flowLayoutPanelControl2.Controls["LoadWallboxValues"] as Button;
                Button? loadPresetValuesButton = flowLayoutPanelControl2.Controls["LoadPresetValues"] as Button;
                Button? savePresetValuesButton = flowLayoutPanelControl2.Controls["SavePresetValues"] as Button;

                // Back:
                if (backButton != null)
                    backButton.Enabled = true;
                // Save:
                if (saveButton != null)
                    saveButton.Enabled = true;
                // Unlike in LockButtonsDlmUI, the wallbox-values and preset buttons have no
                // heading comment here, but they are handled the same way.
                if (loadWbValuesButton != null)
                    loadWbValuesButton.Enabled = true;
                if (loadPresetValuesButton != null)
                    loadPresetValuesButton.Enabled = true;
                if (savePresetValuesButton != null)
                    savePresetValuesButton.Enabled = true;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UnlockButtonsDlmUI: Error");
            }
        }
    }
}
