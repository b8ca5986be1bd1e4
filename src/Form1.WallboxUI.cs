/*
 * Builds the per-wallbox settings screen and sends edited values back to the device.
 * UpdateWallboxUI rebuilds the panels and adds seven action buttons. Each button's tag holds the
 * serial number and an action word. It then reads the wallbox's JSON and lays out groups, sub
 * groups and field inputs top to bottom at a running y offset. Pending edits live in
 * _keyValueItemsToSend, which AddEntryToKeyValueList upserts by key. Each rebuild empties that
 * list, and so does a successful SaveWallboxUI, which joins the entries into a comma-separated run
 * of key/value JSON objects for one REST call. PanelWallboxControlButtons_Click routes the action
 * buttons by their tags, and a separate handler changes a meter's port on the overview screen.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Wallbox_Verwaltungs_Tool.Properties;
using Timer = System.Windows.Forms.Timer;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        // Fonts.
        /// <summary>
        /// Font of the section and group headings (unset: the default font).
        /// </summary>
        private static Font _headingFont;

        /// <summary>
        /// Font of the input labels and sub group headings (unset: the default font).
        /// </summary>
        private static Font _labelFont;

        // Colors.
        /// <summary>
        /// Colour of the section and group headings and of the grid text (unset: the default colour).
        /// </summary>
        private static Color _headingColor;

        /// <summary>
        /// Colour of the sub group headings of the wallbox view (unset: the default colour).
        /// </summary>
        private static Color _subHeadingColor; 

        /// <summary>
        /// Colour of the input labels (unset: the default colour).
        /// </summary>
        private static Color _labelColor;
        
        /// <summary>
        /// Event handler that is triggered when the PanelOverview Port Button is clicked.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        private void PanelOverviewButtonMeterChangePort_Click(object sender, EventArgs e)
        {
            try
            {
                // The `as` cast yields null for a sender that is not a Button, and the else branch
                // below only logs it.
                Button button = sender as Button;
                if (button != null)
                {
                    // The user's raw text is checked by IsValidPortNumber before any meter is
                    // touched. On invalid input only the error box is shown and the configuration
                    // stays as it was.
                    string enteredPortString = InputBox.Show(_translator.Translate("infoMessage1PortEmButtonOverviewUI"), _translator.Translate("infoMessage2PortEmButtonOverviewUI"), MessageBoxPosition());

                    if (IsValidPortNumber(enteredPortString))
                    {
                        // Both default to empty. An untagged button therefore looks for a meter
                        // whose Name is the empty string.
                        var buttonSuffix = string.Empty;
                        var name = string.Empty;

                        var actTag = button.Tag as string;
                        if (actTag != null)
                        {
                            // Tag format is the meter name and a button suffix separated by a space.
                            // A tag without a space makes spl[1] throw, which the outer catch only
                            // logs. Only the first word is compared as the name.
                            var spl = actTag.Split(' ');
                            name = spl[0];
                            buttonSuffix = spl[1];
                        }

                        // Every meter whose Name matches gets the port, so duplicate names are all
                        // changed and UpdateOverviewUI runs once per match. The port is stored as
                        // the entered string, not as a number.
                        foreach (var meter in _actualChargingParkConfiguration.Meters)
                        {
                            if (meter.Name == name)
                            {
                                meter.Port = enteredPortString;
                                UpdateOverviewUI();
                            }
                        }
                    }
                    else
                    {
                        CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUIButtonChangePort"), _translator.Translate("errorMessage2OverviewUIButtonChangePort"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                    }
                }
                else
                {
                    LogHelper.Logger.Error("PanelOverviewButtonMeterChangePort_Click: Button == null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelOverviewButtonMeterChangePort_Click: Error");
            }
        }


        /// <summary>
        /// Updates the UI of the wallbox.
        /// </summary>
        /// <param name="actualWallbox">The actual wallbox to show all the UI for.</param>
        private void UpdateWallboxUI(Wallbox actualWallbox)
        {
            try
            {
                // The active view and the wallbox being shown are recorded before any control is
                // built, so both stay set even if building fails further down and the catch at the
                // end runs.
                _activeUI = ActiveUI.Wallbox;

                _savedWallbox = actualWallbox;

                // Group keys whose whole group is left out. The continue below skips the heading,
                // every sub group and the 35-pixel gap after the group.
                var skipKeys = new List<string> { "devel", "whitelists" };

                // Sub group keys to hide inside the current group. The list is cleared and
                // refilled from the switch each time a group passes the skipKeys check.
                var skipAdditionalKeys = new List<string>();

                // Running y position of the next row. Headings add 20, input rows add 35, and each
                // finished group adds 35. Example: one group with one sub group and one string
                // field puts the heading at 5, the sub heading at 25 and the field row at 45. The
                // offset then ends at 80 and becomes 115 after the group gap, so the panel height
                // is 135.
                long nextControlStartHeight = 5;

                // Runs on every rebuild, including the Reload action, which calls this method
                // again, before any new control is added to the three panels.
                ClearAndDisposeControls(flowLayoutPanelMain);
                this.flowLayoutPanelMain.AutoScroll = true;

                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                // Pending edits are dropped because the rebuilt inputs show the values just read
                // from the device. Unsaved changes from an earlier view are never sent.
                _keyValueItemsToSend.Clear();

                // Add back button.
                Button backButton = new Button()
                {
                    Text = _translator.Translate("backButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "Back",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                // All seven buttons share one handler. It splits the tag at spaces and takes part
                // 0 as the serial and part 1 as the action, so a serial number that contains a
                // space would not match any wallbox or action.
                backButton.Click += PanelWallboxControlButtons_Click;

                // Add save button.
                Button saveButton = new Button()
                {
                    Text = _translator.Translate("saveButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "Save",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                saveButton.Click += PanelWallboxControlButtons_Click;

                // Add reload button.
                Button reloadButton = new Button()
                {
                    Text = _translator.Translate("reloadButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "Reload",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                reloadButton.Click += PanelWallboxControlButtons_Click;

                // Add reboot button.
                Button rebootButton = new Button()
                {
                    Text = _translator.Translate("rebootButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "Reboot",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                rebootButton.Click += PanelWallboxControlButtons_Click;

                // Add soft reboot button.
                Button softRebootButton = new Button()
                {
                    Text = _translator.Translate("softRebootButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "SoftReboot",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                softRebootButton.Click += PanelWallboxControlButtons_Click;

                // Add operator reset button.
                Button operatorResetButton = new Button()
                {
                    Text = _translator.Translate("operatorResetButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "OperatorReset",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                operatorResetButton.Click += PanelWallboxControlButtons_Click;

                // Add delete button.
                Button deleteDataButton = new Button()
                {
                    Text = _translator.Translate("deleteButtonUpdateWallboxUI"),
                    Tag = actualWallbox.SerialNumber + " " + "DeleteData",
                    BackColor = Color.White,
                    UseVisualStyleBackColor = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                deleteDataButton.Click += PanelWallboxControlButtons_Click;

                // The order of the Add calls is the left-to-right order of the buttons in the flow
                // panel.
                this.flowLayoutPanelControl2.Controls.Add(backButton);
                this.flowLayoutPanelControl2.Controls.Add(saveButton);
                this.flowLayoutPanelControl2.Controls.Add(reloadButton);
                this.flowLayoutPanelControl2.Controls.Add(rebootButton);
                this.flowLayoutPanelControl2.Controls.Add(softRebootButton);
                this.flowLayoutPanelControl2.Controls.Add(operatorResetButton);
                this.flowLayoutPanelControl2.Controls.Add(deleteDataButton);

                // The settings panel is built only when SynchronizeJsonData returns true.
                // Otherwise only the action buttons are shown and the main panel stays empty.
                if (actualWallbox.SynchronizeJsonData())
                {
                    // The height of 250 is temporary; it is replaced by the computed offset before
                    // the panel is added.
                    Panel panelWallbox = new Panel()
                    {
                        Width = 800,
                        Height = 250,
                        BorderStyle = BorderStyle.FixedSingle,
                        Tag = actualWallbox.SerialNumber
                    };

                    // The root is read after synchronisation, so the layout reflects the document
                    // that call left in WallboxJsonDoc.
                    JsonElement root = actualWallbox.WallboxJsonDoc.RootElement;

                    // Check if the JsonDocument has the "groups" property
                    if (root.TryGetProperty("groups", out JsonElement groups))
                    {
                        // Iterate through the "groups" array.
                        foreach (JsonElement group in groups.EnumerateArray())
                        {
                            // A group with a missing or non-string label or key is only logged.
                            // Its sub groups are still processed below, and the group gap is still
                            // added.
                            if (group.TryGetProperty("label", out var labelGroup) && group.TryGetProperty("key", out var keyGroup))
                            {
                                // Check if both the group label and group key are strings.
                                if (labelGroup.ValueKind == JsonValueKind.String && keyGroup.ValueKind == JsonValueKind.String)
                                {
                                    var actKey = keyGroup.GetString();
                                    if (actKey != null && skipKeys.Contains(actKey))
                                    {
                                        // This continue belongs to the group loop, so a skipped
                                        // group adds no controls and no height at all.
                                        continue;
                                    }
                                    else
                                    {
                                        skipAdditionalKeys.Clear();
                                        // Only the five group keys listed here hide sub groups.
                                        // For any other group the list stays empty and all its sub
                                        // groups are shown.
                                        switch (keyGroup.GetString())
                                        {
                                            case "network":
                                                skipAdditionalKeys.Add("config");
                                                skipAdditionalKeys.Add("wan_router");
                                                skipAdditionalKeys.Add("gsm");
                                                skipAdditionalKeys.Add("usb");
                                                break;
                                            case "backend":
                                                skipAdditionalKeys.Add("meter");
                                                skipAdditionalKeys.Add("banner");
                                                break;
                                            case "authorization":
                                                skipAdditionalKeys.Add("giroe_settings");
                                                break;
                                            case "loadmanagement":
                                                skipAdditionalKeys.Add("PriorityBasedSlaveList");
                                                break;
                                            case "system":
                                                skipAdditionalKeys.Add("password");
                                                skipAdditionalKeys.Add("Geolocation");
                                                skipAdditionalKeys.Add("widget_system_maintenance");
                                                skipAdditionalKeys.Add("widget_firmware_update");
                                                skipAdditionalKeys.Add("widget_certificate_handling");
                                                break;
                                        }

                                        // The heading is added only after the skip checks, at the
                                        // current offset. The offset then moves down 20 for the
                                        // next row.
                                        Label labelGroupLabel = new Label()
                                        {
                                            Text = labelGroup.GetString(),
                                            Font = _headingFont,
                                            AutoSize = true,
                                            ForeColor = _headingColor,
                                            Location = new Point(5, (int)nextControlStartHeight)
                                        };
                                        panelWallbox.Controls.Add(labelGroupLabel);
                                        nextControlStartHeight = nextControlStartHeight + 20;
                                    }
                                }
                                else
                                {
                                    LogHelper.Logger.Error("UpdateWallboxUI: Error 2 while creating a group label.");
                                }
                            }
                            else
                            {
                                LogHelper.Logger.Error("UpdateWallboxUI: Error 1 while creating a group label.");
                            }

                            // EnumerateArray throws if sub_groups or fields is not an array. That
                            // exception is not caught per field but by the outermost catch, which
                            // shows the error box, and the panel is never added to the main
                            // layout.
                            if (group.TryGetProperty("sub_groups", out var subGroups))
                            {
                                foreach (JsonElement subGroup in subGroups.EnumerateArray())
                                {
                                    if (subGroup.TryGetProperty("label", out var labelSubGroup) && subGroup.TryGetProperty("key", out var keySubGroup))
                                    {
                                        // Check if both the sub group label and sub group key are strings.
                                        if (labelSubGroup.ValueKind == JsonValueKind.String && keySubGroup.ValueKind == JsonValueKind.String)
                                        {
                                            var actKey = keySubGroup.GetString();
                                            // This continue belongs to the sub group loop, so a
                                            // hidden sub group adds neither its heading nor any of
                                            // its fields.
                                            if (actKey != null && skipAdditionalKeys.Contains(actKey))
                                            {
                                                continue;
                                            }

                                            Label labelSubGroupLabel = new Label()
                                            {
                                                Text = labelSubGroup.GetString(),
                                                Font = _labelFont,
                                                AutoSize = true,
                                                ForeColor = _subHeadingColor,
                                                Location = new Point(5, (int)nextControlStartHeight)
                                            };
                                            panelWallbox.Controls.Add(labelSubGroupLabel);
                                            nextControlStartHeight = nextControlStartHeight + 20;
                                        }
                                        else
                                        {
                                            LogHelper.Logger.Error("UpdateWallboxUI: Error 2 while creating a sub group label.");
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Logger.Error("UpdateWallboxUI: Error 1 while creating a sub group label.");
                                    }

                                    // Fields are read even when the sub group's label or key was
                                    // invalid; only a key in skipAdditionalKeys suppresses them.
                                    if (subGroup.TryGetProperty("fields", out var fields))
                                    {
                                        foreach (JsonElement field in fields.EnumerateArray())
                                        {
                                            // Each field has its own try, so an exception while
                                            // building one field is logged and the loop goes on
                                            // with the next field. Controls already added for that
                                            // field stay in the panel.
                                            try
                                            {
                                                if (field.TryGetProperty("label", out var labelField)
                                                    && field.TryGetProperty("key", out var keyField)
                                                    && field.TryGetProperty("type", out var typeField))
                                                {
                                                    // These properties are optional. When one is
                                                    // missing, TryGetProperty leaves a default
                                                    // JsonElement whose ValueKind is Undefined. Calling
                                                    // GetString or GetInt32 on such a value throws, and
                                                    // the per-field catch handles it.
                                                    field.TryGetProperty("description", out var descriptionField);
                                                    field.TryGetProperty("mode", out var modeField);
                                                    field.TryGetProperty("value", out var valueField);

                                                    field.TryGetProperty("role", out var roleField);


                                                    // Check if the field label, field key and field type are strings.
                                                    if (labelField.ValueKind == JsonValueKind.String
                                                        && keyField.ValueKind == JsonValueKind.String
                                                        && typeField.ValueKind == JsonValueKind.String)
                                                    {
                                                        // A field with a null or empty label is dropped
                                                        // completely: no label, no input, no added height.
                                                        if (labelField.GetString() == null || labelField.GetString() == string.Empty)
                                                        {
                                                            continue;
                                                        }

                                                        // Fields whose role is exactly "manufacturer+" are
                                                        // hidden. A missing or non-string role does not hide
                                                        // the field.
                                                        if (roleField.ValueKind == JsonValueKind.String && roleField.GetString() == "manufacturer+")
                                                        {
                                                            continue;
                                                        }

                                                        // The types table, doubleEntryPassword, "No Data"
                                                        // and action are left out here, before any control
                                                        // is created. Only the remaining types reach the
                                                        // switch below.
                                                        if (typeField.GetString() != "table" && typeField.GetString() != "doubleEntryPassword" && typeField.GetString() != "No Data" && typeField.GetString() != "action")
                                                        {
                                                            Label labelFieldLabel = new Label()
                                                            {
                                                                Text = labelField.GetString(),
                                                                AutoSize = true,
                                                                ForeColor = _labelColor,
                                                                Location = new Point(5, (int)nextControlStartHeight),
                                                            };
                                                            panelWallbox.Controls.Add(labelFieldLabel);
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }

                                                        // A type without a case goes to the default branch.
                                                        // There the label added above stays, no input is
                                                        // created and the offset does not advance.
                                                        switch (typeField.GetString())
                                                        {
                                                            case "string":
                                                                // The Tag holds the serial and the JSON key
                                                                // separated by a space, and Name holds the bare key,
                                                                // so handlers and lookups can tell inputs apart. A
                                                                // JSON null value yields a null string, and the
                                                                // TextBox shows it as empty text.
                                                                TextBox textBox = new TextBox()
                                                                {
                                                                    Text = valueField.GetString(),
                                                                    Width = 200,
                                                                    Height = 25,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString()
                                                                };
                                                                // The handler is attached after Text is set in the
                                                                // initializer, so filling in the device value does
                                                                // not raise TextChanged and puts nothing into the
                                                                // pending list.
                                                                textBox.TextChanged += PanelWallboxTextBox_TextChanged;
                                                                panelWallbox.Controls.Add(textBox);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            case "password":
                                                                // No PasswordChar is set, so the value is shown as
                                                                // plain text. Only the attached change handler
                                                                // differs from the string case.
                                                                textBox = new TextBox()
                                                                {
                                                                    Text = valueField.GetString(),
                                                                    Width = 200,
                                                                    Height = 25,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString()
                                                                };
                                                                textBox.TextChanged += PanelWallboxTextBoxPw_TextChanged;
                                                                panelWallbox.Controls.Add(textBox);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            case "enum":
                                                                // The visible combo lists the option labels and the
                                                                // hidden one lists the matching numeric values in
                                                                // the same order. Index i in one therefore
                                                                // corresponds to index i in the other. Both carry
                                                                // the same Tag, and the hidden one's Name is the key
                                                                // plus " X".
                                                                ComboBox comboBox = new ComboBox()
                                                                {
                                                                    Width = 200,
                                                                    Height = 25,
                                                                    DropDownStyle = ComboBoxStyle.DropDownList,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString()
                                                                };

                                                                ComboBox hiddenComboBox = new ComboBox()
                                                                {
                                                                    Width = 66,
                                                                    Height = 25,
                                                                    DropDownStyle = ComboBoxStyle.DropDownList,
                                                                    Location = new Point(705, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString() + " X",
                                                                    Visible = false
                                                                };

                                                                // Stays 0, the first option, when no option value
                                                                // equals the field's current value.
                                                                int selectedIndex = 0;


                                                                if (field.TryGetProperty("options", out JsonElement options))
                                                                {
                                                                    int actualOptionValue = 0;
                                                                    string actualOptionLabel = string.Empty;

                                                                    foreach (JsonElement option in options.EnumerateArray())
                                                                    {
                                                                        try
                                                                        {
                                                                            // An option with a missing value or label is added
                                                                            // to neither combo, and neither is one whose value
                                                                            // is not an Int32, because GetInt32 throws before
                                                                            // the Add calls. This keeps both lists the same
                                                                            // length.
                                                                            if (option.TryGetProperty("value", out JsonElement optionValueElement) && option.TryGetProperty("label", out JsonElement optionLabelElement))
                                                                            {
                                                                                actualOptionValue = optionValueElement.GetInt32();
                                                                                var optionLabelText = optionLabelElement.GetString();
                                                                                if (optionLabelText != null)
                                                                                {
                                                                                    actualOptionLabel = optionLabelText;
                                                                                }
                                                                                comboBox.Items.Add(actualOptionLabel);
                                                                                hiddenComboBox.Items.Add(actualOptionValue.ToString());
                                                                                // This comparison runs after both Add calls. If the
                                                                                // field's own value is missing or not an integer,
                                                                                // the option stays listed and the catch only skips
                                                                                // updating the selection. Example: options with
                                                                                // values 0 and 16 and a field value of 16 give
                                                                                // selectedIndex 1.
                                                                                if (valueField.GetInt32() == actualOptionValue)
                                                                                {
                                                                                    selectedIndex = comboBox.Items.Count - 1;
                                                                                }
                                                                            }
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            LogHelper.Logger.Error(ex, "UpdateWallboxUI: Error while filling combo box");
                                                                        }
                                                                    }
                                                                }

                                                                // If no option was added, setting index 0 on an
                                                                // empty list throws ArgumentOutOfRangeException. The
                                                                // per-field catch then logs it, and neither combo
                                                                // box is added to the panel.
                                                                comboBox.SelectedIndex = selectedIndex;
                                                                hiddenComboBox.SelectedIndex = selectedIndex;

                                                                // Subscribing after the initial selection keeps that
                                                                // selection from raising SelectedIndexChanged, so
                                                                // only a choice the user makes can queue a value.
                                                                comboBox.SelectedIndexChanged += PanelWallboxComboBox_SelectedIndexChanged;
                                                                panelWallbox.Controls.Add(comboBox);
                                                                panelWallbox.Controls.Add(hiddenComboBox);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            case "int":
                                                                // GetInt32 throws for a missing, fractional or
                                                                // non-numeric value. In that case the per-field
                                                                // catch skips this input.
                                                                TextBox textBoxInt = new TextBox()
                                                                {
                                                                    Text = valueField.GetInt32().ToString(),
                                                                    Width = 200,
                                                                    Height = 25,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString()
                                                                };
                                                                textBoxInt.TextChanged += PanelWallboxTextBoxInt_TextChanged;
                                                                panelWallbox.Controls.Add(textBoxInt);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            case "triple":
                                                                // Three 66-pixel boxes sit at x 505, 571 and 637,
                                                                // covering 198 pixels, almost the 200-pixel width of
                                                                // the other inputs. They are named key plus " 1", "
                                                                // 2" and " 3" and share one change handler.
                                                                int textBoxTripleWidth = 66;
                                                                int textBoxTripleValue1 = 0;
                                                                int textBoxTripleValue2 = 0;
                                                                int textBoxTripleValue3 = 0;

                                                                try
                                                                {
                                                                    // Values are read in order and any failure stops the
                                                                    // reading, with the catch ignoring the error.
                                                                    // Example: the array [7,8] sets 7 and 8, then index
                                                                    // 2 throws, so the third box shows 0. A value that
                                                                    // is not an array leaves all three boxes at 0.
                                                                    if (valueField.ValueKind == JsonValueKind.Array)
                                                                    {
                                                                        textBoxTripleValue1 = valueField[0].GetInt32();
                                                                        textBoxTripleValue2 = valueField[1].GetInt32();
                                                                        textBoxTripleValue3 = valueField[2].GetInt32();
                                                                    }
                                                                }
                                                                catch { }

                                                                TextBox textBoxTriple1 = new TextBox()
                                                                {
                                                                    Text = textBoxTripleValue1.ToString(),
                                                                    Width = textBoxTripleWidth,
                                                                    Height = 25,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString() + " 1"
                                                                };

                                                                TextBox textBoxTriple2 = new TextBox()
                                                                {
                                                                    Text = textBoxTripleValue2.ToString(),
                                                                    Width = textBoxTripleWidth,
                                                                    Height = 25,
                                                                    Location = new Point(505 + textBoxTripleWidth, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString() + " 2"
                                                                };

                                                                TextBox textBoxTriple3 = new TextBox()
                                                                {
                                                                    Text = textBoxTripleValue3.ToString(),
                                                                    Width = textBoxTripleWidth,
                                                                    Height = 25,
                                                                    Location = new Point(505 + textBoxTripleWidth + textBoxTripleWidth, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString() + " 3"
                                                                };

                                                                textBoxTriple1.TextChanged += PanelWallboxTextBoxTriple_TextChanged;
                                                                textBoxTriple2.TextChanged += PanelWallboxTextBoxTriple_TextChanged;
                                                                textBoxTriple3.TextChanged += PanelWallboxTextBoxTriple_TextChanged;
                                                                panelWallbox.Controls.Add(textBoxTriple1);
                                                                panelWallbox.Controls.Add(textBoxTriple2);
                                                                panelWallbox.Controls.Add(textBoxTriple3);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            case "action":
                                                                Button button = new Button
                                                                {
                                                                    Text = labelField.ToString(),
                                                                    BackColor = Color.LightGray,
                                                                    TextAlign = ContentAlignment.MiddleCenter,
                                                                    Enabled = true,
                                                                    Width = 200,
                                                                    Height = 25,
                                                                    Location = new Point(505, (int)nextControlStartHeight),
                                                                    Tag = actualWallbox.SerialNumber + " " + keyField.GetString(),
                                                                    Name = keyField.GetString()
                                                                };
                                                                button.Click += PanelWallboxButtonAction_Click;
                                                                panelWallbox.Controls.Add(button);
                                                                nextControlStartHeight = nextControlStartHeight + 35;
                                                                break;

                                                            default:
                                                                LogHelper.Logger.Error("UpdateWallboxUI: unknown type:" + typeField.GetString());
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        LogHelper.Logger.Error("UpdateWallboxUI: Error 2 while creating a field label.");
                                                    }
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("UpdateWallboxUI: Error 1 while creating a field data.");
                                                    try
                                                    {
                                                        field.TryGetProperty("key", out keyField);
                                                        if (keyField.ValueKind == JsonValueKind.String)
                                                        {
                                                            LogHelper.Logger.Error(keyField.GetString() ?? string.Empty);
                                                        }
                                                    }
                                                    catch
                                                    { }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogHelper.Logger.Error(ex.ToString(), "UpdateWallboxUI: Error 1 while field parsing.");
                                            }
                                        }
                                    }
                                }
                            }
                            // Adds 35 pixels after every group that was not skipped by skipKeys,
                            // whether or not it produced any visible rows.
                            nextControlStartHeight = nextControlStartHeight + 35;
                        }
                    }

                    try
                    {
                        // The panel's Name is the serial number, matching the Tag set when the
                        // panel was created.
                        panelWallbox.Name = actualWallbox.SerialNumber;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "UpdateWallboxUI: Error while setting panel name to wallbox serial name.");
                    }

                    // The final offset plus a 20-pixel margin gives the panel's height, so the
                    // main panel's scroll range fits the content.
                    panelWallbox.Height = (int)nextControlStartHeight + 20;
                    this.flowLayoutPanelMain.Controls.Add(panelWallbox);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UpdateWallboxUI: Error");
                // The outer catch covers the whole rebuild, including non-array sub_groups or
                // fields and the option loop setup. When it runs, the action buttons may already
                // be visible while the settings panel is not.
                CustomMessageBox.Show(_translator.Translate("errorMessage1WallboxUI"), _translator.Translate("errorMessage2WallboxUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }


        /// <summary>
        /// Sets the parameters to the wallbox.
        /// </summary>
        /// <param name="actualWallbox">The actual wallbox to set the parameters to.</param>
        private void SaveWallboxUI(Wallbox actualWallbox)
        {
            // Collects the pending entries as JSON objects separated by commas, with no
            // surrounding brackets. Example: an int entry k1=16 followed by a string entry k2=x
            // gives {"key":"k1","value":16},{"key":"k2","value":"x"}. An empty list produces an
            // empty string, which is still passed to the REST call.
            var keyString = string.Empty;
            var isFirstItem = true;

            try
            {
                foreach (var item in _keyValueItemsToSend)
                {
                    // The first entry gets no leading comma. Every later entry is preceded by one
                    // before its type is examined.
                    if (isFirstItem == true)
                    {
                        isFirstItem = false;
                    }
                    else
                    {
                        keyString = keyString + ",";
                    }

                    switch (item.Type)
                    {
                        case "int":
                        case "enum":
                            // int and enum values are written bare through ToString, so they
                            // appear as JSON numbers. The key is inserted as-is between quotes.
                            keyString = keyString + "{\"key\":\"" + item.Key + "\",\"value\":";
                            keyString = keyString + item.Value.ToString();
                            keyString = keyString + "}";
                            break;

                        case "string":
                        case "password":
                        case "doubleEntryPassword":
                            keyString = keyString + "{\"key\":\"" + item.Key + "\",\"value\":";
                            // String-like values go through JsonSerializer, so they are wrapped in
                            // quotes with special characters escaped. This keeps user text from
                            // breaking the object.
                            keyString = keyString + JsonSerializer.Serialize(item.Value.ToString());
                            keyString = keyString + "}";
                            break;

                        case "triple":
                            keyString = keyString + "{\"key\":\"" + item.Key + "\",\"value\":";
                            // The triple value is inserted verbatim, so its ToString result must
                            // already be valid JSON at this position, such as an array of three
                            // numbers.
                            keyString = keyString + item.Value.ToString();
                            keyString = keyString + "}";
                            break;

                        case "table":
                            break;

                        case "No Data":
                            break;
                    }
                }

                // The whole batch is sent in one call. The list is cleared only on success, so
                // after a failure the same edits stay pending and a later Save sends them again.
                if (actualWallbox.RestSetMultipleParameter(keyString, MessageBoxPosition(), _translator) == true)
                {
                    CustomMessageBox.Show(_translator.Translate("infoMessage1SaveWallboxUI"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                    _keyValueItemsToSend.Clear();
                }
                else
                {
                    CustomMessageBox.Show(_translator.Translate("infoMessage2SaveWallboxUI"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SaveWallboxUI: Error while saving parameters to the wallbox");
                // Exceptions from building the string or from the REST call end up here. The
                // pending list is not cleared in that case either.
                CustomMessageBox.Show(_translator.Translate("errorMessage1SaveWallboxUI"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        /// <summary>
        /// Modifies the key value list by adding or replacing a key value pair.
        /// </summary>
        /// <param name="key">The key to add or replace.</param>
        /// <param name="value">The value to add or replace.</param>
        /// <param name="type">The type to add or replace.</param>
        /// <returns>A boolean if the operation was successful.</returns>
        private bool AddEntryToKeyValueList(string key, object value, string type)
        {
            // Upserts by key with a linear search. The first entry with an equal key gets the new
            // value, and otherwise a new item is appended. The type recorded when the key was
            // first added is kept on later updates, and this method never creates two entries with
            // the same key. Example: adding k1=5 and then k1=7 leaves a single k1 entry holding 7.
            var result = false;
            var found = false;
            try
            {
                foreach (var item in _keyValueItemsToSend)
                {
                    if (item.Key == key)
                    {
                        found = true;
                        item.Value = value;
                        break;
                    }
                }
                if (found == false)
                {
                    var newItem = new KeyValueItem(key, value, type);
                    _keyValueItemsToSend.Add(newItem);
                }
                // true is returned whenever no exception occurred, whether the key was updated or
                // appended.
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "AddEntryToKeyValueList: Error");
            }
            return result;
        }

        /// <summary>
        /// Event callback if one of the control buttons (back, save, reload, reboot, soft reboot, operator reset, delete data) was pressed in wallbox settings.
        /// </summary>
        /// <param name="sender">The handover parameters.</param>
        /// <param name="e">The handover parameters.</param>
        private void PanelWallboxControlButtons_Click(object sender, EventArgs e)
        {
            // The outer try catches failures before the action runs, such as a bad cast. The inner
            // try catches failures of the action itself with its own log text.
            try
            {
                Button button = sender as Button;
                if (button != null)
                {
                    try
                    {
                        var actWallboxSerial = string.Empty;
                        var actAction = string.Empty;

                        var actTag = button.Tag as string;
                        if (actTag != null)
                        {
                            // The tag written in UpdateWallboxUI is the serial, a space and the
                            // action word. A tag without a space makes spl[1] throw, and the inner
                            // catch logs it.
                            var spl = actTag.Split(' ');
                            actWallboxSerial = spl[0];
                            actAction = spl[1];
                        }

                        switch (actAction)
                        {
                            // Back returns to the overview without using the serial.
                            case "Back":
                                UpdateOverviewUI();
                                break;

                            case "Save":
                                // Every wallbox with a matching serial is saved. The pending list
                                // is shared, so each match would receive the same batch of edits.
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (wallbox.SerialNumber == actWallboxSerial)
                                    {
                                        SaveWallboxUI(wallbox);
                                    }
                                }
                                break;

                            case "Reload":
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (wallbox.SerialNumber == actWallboxSerial)
                                    {
                                        // Reload rebuilds the whole view, which also discards any
                                        // pending edits.
                                        UpdateWallboxUI(wallbox);
                                    }
                                }
                                break;

                            case "Reboot":
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (wallbox.SerialNumber == actWallboxSerial)
                                    {
                                        var isRebooting = false;
                                        // Reboot and SoftReboot send their command at once, with
                                        // no confirmation dialog.
                                        wallbox.RestPostSpecialCommand("reboot_requested", ref isRebooting);
                                    }
                                }
                                break;

                            case "SoftReboot":
                                foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                {
                                    if (wallbox.SerialNumber == actWallboxSerial)
                                    {
                                        var isRebooting = false;
                                        wallbox.RestPostSpecialCommand("soft_reboot_requested", ref isRebooting);
                                    }
                                }
                                break;

                            case "OperatorReset":
                                // OperatorReset and DeleteData act only after the user confirms
                                // with OK. Cancel or closing the dialog leaves the wallbox
                                // untouched.
                                if (CustomMessageBox.Show(_translator.Translate("operatorResetPanelWallboxControlButtons"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator) == DialogResult.OK)
                                {
                                    foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                    {
                                        if (wallbox.SerialNumber == actWallboxSerial)
                                        {
                                            var isRebooting = false;
                                            wallbox.RestPostSpecialCommand("operator_reset_requested", ref isRebooting);
                                        }
                                    }
                                }
                                break;

                            case "DeleteData":
                                if (CustomMessageBox.Show(_translator.Translate("privateDataResetPanelWallboxControlButtons"), string.Empty, CustomMessageBox.CustomMessageBoxButtons.OkCancel, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator) == DialogResult.OK)
                                {
                                    foreach (var wallbox in _actualChargingParkConfiguration.Wallboxes)
                                    {
                                        if (wallbox.SerialNumber == actWallboxSerial)
                                        {
                                            var isRebooting = false;
                                            // The special command string selects the device
                                            // action; each of the four command-sending actions
                                            // posts its own command name.
                                            wallbox.RestPostSpecialCommand("delete_data_requested", ref isRebooting);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised by any of the actions above are only logged; the user sees
                        // no message from this handler.
                        LogHelper.Logger.Error(ex, "PanelWallboxControlButtons_Click: Error while trying to do action from control panel button.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "PanelWallboxControlButtons_Click: Error");
            }
        }
    }
}
