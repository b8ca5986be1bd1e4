/*
 * Backs two areas of the main form: the six sub-distribution limit textboxes on the external-input
 * panel, and the charging data screen with its wallbox choice, date range, session grid and CSV
 * export. The methods keep no references to the controls they build. They find them again by Name
 * in flowLayoutPanelMain, flowLayoutPanelControl and flowLayoutPanelControl2, so
 * UpdateChargingDataUI must run before the other charging data methods can find anything.
 * LoadChargingData fills _dataSet_ChargingData.ChargingDataList, and ExportCsvChargingData writes
 * that same list. Errors are logged or shown in the info textbox rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using NLog;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using static Wallbox_Verwaltungs_Tool.Form1;
using File = System.IO.File;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using Point = System.Drawing.Point;
using Timer = System.Timers.Timer;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        #region Panel TextBoxTriple Events
        /// <summary>
        /// Shared TextChanged handler for six limit textboxes, told apart by Name. The Sd boxes
        /// store into SubDistributionLimit1..3 and the Osd boxes into
        /// OperatorSubDistributionLimit1..3 of _dataSet_ExternalInput. Each entry is parsed,
        /// clamped to 0..1000, colour-checked against its partner box of the same number, then
        /// written back to the box and the data set.
        /// </summary>
        private void PanelExternInputTextBoxTriple_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Only TextBox senders are handled; any other sender falls through without
                // logging.
                if (sender is TextBox textBox)
                {
                    switch (textBox.Name)
                    {
                        // No Strategy
                        case "textBoxSd1ExternalInput":
                            try
                            {
                                // Convert.ToInt32 throws on empty text, non-digits or values
                                // beyond the Int32 range. Control then goes to the catch below,
                                // which resets the field to 16.
                                int value = Convert.ToInt32(textBox.Text);

                                // Clamps to the range 0..1000. For example, "1500" becomes 1000
                                // and "-3" becomes 0.
                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                // The partner box is looked up through the panel by name. If
                                // either control is absent, the colour check is skipped but the
                                // value is still stored.
                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput && panelExternalInput.Controls["textBoxOsd1ExternalInput"] is TextBox textBoxOsd1ExternalInput)
                                {                          
                                    // The partner's text is parsed as well, so a non-numeric
                                    // partner also throws and resets this box to 16 through the
                                    // catch.
                                    int valueOsd1 = Convert.ToInt32(textBoxOsd1ExternalInput.Text);
                                    // The Sd limit is flagged red when it is below the Osd limit
                                    // of the same number. For example, Sd1 = 10 with Osd1 = 16
                                    // turns red, while Sd1 = 16 with Osd1 = 16 does not.
                                    if (value < valueOsd1)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        // Black clears the warning on both boxes, because the
                                        // partner may have been turned red by its own pass. In the
                                        // red branch, the partner's colour is left as it was.
                                        textBox.ForeColor = Color.Black;
                                        textBoxOsd1ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                // Writing the clamped text back raises TextChanged again whenever
                                // the text differs, for example after "1500" became "1000". That
                                // second pass finds an in-range value and stores it unchanged.
                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.SubDistributionLimit1 = value;
                            }
                            catch
                            {
                                // Fallback for any failure in this case, including a parse error
                                // in the partner box. Setting both the text and the data set to 16
                                // keeps the field and the stored limit equal.
                                textBox.Text = "16";
                                _dataSet_ExternalInput.SubDistributionLimit1 = 16;
                            }
                            break;

                        // Same steps as the Sd1 case, paired with Osd2 and stored in
                        // SubDistributionLimit2.
                        case "textBoxSd2ExternalInput":
                            try
                            {
                                int value = Convert.ToInt32(textBox.Text);

                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput && panelExternalInput.Controls["textBoxOsd2ExternalInput"] is TextBox textBoxOsd2ExternalInput)
                                {
                                    int valueOsd2 = Convert.ToInt32(textBoxOsd2ExternalInput.Text);
                                    if (value < valueOsd2)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        textBoxOsd2ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.SubDistributionLimit2 = value;
                            }
                            catch
                            {
                                textBox.Text = "16";
                                _dataSet_ExternalInput.SubDistributionLimit2 = 16;
                            }
                            break;
                        // Same steps as the Sd1 case, paired with Osd3 and stored in
                        // SubDistributionLimit3.
                        case "textBoxSd3ExternalInput":
                            try
                            {
                                int value = Convert.ToInt32(textBox.Text);

                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput && panelExternalInput.Controls["textBoxOsd3ExternalInput"] is TextBox textBoxOsd3ExternalInput)
                                {
                                    int valueOsd3 = Convert.ToInt32(textBoxOsd3ExternalInput.Text);
                                    if (value < valueOsd3)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        textBoxOsd3ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.SubDistributionLimit3 = value;
                            }
                            catch
                            {
                                textBox.Text = "16";
                                _dataSet_ExternalInput.SubDistributionLimit3 = 16;
                            }
                            break;

                        // Operator Strategy
                        case "textBoxOsd1ExternalInput":
                            // The Osd cases mirror the Sd cases with the comparison reversed, so
                            // each pair is judged by the same rule from either side.
                            try
                            {
                                int value = Convert.ToInt32(textBox.Text);

                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput  && panelExternalInput.Controls["textBoxSd1ExternalInput"] is TextBox textBoxSd1ExternalInput)
                                {
                                    int valueSd1 = Convert.ToInt32(textBoxSd1ExternalInput.Text);
                                    // The Osd limit is flagged red when it exceeds the Sd limit of
                                    // the same number. For example, Osd1 = 20 with Sd1 = 16 turns
                                    // red, while Osd1 = 16 with Sd1 = 16 stays black.
                                    if (value > valueSd1)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        textBoxSd1ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.OperatorSubDistributionLimit1 = value;
                            }
                            catch
                            {
                                textBox.Text = "16";
                                _dataSet_ExternalInput.OperatorSubDistributionLimit1 = 16;
                            }
                            break;

                        // Same steps as the Osd1 case, paired with Sd2 and stored in
                        // OperatorSubDistributionLimit2.
                        case "textBoxOsd2ExternalInput":
                            try
                            {
                                int value = Convert.ToInt32(textBox.Text);

                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput && panelExternalInput.Controls["textBoxSd2ExternalInput"] is TextBox textBoxSd2ExternalInput)
                                {
                                    int valueSd2 = Convert.ToInt32(textBoxSd2ExternalInput.Text);
                                    if (value > valueSd2)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        textBoxSd2ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.OperatorSubDistributionLimit2 = value;
                            }
                            catch
                            {
                                textBox.Text = "16";
                                _dataSet_ExternalInput.OperatorSubDistributionLimit2 = 16;
                            }
                            break;
                        // Same steps as the Osd1 case, paired with Sd3 and stored in
                        // OperatorSubDistributionLimit3.
                        case "textBoxOsd3ExternalInput":
                            try
                            {
                                int value = Convert.ToInt32(textBox.Text);

                                if (value < 0)
                                {
                                    value = 0;
                                }
                                else if (value > 1000)
                                {
                                    value = 1000;
                                };

                                if (flowLayoutPanelMain.Controls["panelExternalInput"] is Panel panelExternalInput && panelExternalInput.Controls["textBoxSd3ExternalInput"] is TextBox textBoxSd3ExternalInput)
                                {
                                    int valueSd3 = Convert.ToInt32(textBoxSd3ExternalInput.Text);
                                    if (value > valueSd3)
                                    {
                                        textBox.ForeColor = Color.Red;
                                    }
                                    else
                                    {
                                        textBox.ForeColor = Color.Black;
                                        textBoxSd3ExternalInput.ForeColor = Color.Black;
                                    }
                                }

                                textBox.Text = value.ToString();
                                _dataSet_ExternalInput.OperatorSubDistributionLimit3 = value;
                            }
                            catch
                            {
                                textBox.Text = "16";
                                _dataSet_ExternalInput.OperatorSubDistributionLimit3 = 16;
                            }
                            break;
                        // Reached when this handler is attached to a TextBox whose Name is not one
                        // of the six above; nothing is stored.
                        default:
                            LogHelper.Logger.Error("PanelExternInputTextBoxTriple_TextChanged: Textbox triple TextChanged event error - default reached");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Last resort for anything thrown outside the per-case try blocks; the error is
                // only logged.
                LogHelper.Logger.Error(ex, "PanelExternInputTextBoxTriple_TextChanged: Textbox triple TextChanged event error");
            }
        }
        #endregion

        #region UI ChargingData

        /// <summary>
        /// Rebuilds the charging data screen from scratch. It places the info textbox in
        /// flowLayoutPanelControl, five command buttons in flowLayoutPanelControl2, and one fixed
        /// panel in flowLayoutPanelMain. That panel holds the wallbox combo box, two date pickers
        /// and the session grid. Every later lookup in this class depends on the Names given here.
        /// </summary>
        private void UpdateChargingDataUI()
        {
            try
            {
                // The screen is marked active before building, so the flag is already set even if
                // building fails part way.
                _activeUI = ActiveUI.ChargingData;

                int top = 5;        // Current vertical offset for placing UI elements. Increased incrementally for each element added.

                // Old controls are cleared and disposed first, so the name lookups here and in the
                // other methods cannot hit a control left over from a previous screen.
                ClearAndDisposeControls(flowLayoutPanelMain);
                // Scrolling is turned off for this screen; the panel below has a fixed size of 840
                // x 740.
                flowLayoutPanelMain.AutoScroll = false;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);

                #region Control Elemente

                // control buttons                
                Button backButton = new Button()
                {
                    Text = _translator.Translate("backButtonUpdateChargingDataUI"),
                    Name = ButtonCommandsChargingDataUI.Back.ToString(),
                    Tag = ButtonCommandsChargingDataUI.Back.ToString(),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                // All five buttons share PanelChargingDataControlButtons_Click. Name and Tag both
                // carry the ButtonCommandsChargingDataUI text, and Name is what
                // LockButtonsChargingData and UnlockButtonsChargingData use to find them.
                backButton.Click += PanelChargingDataControlButtons_Click;

                Button loadButton = new Button()
                {
                    Text = _translator.Translate("loadButtonUpdateChargingDataUI"),
                    Name = ButtonCommandsChargingDataUI.Load.ToString(),
                    Tag = ButtonCommandsChargingDataUI.Load.ToString(),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                loadButton.Click += PanelChargingDataControlButtons_Click;

                Button loadAllButton = new Button()
                {
                    Text = _translator.Translate("loadAllButtonUpdateChargingDataUI"),
                    Name = ButtonCommandsChargingDataUI.LoadAll.ToString(),
                    Tag = ButtonCommandsChargingDataUI.LoadAll.ToString(),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                loadAllButton.Click += PanelChargingDataControlButtons_Click;

                Button exportPdfButton = new Button()
                {
                    Text = _translator.Translate("exportPdfButtonUpdateChargingDataUI"),
                    Name = ButtonCommandsChargingDataUI.ExportPdf.ToString(),
                    Tag = ButtonCommandsChargingDataUI.ExportPdf.ToString(),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                exportPdfButton.Click += PanelChargingDataControlButtons_Click;

                Button exportCsvButton = new Button()
                {
                    Text = _translator.Translate("exportCsvButtonUpdateChargingDataUI"),
                    Name = ButtonCommandsChargingDataUI.ExportCsv.ToString(),
                    Tag = ButtonCommandsChargingDataUI.ExportCsv.ToString(),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Enabled = true,
                    Width = 200,
                    Height = 70
                };
                exportCsvButton.Click += PanelChargingDataControlButtons_Click;

                // Read-only info textbox. LoadChargingData and ExportCsvChargingData find it by
                // the name textBoxChargingData to show progress and result messages.
                TextBox textBox = new TextBox()
                {
                    Multiline = true,
                    Height = 90,
                    Width = 340,
                    ReadOnly = true,
                    BackColor = Color.White,
                    Name = "textBoxChargingData",
                    Text = _translator.Translate("infoTbUpdateChargingDataUI")
                };
                flowLayoutPanelControl.Controls.Add(textBox);

                // Add control buttons
                flowLayoutPanelControl2.Controls.Add(backButton);
                // The order in which the buttons are added is the order in which the flow layout
                // shows them.
                flowLayoutPanelControl2.Controls.Add(loadButton);
                flowLayoutPanelControl2.Controls.Add(loadAllButton);
                flowLayoutPanelControl2.Controls.Add(exportPdfButton);
                flowLayoutPanelControl2.Controls.Add(exportCsvButton);

                #endregion

                // Fixed-size container. The grid's height and width below are derived from this
                // panel's size, so changing 840 or 740 resizes the grid too.
                Panel panelChargingData = new Panel() { Width = 840, Height = 740, BorderStyle = BorderStyle.FixedSingle, Name = "panelChargingData" };

                List<Wallbox> wallboxes = _actualChargingParkConfiguration.Wallboxes;

                // Layout counter for this panel: each row sits 35 pixels below the previous one,
                // with labels at x = 5 and inputs at x = 505.
                top = 5;    // Reset top for each panel

                #region Panel ChargingData
                // Charging parameters
                Label labelChargingData = new Label()    // + 35
                {
                    Text = _translator.Translate("labelChargingData"),
                    Font = _headingFont,
                    AutoSize = true,
                    ForeColor = _headingColor,
                    Location = new Point(5, top),
                    Name = "labelChargingData"

                };
                panelChargingData.Controls.Add(labelChargingData);

                top += 35;
                Label labelWallboxChargingData = new Label()    
                {
                    Text = _translator.Translate("labelWallboxChargingData"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, top),
                    Name = "labelWallboxChargingData"

                };
                panelChargingData.Controls.Add(labelWallboxChargingData);
                // DropDownList style only allows picking a listed serial, so the selection is
                // either a configured wallbox or empty.
                ComboBox comboBoxWallboxChargingData = new ComboBox()
                {
                    Width = 250,
                    Height = 25,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new Point(505, top),
                    Name = "comboBoxWallboxChargingData"
                };
                // The combo box lists serial numbers only, in the order of the configuration's
                // wallbox list. LoadChargingData later matches the chosen serial against this same
                // list.
                foreach (Wallbox wallbox in wallboxes)
                {
                    comboBoxWallboxChargingData.Items.Add(wallbox.SerialNumber);
                }

                // With a master wallbox configured, the previous choice in
                // _dataSet_ChargingData.Wallbox is tried first; otherwise the first wallbox is
                // selected.
                if (_dataSet_Dlm.MasterWallbox != string.Empty)
                {
                    try
                    {

                        // Restores the wallbox last stored in _dataSet_ChargingData.Wallbox, so
                        // returning to this screen keeps the earlier choice.
                        comboBoxWallboxChargingData.SelectedItem = _dataSet_ChargingData.Wallbox;
                    }
                    catch
                    {
                        // SelectedIndex = 0 throws when the wallbox list is empty. That exception
                        // escapes to the outer catch, so the main panel is never added, although
                        // the buttons and the info textbox already were.
                        comboBoxWallboxChargingData.SelectedIndex = 0;
                    }
                }
                else
                {
                    comboBoxWallboxChargingData.SelectedIndex = 0;
                }

                // The selection can still be empty here; in that case the stored serial is left as
                // it was.
                string? selectedWallbox = comboBoxWallboxChargingData.SelectedItem?.ToString();
                if (selectedWallbox != null)
                {
                    // Writing the choice back keeps _dataSet_ChargingData.Wallbox equal to what
                    // the combo box shows, and LoadChargingData relies on this to pick the
                    // wallbox.
                    _dataSet_ChargingData.Wallbox = selectedWallbox;
                }
                // The handler is subscribed only after the initial selection, so setting the
                // selection above does not trigger it.
                comboBoxWallboxChargingData.SelectedIndexChanged += PanelChargingDataComboBox_SelectedIndexChanged;
                panelChargingData.Controls.Add(comboBoxWallboxChargingData);


                top += 35;
                Label labelStartTimeChargingData = new Label()
                {
                    Text = _translator.Translate("labelStartTimeChargingData"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, top),
                    Name = "labelStartTime"

                };
                panelChargingData.Controls.Add(labelStartTimeChargingData);
                // The start date defaults to one month before today. Only its date part is used
                // when loading.
                DateTimePicker dateTimePickerStartTime = new DateTimePicker()  
                {
                    Width = 250,
                    Height = 25,
                    Location = new Point(505, top),
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = "yyyy-MM-dd",
                    ShowUpDown = false,
                    Value = DateTime.Today.AddMonths(-1),
                    Name = "dateTimePickerStartTime"
                };
                panelChargingData.Controls.Add(dateTimePickerStartTime);

                top += 35;
                Label labelStopTimeChargingData = new Label()   
                {
                    Text = _translator.Translate("labelStopTimeChargingData"),
                    Font = _labelFont,
                    AutoSize = true,
                    ForeColor = _labelColor,
                    Location = new Point(5, top),
                    Name = "labelStopTime"

                };
                panelChargingData.Controls.Add(labelStopTimeChargingData);
                // The stop date defaults to today. LoadChargingData extends it to 23:59:59 of that
                // day.
                DateTimePicker dateTimePickerStopTime = new DateTimePicker()  
                {
                    Width = 250,
                    Height = 25,
                    Location = new Point(505, top),
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = "yyyy-MM-dd",
                    ShowUpDown = false,
                    Value = DateTime.Today,
                    Name = "dateTimePickerStopTime"
                };
                panelChargingData.Controls.Add(dateTimePickerStopTime);

                // After the heading and three rows, top is 5 + 4 × 35 = 145. The grid is therefore
                // 740 − 145 − 20 = 575 pixels high and 840 − 10 = 830 pixels wide.
                top = top + 35;
                DataGridView dataGridViewChargingData = new DataGridView()  
                {
                    Font = _gridFont,
                    ForeColor = _headingColor,
                    BackgroundColor = _gridBackColor,
                    Location = new Point(5, top),
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                    Height = panelChargingData.Height - top - 20,             
                    Width = panelChargingData.Width - 10,                                     
                    ReadOnly = true,
                    Name = "dataGridViewChargingData"
                };
                panelChargingData.Controls.Add(dataGridViewChargingData);

                // Add all panels to flowLayoutPanelMain
                flowLayoutPanelMain.Controls.Add(panelChargingData);
                #endregion
            }
            catch (Exception ex)
            {
                // Errors while building are only logged; controls added before the failure stay on
                // screen.
                LogHelper.Logger.Error(ex, "UpdateChargingDataUI: Error");
            }
            
        }

        /// <summary>
        /// Disables the five command buttons, found by Name in flowLayoutPanelControl2; any button
        /// that is not present is skipped. UnlockButtonsChargingData reverses this.
        /// </summary>
        private void LockButtonsChargingData()
        {
            try
            {
                // Controls[name] gives null when no control has that name, and the as-cast gives
                // null for a non-Button. Each button is therefore checked before use.
                Button? backButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.Back.ToString()] as Button;
                Button? loadButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.Load.ToString()] as Button;
                Button? loadAllButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.LoadAll.ToString()] as Button;
                Button? exportPdfButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.ExportPdf.ToString()] as Button;
                Button? exportCsvButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.ExportCsv.ToString()] as Button;

                if (backButton != null) { backButton.Enabled = false; }      
                if (loadButton != null) { loadButton.Enabled = false; }
                if (loadAllButton != null) { loadAllButton.Enabled = false; }
                if (exportPdfButton != null) { exportPdfButton.Enabled = false; }
                if (exportCsvButton != null) { exportCsvButton.Enabled = false; }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "LockButtonsChargingData: Error");
            }
        }

        /// <summary>
        /// Re-enables the same five buttons that LockButtonsChargingData disables, skipping any
        /// that are not present.
        /// </summary>
        private void UnlockButtonsChargingData()
        {
            try
            {
                Button? backButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.Back.ToString()] as Button;
                Button? loadButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.Load.ToString()] as Button;
                Button? loadAllButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.LoadAll.ToString()] as Button;
                Button? exportPdfButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.ExportPdf.ToString()] as Button;
                Button? exportCsvButton = flowLayoutPanelControl2.Controls[ButtonCommandsChargingDataUI.ExportCsv.ToString()] as Button;

                if (backButton != null) { backButton.Enabled = true; }
                if (loadButton != null) { loadButton.Enabled = true; }
                if (loadAllButton != null) { loadAllButton.Enabled = true; }
                if (exportPdfButton != null) { exportPdfButton.Enabled = true; }
                if (exportCsvButton != null) { exportCsvButton.Enabled = true; }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UnlockButtonsChargingData: Error");
            }
        }

        /// <summary>
        /// Fetches charging sessions for the wallbox whose serial is in
        /// _dataSet_ChargingData.Wallbox. It loads either all sessions or only those in the picker
        /// date range, then binds the result to the grid with translated column headers.
        /// </summary>
        private void LoadChargingData(bool loadAllData)
        {
            try
            {
                // The wallbox is found by serial number. If none matches, nothing happens and no
                // message is shown. If several share the serial, each is loaded in turn and the
                // grid ends up showing the last one.
                foreach (Wallbox wallbox in _actualChargingParkConfiguration.Wallboxes)
                {
                    if (wallbox.SerialNumber == _dataSet_ChargingData.Wallbox)
                    {
                        TextBox? textBox = flowLayoutPanelControl.Controls["textBoxChargingData"] as TextBox;
                        if (textBox != null)
                        {
                            // This in-progress message is replaced afterwards by the success or
                            // failure message.
                            textBox.Text = _translator.Translate("infoMessage3LoadChargingData");
                        }

                        // All four controls exist only after UpdateChargingDataUI has built the
                        // panel; otherwise the failure message is shown.
                        if (flowLayoutPanelMain.Controls["panelChargingData"] is Panel panelChargingData
                            && panelChargingData.Controls["dataGridViewChargingData"] is DataGridView dataGridViewChargingData
                            && panelChargingData.Controls["dateTimePickerStartTime"] is DateTimePicker dateTimePickerStartTime
                            && panelChargingData.Controls["dateTimePickerStopTime"] is DateTimePicker dateTimePickerStopTime)
                        {
                            bool loaded;
                            if (loadAllData)
                            {
                                // Loading all data ignores the date pickers entirely. A false
                                // result from either overload is treated as a failed fetch.
                                loaded = _dataSet_ChargingData.GetChargingData(wallbox, _translator.Language);
                                if (!loaded && textBox != null)
                                {
                                    textBox.Text = _translator.Translate("infoMessage2LoadChargingData");
                                }
                            }
                            else
                            {
                                // Both bounds are taken from the Date part. The start is local
                                // midnight of the start day and the stop is 23:59:59.000 local of
                                // the stop day, both sent in UTC (Wallbox appends "Z"), so a range
                                // of one day covers that whole local day. A stop day before the
                                // start day is passed on unchanged.
                                string startTime = dateTimePickerStartTime.Value.Date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fff");
                                // Worked example at UTC+2: the start midnight is sent as
                                // 22:00:00.000 of the previous day, and the stop 23:59:59 as
                                // 21:59:59.000 of the stop day. The milliseconds are always 000
                                // because both values are built from whole seconds.
                                string stopTime = dateTimePickerStopTime.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fff");

                                loaded = _dataSet_ChargingData.GetChargingData(wallbox, startTime, stopTime, _translator.Language);
                                if (!loaded && textBox != null)
                                {
                                    textBox.Text = _translator.Translate("infoMessage2LoadChargingData");
                                }
                            }
                       
                            // The grid is rebound even after a failed fetch, so it shows whatever
                            // ChargingDataList holds at that point. The BindingList wraps the
                            // given list rather than copying it.
                            dataGridViewChargingData.DataSource = new BindingList<ChargingData>(_dataSet_ChargingData.ChargingDataList);
                            // Column names come from the ChargingData property names generated by
                            // the binding, so renaming a property breaks these lookups and ends in
                            // the catch below. The fixed widths add up to 60 + 5 × 100 + 150 = 710
                            // pixels, which fits in the 830-pixel grid.
                            dataGridViewChargingData.Columns["SessionId"].HeaderText = _translator.Translate("transactionIdLoadChargingData");
                            dataGridViewChargingData.Columns["SessionId"].Width = 60;
                            dataGridViewChargingData.Columns["StartDate"].HeaderText = _translator.Translate("startDateTransactionLoadChargingData");
                            dataGridViewChargingData.Columns["StartDate"].Width = 100;
                            dataGridViewChargingData.Columns["StartTime"].HeaderText = _translator.Translate("startTimeTransactionLoadChargingData");
                            dataGridViewChargingData.Columns["StartTime"].Width = 100;
                            dataGridViewChargingData.Columns["Duration"].HeaderText = _translator.Translate("durationLoadChargingData");
                            dataGridViewChargingData.Columns["Duration"].Width = 100;
                            dataGridViewChargingData.Columns["Energy"].HeaderText = _translator.Translate("energyLoadChargingData");
                            dataGridViewChargingData.Columns["Energy"].Width = 100;
                            dataGridViewChargingData.Columns["TagId"].HeaderText = _translator.Translate("tagIdLoadChargingData");
                            dataGridViewChargingData.Columns["TagId"].Width = 100;
                            dataGridViewChargingData.Columns["TagName"].HeaderText = _translator.Translate("tagNameLoadChargingData");
                            dataGridViewChargingData.Columns["TagName"].Width = 150;

                            // The success message only follows a fetch that succeeded, so a failure
                            // message written above stays.
                            if (loaded && textBox != null) { textBox.Text = _translator.Translate("infoMessage1LoadChargingData"); }
                        }
                        else if (textBox != null) { textBox.Text = _translator.Translate("infoMessage2LoadChargingData"); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the info textbox keeps the last message written
                // before the error.
                LogHelper.Logger.Error(ex, "LoadChargingData: Error");
            }
        }

        /// <summary>
        /// Writes ChargingDataList to filePath as semicolon-separated text and shows a start,
        /// success or failure message in the info textbox. It returns true only when the file was
        /// written.
        /// </summary>
        private bool ExportCsvChargingData(string filePath)
        {
            // Stays false for a null path or any exception, so the caller can tell whether the
            // file was written.
            bool success = false;            

            // The textbox is looked up outside the try block so the catch can still report the
            // failure.
            TextBox? textBox = flowLayoutPanelControl.Controls["textBoxChargingData"] as TextBox;
            try
            {
                if (textBox != null)
                {
                    textBox.Text = _translator.Translate("infoMessage1ExportCsvChargingData");
                }

                // A null path writes nothing and returns false, leaving the start message in the
                // info textbox.
                if (filePath != null)
                {
                    // Columns follow the order of the header line. Each value is written in its
                    // default string form for the current culture, without quoting.
                    StringBuilder csvContent = new StringBuilder();

                    // Header for the csv file
                    csvContent.AppendLine("SessionId;StartDate;StartTime;Duration;Energy;TagId;TagName");

                    foreach (var data in _dataSet_ChargingData.ChargingDataList)
                    {
                        // An empty list still produces a file containing just the header line.
                        csvContent.AppendLine($"{data.SessionId};{data.StartDate};{data.StartTime};{data.Duration};{data.Energy};{data.TagId};{data.TagName}");
                    }

                    // Overwrites any existing file, and with Encoding.UTF8 the file begins with a
                    // UTF-8 byte order mark. An invalid path, a missing folder or denied access
                    // throws into the catch.
                    File.WriteAllText(filePath, csvContent.ToString(), Encoding.UTF8);

                    success = true;

                    if (textBox != null)
                    {
                        textBox.Text = _translator.Translate("infoMessage2ExportCsvChargingData");
                    }
                }
            }
            catch
            {
                // Every failure ends here: the failure message is shown and false is returned, but
                // the exception itself is not logged.
                if (textBox != null)
                {
                    textBox.Text = _translator.Translate("infoMessage3ExportCsvChargingData");
                }
            }
            return success;
        }


        #endregion
    }
}
