namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        #region UI Whitelist view

        /// <summary>
        /// The scenes of the whitelist view. The first three follow the source radio buttons and
        /// lock the view until a whitelist is loaded or targets are checked; the two target
        /// scenes follow a loaded whitelist; updateLastScene shows the last scene again.
        /// </summary>
        enum UI_Whitelist_ActiveScene
        {
            loadWhitelistFromWallbox,
            loadWhitelistFromFile,
            deleteWhitelist,
            targetSelectSourceWallbox,
            targetSelectSourceFile,
            updateLastScene
        }

        /// <summary>
        /// The last scene set by UI_Whitelist_SceneBuilder, shown again for updateLastScene.
        /// </summary>
        private UI_Whitelist_ActiveScene _whitelistLastScene = UI_Whitelist_ActiveScene.loadWhitelistFromWallbox;

        /// <summary>
        /// Rebuilds the whitelist view from scratch each time it is shown. The handlers of
        /// Form1.Whitelist.cs find the controls by Name as direct children of panelWhitelist, the
        /// status text box in flowLayoutPanelControl. The view starts with the wallbox as source.
        /// </summary>
        /// <param name="config">The charging park whose wallboxes are listed.</param>
        private void UI_Whitelist_whitelistModificationUI(ChargingParkConfiguration config)
        {
            try
            {
                _savedActiveUI = _activeUI;
                _activeUI = ActiveUI.Whitelist;

                int y = 5;

                // The click handler splits the Tag on a space and reads the second part as the
                // operation, so this prefix must not contain a space.
                string uiTag = "xxxxxx-xxx";

                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = false;

                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                #region Control Elemente

                // Control buttons: the Name is the key UI_Whitelist_SceneBuilder looks up, the Tag
                // carries the operation for UI_Whitelist_PanelWhitelistControlButtons_Click.
                Button backButton = new()
                {
                    Text = _translator.Translate("backButton"),
                    Name = "Back",
                    Tag = uiTag + " " + "Back",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                backButton.Click += UI_Whitelist_PanelWhitelistControlButtons_Click;

                Button saveButton = new()
                {
                    Text = _translator.Translate("saveButtonUI_Whitelist_whitelistModificationUI"),
                    Name = "Save",
                    Tag = uiTag + " " + "Save",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = false,
                    Width = 200,
                    Height = 70
                };
                saveButton.Click += UI_Whitelist_PanelWhitelistControlButtons_Click;

                // The status line, which UI_Whitelist_WriteUserInformationToTextBox finds by the
                // name textBoxWhitelist. Saving and deleting append one line per wallbox, hence
                // the scroll bar.
                TextBox textBoxControl = new()
                {
                    Multiline = true,
                    Height = 90,
                    Width = 340,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Vertical,
                    BackColor = Color.White,
                    Name = "textBoxWhitelist"
                };
                flowLayoutPanelControl.Controls.Add(textBoxControl);

                flowLayoutPanelControl2.Controls.Add(backButton);
                flowLayoutPanelControl2.Controls.Add(saveButton);

                #endregion

                Panel panelWhitelist = new Panel() { Width = 840, Height = 740, BorderStyle = BorderStyle.FixedSingle, Name = "panelWhitelist" };

                Label labelWhitelist = new()
                {
                    Text = _translator.Translate("whiteListItem"),
                    Font = _headingFont,
                    AutoSize = true,
                    ForeColor = _headingColor,
                    Location = new Point(5, y),
                    Name = "labelWhitelist"
                };
                panelWhitelist.Controls.Add(labelWhitelist);

                // Source: each radio button has its action control beside it. All three radio
                // buttons sit in panelWhitelist, so they form one group. The handler tells them
                // apart by Name.
                y += 35;
                RadioButton radioButtonSourceWallbox = new()
                {
                    Text = _translator.Translate("rbSourceWallboxUI_Whitelist_whitelistModificationUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, y),
                    Checked = true,
                    Name = "radioButtonSourceWallbox"
                };
                radioButtonSourceWallbox.CheckedChanged += UI_Whitelist_RadioButton_SelectedChanged;
                panelWhitelist.Controls.Add(radioButtonSourceWallbox);

                ComboBox comboBoxWallboxWhitelist = new()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new Point(505, y),
                    Name = "comboBoxWallboxWhitelist"
                };
                // Item 0 is the "select" entry, so item i + 1 is Wallboxes[i].
                comboBoxWallboxWhitelist.Items.Add(_translator.Translate("cbSelectUI_Whitelist_whitelistModificationUI"));
                foreach (Wallbox wallbox in config.Wallboxes)
                {
                    comboBoxWallboxWhitelist.Items.Add(wallbox.SerialNumber);
                }
                comboBoxWallboxWhitelist.SelectedIndex = 0;
                // Subscribed after the initial selection, so it does not reach the handler.
                comboBoxWallboxWhitelist.SelectedIndexChanged += UI_Whitelist_PanelWhitelistControlComboBox_SelectedIndexChanged;
                panelWhitelist.Controls.Add(comboBoxWallboxWhitelist);

                y += 35;
                RadioButton radioButtonSourceFile = new()
                {
                    Text = _translator.Translate("rbSourceFileUI_Whitelist_whitelistModificationUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, y),
                    Name = "radioButtonSourceFile"
                };
                radioButtonSourceFile.CheckedChanged += UI_Whitelist_RadioButton_SelectedChanged;
                panelWhitelist.Controls.Add(radioButtonSourceFile);

                Button buttonLoadFromFile = new()
                {
                    Text = _translator.Translate("loadFromFileButtonUI_Whitelist_whitelistModificationUI"),
                    BackColor = Color.White,
                    Width = 250,
                    Height = 30,
                    Location = new Point(505, y),
                    Name = "buttonLoadFromFileWhitelist"
                };
                buttonLoadFromFile.Click += UI_Whitelist_ButtonLoadFromFile_Click;
                panelWhitelist.Controls.Add(buttonLoadFromFile);

                y += 35;
                RadioButton radioButtonDeleteWhitelist = new()
                {
                    Text = _translator.Translate("rbDeleteWhitelistUI_Whitelist_whitelistModificationUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, y),
                    Name = "radioButtonDeleteWhitelist"
                };
                radioButtonDeleteWhitelist.CheckedChanged += UI_Whitelist_RadioButton_SelectedChanged;
                panelWhitelist.Controls.Add(radioButtonDeleteWhitelist);

                Button buttonDeleteWhitelists = new()
                {
                    Text = _translator.Translate("deleteButtonUI_Whitelist_whitelistModificationUI"),
                    BackColor = Color.White,
                    Width = 250,
                    Height = 30,
                    Location = new Point(505, y),
                    Name = "buttonDeleteWhitelists"
                };
                buttonDeleteWhitelists.Click += UI_Whitelist_ButtonDeleteWhitelists_Click;
                panelWhitelist.Controls.Add(buttonDeleteWhitelists);

                // Targets:
                y += 50;
                Label labelTargets = new()
                {
                    Text = _translator.Translate("lbTargetsUI_Whitelist_whitelistModificationUI"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, y),
                    Name = "labelTargetsWhitelist"
                };
                panelWhitelist.Controls.Add(labelTargets);

                CheckBox checkBoxSelectAllTargets = new()
                {
                    Text = _translator.Translate("selectAllUI_Whitelist_whitelistModificationUI"),
                    AutoSize = true,
                    Location = new Point(505, y),
                    Name = "checkBoxSelectAllTargets"
                };
                // Click, not CheckedChanged: the ItemCheck handler sets Checked itself, and unticking
                // one target would otherwise untick them all.
                checkBoxSelectAllTargets.Click += UI_Whitelist_TargetSelectAllCheckBox_CheckedChanged;
                panelWhitelist.Controls.Add(checkBoxSelectAllTargets);

                y += 35;
                CheckedListBox targetSelectListBoxWallboxWhitelist = new()
                {
                    Width = 830,
                    Height = 120,
                    Location = new Point(5, y),
                    CheckOnClick = true,
                    Name = "targetSelectListBoxWallboxWhitelist"
                };
                // The handlers take item i to be Wallboxes[i], so the order must stay the same.
                foreach (Wallbox wallbox in config.Wallboxes)
                {
                    targetSelectListBoxWallboxWhitelist.Items.Add(wallbox.SerialNumber);
                }
                targetSelectListBoxWallboxWhitelist.ItemCheck += UI_Whitelist_TargetSelectListBox_ItemCheck;
                panelWhitelist.Controls.Add(targetSelectListBoxWallboxWhitelist);

                // Whitelist table:
                y += 135;
                Button buttonSaveToFile = new()
                {
                    Text = _translator.Translate("saveToFileButtonUI_Whitelist_whitelistModificationUI"),
                    BackColor = Color.White,
                    Width = 250,
                    Height = 30,
                    Location = new Point(5, y),
                    Name = "buttonSaveToFileWhitelist"
                };
                buttonSaveToFile.Click += UI_Whitelist_ButtonWhitelistSaveToFile_Click;
                panelWhitelist.Controls.Add(buttonSaveToFile);

                // The columns come from the table UI_Whitelist_UpdateDataGridViewWhitelist binds:
                // ID, Number, Name, Tag type. The grid stays editable, since the Save handlers read
                // the edited cells.
                y += 40;
                DataGridView dgvWallboxWhitelist = new()
                {
                    Font = _gridFont,
                    ForeColor = _headingColor,
                    BackgroundColor = _gridBackColor,
                    Location = new Point(5, y),
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                    Height = panelWhitelist.Height - y - 20,
                    Width = panelWhitelist.Width - 10,
                    Name = "dgvWallboxWhitelist"
                };
                panelWhitelist.Controls.Add(dgvWallboxWhitelist);

                // Added before the grid is filled and the scene is set, since both look the
                // controls up through flowLayoutPanelMain.
                flowLayoutPanelMain.Controls.Add(panelWhitelist);

                UI_Whitelist_UpdateDataGridViewWhitelist(new List<Wallbox.WhitelistEntry>());

                UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene.loadWhitelistFromWallbox);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_whitelistModificationUI: Error");
            }
        }

        /// <summary>
        /// Shows, hides and enables the parts of the whitelist view for the scene. The source
        /// scenes lock the targets, the table and Save until a whitelist is loaded; Save and the
        /// delete button need at least one checked target. Only a new scene writes its hint to
        /// the text box (replacing the text) and, for the wallbox source, resets the combo box to
        /// the "select" entry; updateLastScene only refreshes the states of the last scene.
        /// </summary>
        /// <param name="scene">The scene to show.</param>
        private void UI_Whitelist_SceneBuilder(UI_Whitelist_ActiveScene scene)
        {
            try
            {
                bool newScene = scene != UI_Whitelist_ActiveScene.updateLastScene;

                if (newScene)
                {
                    _whitelistLastScene = scene;
                }
                else
                {
                    scene = _whitelistLastScene;
                }

                Panel? panelWhitelist = flowLayoutPanelMain.Controls["panelWhitelist"] as Panel;

                if (panelWhitelist == null)
                {
                    LogHelper.Logger.Error("UI_Whitelist_SceneBuilder: Main panel not found.");
                    return;
                }

                if (panelWhitelist.Controls["comboBoxWallboxWhitelist"] is ComboBox comboBoxWallboxWhitelist
                    && panelWhitelist.Controls["buttonLoadFromFileWhitelist"] is Button buttonLoadFromFile
                    && panelWhitelist.Controls["buttonDeleteWhitelists"] is Button buttonDeleteWhitelists
                    && panelWhitelist.Controls["checkBoxSelectAllTargets"] is CheckBox checkBoxSelectAllTargets
                    && panelWhitelist.Controls["targetSelectListBoxWallboxWhitelist"] is CheckedListBox targetSelectListBoxWallboxWhitelist
                    && panelWhitelist.Controls["buttonSaveToFileWhitelist"] is Button buttonSaveToFile
                    && panelWhitelist.Controls["dgvWallboxWhitelist"] is DataGridView dgvWallboxWhitelist
                    && flowLayoutPanelControl2.Controls["Save"] is Button saveButton)
                {
                    bool sourceWallbox = scene == UI_Whitelist_ActiveScene.loadWhitelistFromWallbox || scene == UI_Whitelist_ActiveScene.targetSelectSourceWallbox;
                    bool sourceFile = scene == UI_Whitelist_ActiveScene.loadWhitelistFromFile || scene == UI_Whitelist_ActiveScene.targetSelectSourceFile;
                    bool deleteScene = scene == UI_Whitelist_ActiveScene.deleteWhitelist;
                    bool whitelistLoaded = scene == UI_Whitelist_ActiveScene.targetSelectSourceWallbox || scene == UI_Whitelist_ActiveScene.targetSelectSourceFile;
                    bool anyTargetChecked = targetSelectListBoxWallboxWhitelist.CheckedItems.Count > 0;

                    // Source controls: only the one beside the checked radio button is shown.
                    comboBoxWallboxWhitelist.Visible = sourceWallbox;
                    buttonLoadFromFile.Visible = sourceFile;
                    buttonDeleteWhitelists.Visible = deleteScene;
                    buttonDeleteWhitelists.Enabled = anyTargetChecked;

                    // Targets can be chosen once there is something to write or to delete.
                    targetSelectListBoxWallboxWhitelist.Enabled = whitelistLoaded || deleteScene;
                    checkBoxSelectAllTargets.Enabled = whitelistLoaded || deleteScene;

                    // The table has no use when deleting.
                    dgvWallboxWhitelist.Visible = !deleteScene;
                    dgvWallboxWhitelist.Enabled = whitelistLoaded;
                    buttonSaveToFile.Visible = !deleteScene;
                    buttonSaveToFile.Enabled = whitelistLoaded;

                    saveButton.Enabled = whitelistLoaded && anyTargetChecked;

                    if (newScene)
                    {
                        switch (scene)
                        {
                            case UI_Whitelist_ActiveScene.loadWhitelistFromWallbox:
                                // Unhooked while resetting, so the reset does not reach the
                                // combo box handler, which would set this scene again.
                                comboBoxWallboxWhitelist.SelectedIndexChanged -= UI_Whitelist_PanelWhitelistControlComboBox_SelectedIndexChanged;
                                comboBoxWallboxWhitelist.SelectedIndex = 0;
                                comboBoxWallboxWhitelist.SelectedIndexChanged += UI_Whitelist_PanelWhitelistControlComboBox_SelectedIndexChanged;

                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info1UI_Whitelist_SceneBuilder"), true, true);
                                break;
                            case UI_Whitelist_ActiveScene.loadWhitelistFromFile:
                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info2UI_Whitelist_SceneBuilder"), true, true);
                                break;
                            case UI_Whitelist_ActiveScene.deleteWhitelist:
                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info3UI_Whitelist_SceneBuilder"), true, true);
                                break;
                            default:
                                UI_Whitelist_WriteUserInformationToTextBox(_translator.Translate("info4UI_Whitelist_SceneBuilder"), true, true);
                                break;
                        }
                    }
                }
                else
                {
                    LogHelper.Logger.Error("UI_Whitelist_SceneBuilder: Control not found.");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UI_Whitelist_SceneBuilder: Error");
            }
        }

        #endregion
    }
}
