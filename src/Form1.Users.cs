/*
 * Handles the user-management actions of the main form: adding a user through a chain of input
 * dialogs (name, password, level), deleting a user picked from the current list, and reacting to
 * changes in the user panel's text box and combo box. Adding and deleting go through _userService
 * and, only on success, call UpdateUserUI to refresh the panel. All prompts and warnings take
 * their text from _translator keys and are placed with MessageBoxPosition. Each handler wraps its
 * body in try/catch and logs any exception instead of letting it escape the event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Adds a user in three dialog steps. A duplicate name can be re-entered, an empty password
        /// can be retried, and an empty or unparsable level ends the flow with a warning.
        /// </summary>
        private void PanelUserButtonAddUser_Click(object sender, EventArgs e)
        {
            try
            {
                // One flag drives both do-while loops. When the inner password loop exits with
                // false, the outer name loop also stops.
                bool loop = false;
                // Only acts when raised by a Button; any other sender is just logged.
                if (sender is Button)
                {
                    do
                    {
                        string newUsername = InputBox.Show(_translator.Translate("userName1PanelUserButtonAddUser"), _translator.Translate("userName2PanelUserButtonAddUser"), MessageBoxPosition());
                        // The flag is not reset on this branch. After a duplicate name answered
                        // with Yes it is still true, so this warning is followed by the name
                        // prompt again.
                        if (newUsername != null && newUsername != string.Empty)
                        {
                            // A duplicate name asks whether to retry: Yes prompts for the name
                            // again, No ends the flow.
                            if (_userService.UsernameExists(newUsername))
                            {
                                DialogResult dialogResult = CustomMessageBox.Show(_translator.Translate("error7PanelUserButtonAddUser"), _translator.Translate("error8PanelUserButtonAddUser"), CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                                if (dialogResult == DialogResult.No) { loop = false; }
                                else if (dialogResult == DialogResult.Yes) { loop = true; }
                            }
                            else
                            {
                                // Cleared here so the outer loop ends once the password and level
                                // stage is over, whatever that stage's outcome.
                                loop = false;
                                do
                                {
                                    string password = InputBox.Show(_translator.Translate("passWord1PanelUserButtonAddUser"), _translator.Translate("passWord2PanelUserButtonAddUser"), "", MessageBoxPosition(), true);
                                    if (password != null && password != string.Empty)
                                    {
                                        // Once a password is given, the level prompt is shown only
                                        // once; a bad answer there is not retried.
                                        loop = false;
                                        // Choices are the enum member names, so any offered entry
                                        // parses back to the same member in the TryParse below.
                                        List<string> items = new List<string>();
                                        foreach (User.UserLevel enumValue in Enum.GetValues(typeof(User.UserLevel)))
                                        {
                                            items.Add(enumValue.ToString());
                                        }
                                        string userLevelString = InputBox.Show(_translator.Translate("userLevel1PanelUserButtonAddUser"), _translator.Translate("userLevel2PanelUserButtonAddUser"), items, MessageBoxPosition());
                                        if (userLevelString != null && userLevelString != string.Empty)
                                        {
                                            // A failed parse shows the same warning as an empty
                                            // choice.
                                            if (Enum.TryParse(userLevelString, out User.UserLevel userLevel))
                                            {
                                                // The user is stored before the panel is refreshed,
                                                // so UpdateUserUI sees the new entry.
                                                _userService.AddUser(newUsername, password, userLevel);
                                                UpdateUserUI();
                                            }
                                            else { CustomMessageBox.Show(_translator.Translate("error5PanelUserButtonAddUser"), _translator.Translate("error6PanelUserButtonAddUser"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator); }
                                        }
                                        else { CustomMessageBox.Show(_translator.Translate("error5PanelUserButtonAddUser"), _translator.Translate("error6PanelUserButtonAddUser"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator); }
                                    }
                                    else
                                    {
                                        // An empty password asks whether to retry: Yes prompts for
                                        // the password again with the same username, No ends the
                                        // flow.
                                        DialogResult dialogResult = CustomMessageBox.Show(_translator.Translate("error3PanelUserButtonAddUser"), _translator.Translate("error4PanelUserButtonAddUser"), CustomMessageBox.CustomMessageBoxButtons.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator);
                                        if (dialogResult == DialogResult.No) { loop = false; }
                                        else if (dialogResult == DialogResult.Yes) { loop = true; }
                                    }
                                } while (loop);
                            }
                        }
                        else { CustomMessageBox.Show(_translator.Translate("error1PanelUserButtonAddUser"), _translator.Translate("error2PanelUserButtonAddUser"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator); }
                    } while (loop);
                }
                else { LogHelper.Logger.Error("PanelUserButtonAddUser_Click: Button == null"); }
            }
            catch (Exception ex) { LogHelper.Logger.Error(ex, "PanelUserButtonAddUser_Click: Error"); }
        }

        /// <summary>
        /// Removes the user chosen from a list of the current usernames and refreshes the panel. No
        /// extra confirmation dialog is shown, and an empty choice only shows a warning.
        /// </summary>
        private void PanelUserButtonDeleteUser_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    List<string> items = _userService.GetUsernames();
                    string username = InputBox.Show(_translator.Translate("userLevel1PanelUserButtonAddUser"), _translator.Translate("userLevel2PanelUserButtonAddUser"), items, MessageBoxPosition());
                    if (username != null && username != string.Empty)
                    {
                        // Removal happens before the refresh so the panel no longer lists the
                        // deleted name.
                        _userService.RemoveUser(username);
                        UpdateUserUI();
                    }
                    else { CustomMessageBox.Show(_translator.Translate("error1PanelUserButtonDeleteUser"), _translator.Translate("error2PanelUserButtonDeleteUser"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Warning, MessageBoxPosition(), _translator); }
                }
                else { LogHelper.Logger.Error("PanelUserButtonDeleteUser_Click: Button == null"); }
            }
            catch (Exception ex) { LogHelper.Logger.Error(ex, "PanelUserButtonDeleteUser_Click: Error"); }
        }

        /// <summary>
        /// Reads the text only when the sender is a TextBox. Any exception is logged.
        /// </summary>
        private void PanelUserTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                TextBox? textBox = sender as TextBox;
                if (textBox != null)
                {
                    string value = textBox.Text;
                }
            }
            catch (Exception ex) { LogHelper.Logger.Error(ex, "PanelUserTextBox_TextChanged: Textbox TextChanged event error"); }
        }

        /// <summary>
        /// Logs when nothing is selected (SelectedIndex -1) or the selected item has no string
        /// form. The outer else covers a sender that is not a ComboBox.
        /// </summary>
        private void PanelUserComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ComboBox? comboBox = sender as ComboBox;
                if (comboBox != null)
                {
                    if (comboBox.SelectedIndex >= 0 && comboBox.SelectedItem?.ToString() != null)
                    {
                    }
                    else { LogHelper.Logger.Error("PanelUserComboBox_SelectedIndexChanged: SelectedItem no string"); }
                }
                else { LogHelper.Logger.Error("PanelUserComboBox_SelectedIndexChanged: SelectedItem == null"); }
            }
            catch (Exception ex) { LogHelper.Logger.Error(ex, "PanelUserComboBox_SelectedIndexChanged: Combobox SelectedIndexChanged event error"); }
        }

    }
}
