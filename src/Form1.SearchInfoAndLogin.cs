/*
 * Discovers wallboxes over mDNS, builds the FAQ, imprint, terms and login pages of the main form,
 * and switches the menus after a login. WallboxSearch fills the shared _dnsDataList.
 * ReturnDiscoveredWallboxes, run from timerWallboxSearch_Tick, turns those entries into Wallbox
 * objects and asks the user box by box whether to add each unknown one to
 * _actualChargingParkConfiguration. Each page builder first clears the three flow layout panels,
 * so every call replaces the view shown before, and records the new page in _activeUI.
 * UpdateUserUI empties the configuration and hides the main menus; PanelUserButtonLogIn_Click
 * finds that page's controls by their Name values, checks the login and shows the menus that fit
 * the user's level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RestSharp;
using System.Text.Json;
using System.Net;
using System.Net.Mail;
using OperatingSystem = System.OperatingSystem;
using Zeroconf;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Appends text plus CR LF to textBoxInfo from any thread. On a worker thread the call goes
        /// through Invoke to SetTextBox_Append_CRLF with textBoxInfo as the target, so the work
        /// runs on the thread that owns the control; Invoke blocks the caller until it has run.
        /// </summary>
        public void SetTextBoxInfo_Append_CRLF(string text)
        {
            if (textBoxInfo.InvokeRequired)
            {
                var d = new SetTextBoxCallback(SetTextBox_Append_CRLF);
                Invoke(d, new object[] { textBoxInfo, text });
            }
            else
            {
                textBoxInfo.AppendText(text + "\r\n");
            }
        }
        /// <summary>
        /// Sets the selected index of any combo box from any thread. When the caller is not on the
        /// control's thread it re-enters itself through Invoke, and that second pass takes the else
        /// branch.
        /// </summary>
        public void SetComboBoxSelectedItem(ComboBox comboBox, int itemIndex)
        {
            if (comboBox.InvokeRequired)
            {
                var d = new SetComboBoxSelectedItemCallback(SetComboBoxSelectedItem);
                Invoke(d, new object[] { comboBox, itemIndex });
            }
            else
            {
                // An index outside -1 to Items.Count - 1 makes the setter throw. The exception is
                // logged and the selection stays as it was, so the caller never learns that it
                // failed.
                try
                {
                    comboBox.SelectedIndex = itemIndex;
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Error(e, "SetComboBoxSelectedItem: Error");
                }
            }
        }

        /// <summary>
        /// Replaces the contents of _dnsDataList with the wallboxes that answer an mDNS query for
        /// HTTP services on the local network. The list is cleared before the await, so code that
        /// reads it while the scan is still running sees it empty or partly filled.
        /// ReturnDiscoveredWallboxes uses whatever the list holds when it runs.
        /// </summary>
        private async Task WallboxSearch()
        {
            _dnsDataList.Clear();

            // Zeroconf scans for five seconds per attempt with two retries. Hosts whose display
            // name fails IsValidWbName are dropped, so other HTTP devices on the network never
            // reach the list.
            foreach (var resp in await ZeroconfResolver.ResolveAsync("_http._tcp.local.", TimeSpan.FromSeconds(5), 2))
            {
                if (IsValidWbName(resp.DisplayName))
                {
                    // The mDNS display name is stored as the entry's serial number and the
                    // responder's IP address as its address; ReturnDiscoveredWallboxes reads them
                    // back as SerialNumber and Ip.
                    _dnsDataList.Add(new MdnsDataStruct(resp.DisplayName.ToString(), resp.IPAddress.ToString()));
                }
            }
        }

        /// <summary>
        /// Compares the mDNS results with the current charging park configuration and lets the user
        /// accept each unknown wallbox. It then reports the outcome in one message and redraws the
        /// overview. Because it shows modal dialogs, it has to run on the UI thread.
        /// </summary>
        private void ReturnDiscoveredWallboxes()
        {
            try
            {
                // foundNew records that at least one unknown box was seen, and foundNewAdded that
                // the user accepted at least one; together they select the closing message.
                var discoveredWallboxes = new List<Wallbox>();
                bool foundNew = false;
                bool foundNewAdded = false;

                //Erstelle eine liste mit den gefundenen Wallboxen
                if (_dnsDataList.Count != 0)
                {
                    // Each mDNS entry becomes a Wallbox built from its serial number and IP. With
                    // an empty list the loop below does nothing and foundNew stays false, which
                    // leads to the message that no new box was found.
                    foreach (var d in _dnsDataList)
                    {
                        discoveredWallboxes.Add(new Wallbox(d.SerialNumber, d.Ip));
                    }
                }

                foreach (var discoveredWallbox in discoveredWallboxes)
                {
                    // Boxes that IsWallboxOnList already reports are skipped without a question.
                    // Each unknown one gets its own Yes/No dialog whose caption is the serial
                    // number, a slash and the IP address.
                    if (!_actualChargingParkConfiguration.IsWallboxOnList(discoveredWallbox))
                    {
                        //Neue Box erkannt
                        foundNew = true;
                        //Einzeln Bestätigen
                        var result = CustomMessageBox.Show(_translator.Translate("infoMessage1ReturnDiscoveredWallboxes"), discoveredWallbox.SerialNumber + "/" + discoveredWallbox.IpAddress, CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Question, MessageBoxPosition(), _translator);
                        if (result == DialogResult.Yes)
                        {
                            // Only a Yes answer adds the box. No leaves the configuration
                            // unchanged for this box, but the box still counts as found.
                            _actualChargingParkConfiguration.AddWallboxToList(discoveredWallbox);
                            foundNewAdded = true;
                        }
                    }
                }
                // The three conditions exclude each other, so only one message appears. Example:
                // two new boxes, one accepted, one declined gives foundNew and foundNewAdded both
                // true, so only the "added" message shows.
                if (foundNew & foundNewAdded)
                {
                    //Neue Box hinzugefügt
                    CustomMessageBox.Show(_translator.Translate("infoMessage2ReturnDiscoveredWallboxes"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                }
                if (foundNew & !foundNewAdded)
                {
                    //neue box gefunden nicht hinzugefügt
                    CustomMessageBox.Show(_translator.Translate("infoMessage3ReturnDiscoveredWallboxes"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                }
                if (!foundNew)
                {
                    //Keine neue Box gefunden
                    CustomMessageBox.Show(_translator.Translate("infoMessage4ReturnDiscoveredWallboxes"), "", CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, MessageBoxPosition(), _translator);
                }
                // The overview is rebuilt whatever the answers were, so it shows the boxes added
                // above.
                UpdateOverviewUI();
            }
            catch (Exception e)
            {
                // Any failure, including one raised while showing a dialog, is only logged. Boxes
                // added before the failure stay in the configuration, and the overview is not
                // redrawn.
                LogHelper.Logger.Error(e.ToString(), "ReturnDiscoveredWallboxes: Error");
            }
        }

        /// <summary>
        /// One-shot handler. The timer is stopped before the work starts. The modal dialogs inside
        /// ReturnDiscoveredWallboxes pump messages, so a running Forms timer could tick again and
        /// re-enter while the user is still answering. Another check needs timerWallboxSearch started again
        /// elsewhere.
        /// </summary>
        private void timerWallboxSearch_Tick(object sender, EventArgs e)
        {
            try
            {
                timerWallboxSearch.Stop();

                ReturnDiscoveredWallboxes();
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception.ToString(), "timerWallboxSearch_Tick: Error");
            }
        }

        /// <summary>
        /// Shows the FAQ page. The main panel is replaced by a read-only rich text box filled from
        /// an RTF file next to the executable, and the lower control panel gets a single back
        /// button wired to PanelBackButton_Click.
        /// </summary>
        private void UpdateFaqUI()
        {
            try
            {
                // The page shown before is kept in _savedActiveUI before _activeUI switches to
                // Faq, so the earlier view is still recorded while the FAQ is open.
                _savedActiveUI = _activeUI;
                _activeUI = ActiveUI.Faq;
                int y = 0;
                // All three panels are emptied by ClearAndDisposeControls before anything is
                // added, so no control from the previous view stays next to the new page.
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = true;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                var buttonBack = new Button
                {
                    Text = _translator.Translate("backButton"),
                    Name = "Back",
                    Tag = "Back",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                buttonBack.Click += PanelBackButton_Click;
                // The back button goes into flowLayoutPanelControl2; flowLayoutPanelControl stays
                // empty on this page.
                flowLayoutPanelControl2.Controls.Add(buttonBack);

                //Create richtextbox
                var richTextBoxFaq = new RichTextBox
                {
                    Width = flowLayoutPanelMain.ClientSize.Width - 10,
                    Height = flowLayoutPanelMain.ClientSize.Height - 10,
                    Location = new Point(20, y),
                    ReadOnly = true,
                    BackColor = Color.White,
                    Tag = "faqTextBox",
                    Name = "faqTextBox"
                };

                //Open file
                string faqFilePath = string.Empty;
                // Only the language code "de" picks the German file. Every other language,
                // including those without their own file, falls back to the English text.
                if (_translator.Language == "de")
                    faqFilePath = Path.Combine(Application.StartupPath, "FAQ_de.rtf");
                else
                    faqFilePath = Path.Combine(Application.StartupPath, "FAQ_en.rtf");
                // When the file is missing, the text box is still added, just empty, and no
                // message is shown. A file that exists but is not valid RTF makes LoadFile throw,
                // which ends in the catch below.
                if (File.Exists(faqFilePath))
                {
                    richTextBoxFaq.LoadFile(faqFilePath, RichTextBoxStreamType.RichText);
                }
                //Add richtextbox to the menu
                flowLayoutPanelMain.Controls.Add(richTextBoxFaq);
                // The flow break keeps any later control from being placed beside the text box.
                flowLayoutPanelMain.SetFlowBreak(richTextBoxFaq, true);
            }
            catch (Exception exception)
            {
                // Errors are logged and reported with the same generic error texts the overview
                // page uses. By then the panels may already be cleared, which leaves the page
                // partly built.
                LogHelper.Logger.Error(exception, "UpdateFaqUI: Error");
                CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUI"), _translator.Translate("errorMessage2OverviewUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        /// <summary>
        /// Shows the imprint page the same way UpdateFaqUI shows the FAQ, but loads Imprint_de.rtf
        /// or Imprint_en.rtf and sets _activeUI to Imprint.
        /// </summary>
        private void UpdateImprintUI()
        {
            try
            {
                // As on the FAQ page, the previous view is stored in _savedActiveUI before the
                // switch.
                _savedActiveUI = _activeUI;
                _activeUI = ActiveUI.Imprint;
                int y = 0;
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = true;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                var buttonBack = new Button
                {
                    Text = _translator.Translate("backButton"),
                    Name = "Back",
                    Tag = "Back",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                buttonBack.Click += PanelBackButton_Click;
                flowLayoutPanelControl2.Controls.Add(buttonBack);

                //Create richtextbox
                var richTextBoxImprint = new RichTextBox
                {
                    Width = flowLayoutPanelMain.ClientSize.Width - 10,
                    Height = flowLayoutPanelMain.ClientSize.Height - 10,
                    Location = new Point(20, y),
                    ReadOnly = true,
                    BackColor = Color.White,
                    Tag = "imprintTextBox",
                    Name = "imprintTextBox"
                };

                //Open file
                string imprintFilePath = string.Empty;
                // "de" picks the German imprint and any other language the English one; a missing
                // file leaves the box empty without a message.
                if (_translator.Language == "de")
                    imprintFilePath = Path.Combine(Application.StartupPath, "Imprint_de.rtf");
                else
                    imprintFilePath = Path.Combine(Application.StartupPath, "Imprint_en.rtf");
                if (File.Exists(imprintFilePath))
                {
                    richTextBoxImprint.LoadFile(imprintFilePath, RichTextBoxStreamType.RichText);
                }
                //Add richtextbox to the menu
                flowLayoutPanelMain.Controls.Add(richTextBoxImprint);
                flowLayoutPanelMain.SetFlowBreak(richTextBoxImprint, true);
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "UpdateImprintUI: Error");
                CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUI"), _translator.Translate("errorMessage2OverviewUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        /// <summary>
        /// Shows the terms page, built like the FAQ page, from AGB_de.rtf or AGB_en.rtf, and sets
        /// _activeUI to Agb.
        /// </summary>
        private void UpdateAgbUI()
        {
            try
            {
                _savedActiveUI = _activeUI;
                _activeUI = ActiveUI.Agb;
                int y = 0;
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = true;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                var buttonBack = new Button
                {
                    Text = _translator.Translate("backButton"),
                    Name = "Back",
                    Tag = "Back",
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                buttonBack.Click += PanelBackButton_Click;
                flowLayoutPanelControl2.Controls.Add(buttonBack);

                //Create richtextbox
                var richTextBoxAgb = new RichTextBox
                {
                    Width = flowLayoutPanelMain.ClientSize.Width - 10,
                    Height = flowLayoutPanelMain.ClientSize.Height - 10,
                    Location = new Point(20, y),
                    ReadOnly = true,
                    BackColor = Color.White,
                    Tag = "agbTextBox",
                    Name = "agbTextBox"
                };

                //Open file
                string agbFilePath = string.Empty;
                // The German terms load only for "de"; every other language gets the English file,
                // and a missing file leaves the box empty.
                if (_translator.Language == "de")
                    agbFilePath = Path.Combine(Application.StartupPath, "AGB_de.rtf");
                else
                    agbFilePath = Path.Combine(Application.StartupPath, "AGB_en.rtf");
                if (File.Exists(agbFilePath))
                {
                    richTextBoxAgb.LoadFile(agbFilePath, RichTextBoxStreamType.RichText);
                }
                //Add richtextbox to the menu
                flowLayoutPanelMain.Controls.Add(richTextBoxAgb);
                flowLayoutPanelMain.SetFlowBreak(richTextBoxAgb, true);
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "UpdateAgbUI: Error");
                CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUI"), _translator.Translate("errorMessage2OverviewUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        /// <summary>
        /// Builds the login page. It hides the file, devices and config menus, empties the charging
        /// park configuration, and places a 500 by 260 panel holding a user name list, a password
        /// box and login, add-user and delete-user buttons. The controls get fixed Name values
        /// because PanelUserButtonLogIn_Click looks them up by name afterwards.
        /// </summary>
        private void UpdateUserUI()
        {
            try
            {
                // Each menu is searched for by name across the whole menu tree, and a missing one
                // is skipped, so the page still builds. The menus stay hidden until a login shows
                // them again.
                if (menuStripMainMenu.Items.Find("fileMenu", true).FirstOrDefault() is ToolStripMenuItem fileMenu) { fileMenu.Visible = false; }
                if (menuStripMainMenu.Items.Find("devicesMenu", true).FirstOrDefault() is ToolStripMenuItem devicesMenu) { devicesMenu.Visible = false; }
                if (menuStripMainMenu.Items.Find("configMenu", true).FirstOrDefault() is ToolStripMenuItem configMenu) { configMenu.Visible = false; }
                // The loaded configuration is cleared, so no wallbox data stays visible or usable
                // while nobody is logged in.
                _actualChargingParkConfiguration.ClearAll();
                // Unlike the FAQ, imprint and terms pages, this page leaves _savedActiveUI as it
                // was.
                _activeUI = ActiveUI.User;
                int y = 0;
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = true;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                // Rows are 30 pixels apart. The user name sits at y 20, the password at 50 and
                // login at 80; after a gap of three rows come add user at 170 and delete user at
                // 200, all inside the 260 pixel high panel.
                y = 20;
                //Create new panel
                var panelUpdateUser = new Panel
                {
                    Width = 500,
                    Height = 260,
                    Margin = new Padding(10, 5, 10, 5),
                    BorderStyle = BorderStyle.FixedSingle,
                    Tag = "PanelUpdateUserUI",
                    Name = "PanelUpdateUserUI"
                };

                // DropDownList lets the user pick only one of the stored user names, never type a
                // new one.
                var comboBoxuserName = new ComboBox
                {
                    Width = 200,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new Point(20, y),
                    Tag = "userNameComboBox",
                    Name = "userNameComboBox"
                };
                // Names appear in the order _userService returns them. The first one is
                // preselected so that a login needs no extra click; an empty list leaves the
                // selection at -1, which the login handler ignores.
                foreach (string userEntry in _userService.GetUsernames())
                {
                    comboBoxuserName.Items.Add(userEntry);
                }
                if (comboBoxuserName.Items.Count > 0) { comboBoxuserName.SelectedIndex = 0; }
                panelUpdateUser.Controls.Add(comboBoxuserName);
                var labelusername = new Label
                {
                    Text = _translator.Translate("userNameUserUI"),
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Location = new Point(240, y),
                    Tag = "userNameLabel"
                };
                panelUpdateUser.Controls.Add(labelusername);

                y += 30; //10
                // UseSystemPasswordChar masks what is typed with the system password character.
                var textBoxpassword = new TextBox
                {
                    Width = 200,
                    Height = 25,
                    Location = new Point(20, y),
                    UseSystemPasswordChar = true,
                    Tag = "passWordTextBox",
                    Name = "passWordTextBox"
                };
                panelUpdateUser.Controls.Add(textBoxpassword);
                var labelpassword = new Label
                {
                    Text = _translator.Translate("passWordUserUI"),
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Location = new Point(240, y),
                    Tag = "passWordLabel"
                };
                panelUpdateUser.Controls.Add(labelpassword);

                y += 30; //20
                var buttonLogIn = new Button
                {
                    Text = _translator.Translate("logInButtonUserUI"),
                    Width = 200,
                    Height = 25,
                    Location = new Point(20, y),
                    Tag = "logInButton"
                };
                buttonLogIn.Click += PanelUserButtonLogIn_Click;
                // With the login button as the form's AcceptButton, Enter in the password box
                // starts the login. The handler removes it again after a successful login.
                AcceptButton = buttonLogIn;
                panelUpdateUser.Controls.Add(buttonLogIn);
                var labelLogIn = new Label
                {
                    Text = _translator.Translate("logInLabelUserUI"),
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Location = new Point(240, y),
                    Tag = "logInLabel"
                };
                panelUpdateUser.Controls.Add(labelLogIn);

                // Three row steps leave an empty band between the login row and the user
                // management buttons.
                y += 30; //30
                y += 30; //40
                y += 30; //50
                var buttonAddUser = new Button
                {
                    Text = _translator.Translate("addUserButtonUserUI"),
                    Width = 200,
                    Height = 25,
                    Location = new Point(20, y),
                    Tag = "addUserButton"
                };
                buttonAddUser.Click += PanelUserButtonAddUser_Click;
                panelUpdateUser.Controls.Add(buttonAddUser);
                var labelAddUser = new Label
                {
                    Text = _translator.Translate("addUserLabelUserUI"),
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Location = new Point(240, y),
                    Tag = "addUserLabel"
                };
                panelUpdateUser.Controls.Add(labelAddUser);

                y += 30; //60
                var buttonDeleteUser = new Button
                {
                    Text = _translator.Translate("deleteUserButtonUserUI"),
                    Width = 200,
                    Height = 25,
                    Location = new Point(20, y),
                    Tag = "deleteUserButton"
                };
                buttonDeleteUser.Click += PanelUserButtonDeleteUser_Click;
                panelUpdateUser.Controls.Add(buttonDeleteUser);
                var labelDeleteUser = new Label
                {
                    Text = _translator.Translate("deleteUserLabelUserUI"),
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Location = new Point(240, y),
                    Tag = "deleteUserLabel"
                };
                panelUpdateUser.Controls.Add(labelDeleteUser);

                y += 30; //70
                // The panel is added to the main layout only after all its children are placed, as
                // the last step of the try block.
                flowLayoutPanelMain.Controls.Add(panelUpdateUser);
            }
            catch (Exception exception)
            {
                LogHelper.Logger.Error(exception, "UpdateUserUI: Error");
                CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUI"), _translator.Translate("errorMessage2OverviewUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }

        /// <summary>
        /// Checks the chosen user name and typed password against _userService. On success it
        /// records the user, shows the menus for the user's level and opens the overview. Controls
        /// are found by the Name values UpdateUserUI gave them, so renaming them there breaks this
        /// lookup.
        /// </summary>
        private void PanelUserButtonLogIn_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    // A missing panel, an empty selection or an empty password makes the handler
                    // end without any message; only a failed check shows a warning.
                    var panel = flowLayoutPanelMain.Controls.Find("PanelUpdateUserUI", true).FirstOrDefault() as Panel;
                    if (panel != null)
                    {
                        if (panel.Controls.Find("userNameComboBox", true).FirstOrDefault() is ComboBox comboBoxuserName)
                        {
                            if (comboBoxuserName.SelectedIndex >= 0 && comboBoxuserName.SelectedItem != null)
                            {
                                // The selected item is one of the strings added from GetUsernames,
                                // so ToString gives back that name.
                                string? username = comboBoxuserName.SelectedItem.ToString();
                                if (username != null)
                                {
                                    if (panel.Controls.Find("passWordTextBox", true).FirstOrDefault() is TextBox textBoxpassword)
                                    {
                                        {
                                            if ((textBoxpassword.Text != null) && (textBoxpassword.Text != string.Empty))
                                            {
                                                //check username and password
                                                if (_userService.ValidateLogin(username, textBoxpassword.Text))
                                                {
                                                    //Correct username and password
                                                    _actualUser.Username = username;
                                                    _actualUser.EncryptedHash = "";
                                                    //Get and save userlevel
                                                    User.UserLevel userLevel = User.UserLevel.User;
                                                    // userLevel starts at User and is passed by ref. If
                                                    // GetUserLevel returns false, _actualUser.Userlevel
                                                    // keeps its old value, while the switch below still
                                                    // uses the local userLevel, which stays User unless
                                                    // the call changed it.
                                                    if (_userService.GetUserLevel(username, ref userLevel))
                                                    {
                                                        _actualUser.Userlevel = userLevel;
                                                    }
                                                    // Admin gets every config entry. User gets the same
                                                    // three main menus, but the DLM, solar DLM and
                                                    // external input entries are hidden while whitelist
                                                    // and charging stay visible. The sub-items are
                                                    // changed only when configMenu itself is found.
                                                    switch (userLevel)
                                                    {
                                                        case User.UserLevel.Admin:
                                                            {
                                                                if (menuStripMainMenu.Items.Find("fileMenu", true).FirstOrDefault() is ToolStripMenuItem fileMenu) { fileMenu.Visible = true; }
                                                                if (menuStripMainMenu.Items.Find("devicesMenu", true).FirstOrDefault() is ToolStripMenuItem devicesMenu) { devicesMenu.Visible = true; }
                                                                if (menuStripMainMenu.Items.Find("configMenu", true).FirstOrDefault() is ToolStripMenuItem configMenu) 
                                                                { 
                                                                    configMenu.Visible = true;
                                                                    // Sub-items are located with FindMenuItems, and each
                                                                    // one that is not found is skipped without error.
                                                                    if (FindMenuItems("dlmItem").FirstOrDefault() is ToolStripMenuItem dlmItem) { dlmItem.Visible = true; }
                                                                    if (FindMenuItems("solarDlmItem").FirstOrDefault() is ToolStripMenuItem solarDlmItem) { solarDlmItem.Visible = true; }
                                                                    if (FindMenuItems("externalInputItem").FirstOrDefault() is ToolStripMenuItem externalInputItem) { externalInputItem.Visible = true; }
                                                                    if (FindMenuItems("whiteListItem").FirstOrDefault() is ToolStripMenuItem whiteListItem) { whiteListItem.Visible = true; }
                                                                    if (FindMenuItems("chargingItem").FirstOrDefault() is ToolStripMenuItem chargingItem) { chargingItem.Visible = true; }
                                                                }
                                                                break;
                                                            }
                                                        case User.UserLevel.User:
                                                            {
                                                                if (menuStripMainMenu.Items.Find("fileMenu", true).FirstOrDefault() is ToolStripMenuItem fileMenu) { fileMenu.Visible = true; }
                                                                if (menuStripMainMenu.Items.Find("devicesMenu", true).FirstOrDefault() is ToolStripMenuItem devicesMenu) { devicesMenu.Visible = true; }
                                                                if (menuStripMainMenu.Items.Find("configMenu", true).FirstOrDefault() is ToolStripMenuItem configMenu) 
                                                                { 
                                                                    configMenu.Visible = true;
                                                                    if (FindMenuItems("dlmItem").FirstOrDefault() is ToolStripMenuItem dlmItem) { dlmItem.Visible = false; }
                                                                    if (FindMenuItems("solarDlmItem").FirstOrDefault() is ToolStripMenuItem solarDlmItem) { solarDlmItem.Visible = false; }
                                                                    if (FindMenuItems("externalInputItem").FirstOrDefault() is ToolStripMenuItem externalInputItem) { externalInputItem.Visible = false; }
                                                                    if (FindMenuItems("whiteListItem").FirstOrDefault() is ToolStripMenuItem whiteListItem) { whiteListItem.Visible = true; }
                                                                    if (FindMenuItems("chargingItem").FirstOrDefault() is ToolStripMenuItem chargingItem) { chargingItem.Visible = true; }
                                                                }
                                                                break;
                                                            }
                                                        // Any other level leaves all three menus hidden, as
                                                        // UpdateUserUI left them, logs an error and still
                                                        // goes on to the overview.
                                                        default:
                                                            LogHelper.Logger.Error("PanelUserButtonLogIn_Click: Button == null");
                                                            break;
                                                    }
                                                    //If log in success
                                                    AcceptButton = null;
                                                    // AcceptButton is cleared just before this, so once
                                                    // the overview replaces the login page, Enter no
                                                    // longer fires the login button.
                                                    UpdateOverviewUI();
                                                }
                                                else
                                                {
                                                    //Wrong username or password
                                                    CustomMessageBox.Show(_translator.Translate("info1PanelUserButtonLogIn"), _translator.Translate("info2PanelUserButtonLogIn"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A sender that is not a Button is only logged.
                    LogHelper.Logger.Error("PanelUserButtonLogIn_Click: Button == null");
                }
            }
            catch (Exception exception)
            {
                // Any exception, for example one from the user service, is logged, and no message
                // reaches the user.
                LogHelper.Logger.Error(exception, "PanelUserButtonLogIn_Click: Error");
            }
        }
    }
}
