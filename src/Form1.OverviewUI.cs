/*
 * Rebuilds the form's overview screen from the current charging park configuration and the
 * signed-in user. UpdateOverviewUI first sets two permission flags. It then empties the main panel
 * and both control panels through ClearAndDisposeControls and fills the main flow panel in order:
 * a row of shortcut tiles chosen by which device kinds exist, a wallbox header between black
 * separators, one card per wallbox, a meter header and one card per meter. While each wallbox card
 * is built, the wallbox's connection is tested and its data pulled, and the resulting
 * SynchronizeState picks the card's status colour and which buttons show. Any exception during the
 * build is logged and reported in a localized message box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Wallbox_Verwaltungs_Tool.Properties;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Empties the panel and disposes the controls it held. Every view is built anew on each
        /// call, so the controls of the view it replaces would otherwise stay alive with their
        /// window handles and handlers.
        /// </summary>
        private static void ClearAndDisposeControls(Control panel)
        {
            // Copy the children out before clearing, because once Clear has run the panel no
            // longer holds them and they could not be reached to dispose.
            List<Control> removed = panel.Controls.Cast<Control>().ToList();
            // Clearing first detaches every child in one step, so the disposal loop below never
            // changes the collection it would otherwise be enumerating.
            panel.Controls.Clear();
            foreach (Control control in removed)
            {
                control.Dispose();
            }
        }

        /// <summary>
        /// Discards the previous view and builds every tile and card again on each call, so
        /// repeated calls never stack controls. The user's level and the configuration's view
        /// limitation are read fresh on every call.
        /// </summary>
        private void UpdateOverviewUI()
        {
            try
            {
                // The two flags gate everything below. showCharging unlocks the tiles meant for
                // ordinary use (whitelist, charging data, device setup). showChargingParkSetting
                // unlocks those same tiles plus the load management and external input tiles, the
                // dummy row filler and the wallbox config button. If none of the conditions below
                // match, both stay false and no tiles are shown at all.
                bool showCharging = false;
                bool showChargingParkSetting = false;

                // Checked first so a configuration limited to the User level overrides the
                // signed-in user's own level: even an Admin then gets only showCharging and never
                // the park settings.
                if (_actualChargingParkConfiguration.ViewLimitation == ChargingParkConfiguration.LimitationLevel.User)
                {
                    showCharging = true;
                }
                else if (_actualUser.Userlevel == User.UserLevel.User)
                {
                    showCharging = true;
                }
                else if (_actualUser.Userlevel == User.UserLevel.Admin)
                {
                    // An Admin gets showChargingParkSetting alone. Every tile gated on
                    // showCharging is also gated with "|| showChargingParkSetting", so admins
                    // still see those tiles.
                    showCharging = false;
                    showChargingParkSetting = true;
                }
                // Set before any control is built, so the form records the overview as active even
                // if the build below throws part-way.
                _activeUI = ActiveUI.Overview;
                bool hasWallboxes = false;
                bool hasMeters = false;
                // Running vertical offset inside a card. It is reset to 20 at the start of every
                // wallbox card and every meter card, so its value here is never used for
                // placement.
                int yPosition = 0;
                // All three panels are emptied and their controls disposed, so nothing from the
                // previous view stays visible or keeps its event handlers attached.
                ClearAndDisposeControls(flowLayoutPanelMain);
                flowLayoutPanelMain.AutoScroll = true;
                ClearAndDisposeControls(flowLayoutPanelControl);
                ClearAndDisposeControls(flowLayoutPanelControl2);
                // Moves focus to the main panel so it does not stay on a control that was just
                // disposed.
                base.ActiveControl = flowLayoutPanelMain;
                // Device presence is reduced to two flags, and those flags select exactly one of
                // the four tile branches below.
                if (_actualChargingParkConfiguration.Wallboxes.Count > 0)
                {
                    hasWallboxes = true;
                }
                if (_actualChargingParkConfiguration.Meters.Count > 0)
                {
                    hasMeters = true;
                }
                // Wallboxes and meters both present: the DLM, solar DLM and external input tiles
                // appear only with park settings, and the whitelist and charging data tiles appear
                // with either flag.
                if (hasWallboxes && hasMeters)
                {
                    if (showChargingParkSetting)
                    {
                        // Every tile is a fixed 260×90 bordered panel with a label docked to fill
                        // it. The click handler is attached to the label rather than the panel,
                        // which works because the filling label receives the clicks inside the
                        // border.
                        Panel dlmItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "dlmItem"
                        };
                        Label dlmItemLabel = new Label
                        {
                            Text = _translator.Translate("dlmItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        dlmItemPanel.Controls.Add(dlmItemLabel);
                        // The tile reuses dlmToolStripMenuItem_Click instead of a handler of its
                        // own. The tiles below do the same with their matching handlers.
                        dlmItemLabel.Click += dlmToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(dlmItemPanel);
                    }
                    if (showChargingParkSetting)
                    {
                        Panel solarDlmItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "solarDlmItem"
                        };
                        Label solarDlmItemLabel = new Label
                        {
                            Text = _translator.Translate("solarDlmItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        solarDlmItemPanel.Controls.Add(solarDlmItemLabel);
                        solarDlmItemLabel.Click += solarDlmToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(solarDlmItemPanel);
                    }
                    if (showChargingParkSetting)
                    {
                        Panel externalInputItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "externalInputItem"
                        };
                        Label externalInputItemLabel = new Label
                        {
                            Text = _translator.Translate("externalInputItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        externalInputItemPanel.Controls.Add(externalInputItemLabel);
                        externalInputItemLabel.Click += externalInputToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(externalInputItemPanel);
                    }
                    // From here on the tiles are gated on either flag, so ordinary users and
                    // admins both see the whitelist and charging data tiles.
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel whiteListItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "whiteListItem"
                        };
                        Label whiteListItemLabel = new Label
                        {
                            Text = _translator.Translate("whiteListItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        whiteListItemPanel.Controls.Add(whiteListItemLabel);
                        whiteListItemLabel.Click += whiteListToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(whiteListItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel chargingItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "chargingItem"
                        };
                        Label chargingItemLabel = new Label
                        {
                            Text = _translator.Translate("chargingItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        chargingItemPanel.Controls.Add(chargingItemLabel);
                        chargingItemLabel.Click += chargingDataToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(chargingItemPanel);
                        // The flow break after the last tile of this row forces the next control,
                        // the separator, to start a new row.
                        flowLayoutPanelMain.SetFlowBreak(chargingItemPanel, value: true);
                    }
                }
                else if (!(hasWallboxes | hasMeters))
                {
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel wallboxAutoItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "wallboxAutoItemPanel"
                        };
                        Label wallboxAutoItemLabel = new Label
                        {
                            Text = _translator.Translate("wallboxAutomaticBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        wallboxAutoItemPanel.Controls.Add(wallboxAutoItemLabel);
                        wallboxAutoItemLabel.Click += wallboxAutomaticToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(wallboxAutoItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel wallboxManuItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "wallboxManuItemPanel"
                        };
                        Label wallboxManuItemLabel = new Label
                        {
                            Text = _translator.Translate("wallboxManualBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        wallboxManuItemPanel.Controls.Add(wallboxManuItemLabel);
                        wallboxManuItemLabel.Click += wallboxManualToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(wallboxManuItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel meterManuItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "meterManuItemPanel"
                        };
                        Label meterManuItemLabel = new Label
                        {
                            Text = _translator.Translate("meterManualBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        meterManuItemPanel.Controls.Add(meterManuItemLabel);
                        meterManuItemLabel.Click += meterManualToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(meterManuItemPanel);
                        // The flow break after the last setup tile ends the tile row here.
                        flowLayoutPanelMain.SetFlowBreak(meterManuItemPanel, value: true);
                    }
                }
                else if (hasWallboxes && !hasMeters)
                {
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel meterManuItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "meterManuItemPanel"
                        };
                        Label meterManuItemLabel = new Label
                        {
                            Text = _translator.Translate("meterManualBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        meterManuItemPanel.Controls.Add(meterManuItemLabel);
                        meterManuItemLabel.Click += meterManualToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(meterManuItemPanel);
                    }
                    if (showChargingParkSetting)
                    {
                        Panel externalInputItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "externalInputItem"
                        };
                        Label externalInputItemLabel = new Label
                        {
                            Text = _translator.Translate("externalInputItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        externalInputItemPanel.Controls.Add(externalInputItemLabel);
                        externalInputItemLabel.Click += externalInputToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(externalInputItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel whiteListItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "whiteListItem"
                        };
                        Label whiteListItemLabel = new Label
                        {
                            Text = _translator.Translate("whiteListItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        whiteListItemPanel.Controls.Add(whiteListItemLabel);
                        whiteListItemLabel.Click += whiteListToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(whiteListItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel chargingItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "chargingItem"
                        };
                        Label chargingItemLabel = new Label
                        {
                            Text = _translator.Translate("chargingItem"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        chargingItemPanel.Controls.Add(chargingItemLabel);
                        chargingItemLabel.Click += chargingDataToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(chargingItemPanel);
                    }
                    // The borderless dummy tile exists only to carry this row's flow break.
                    // Because it is added only with park settings, no flow break follows the
                    // charging data tile when the user has only showCharging.
                    if (showChargingParkSetting)
                    {
                        Panel dummyPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.None,
                            Tag = "dummyItem"
                        };
                        flowLayoutPanelMain.Controls.Add(dummyPanel);
                        flowLayoutPanelMain.SetFlowBreak(dummyPanel, value: true);
                    }
                }
                else if (!hasWallboxes && hasMeters)
                {
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel wallboxAutoItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "wallboxAutoItemPanel"
                        };
                        Label wallboxAutoItemLabel = new Label
                        {
                            Text = _translator.Translate("wallboxAutomaticBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        wallboxAutoItemPanel.Controls.Add(wallboxAutoItemLabel);
                        wallboxAutoItemLabel.Click += wallboxAutomaticToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(wallboxAutoItemPanel);
                    }
                    if (showChargingParkSetting || showCharging)
                    {
                        Panel wallboxManuItemPanel = new Panel
                        {
                            Width = 260,
                            Height = 90,
                            Margin = new Padding(10, 5, 10, 5),
                            BorderStyle = BorderStyle.FixedSingle,
                            Tag = "wallboxManuItemPanel"
                        };
                        Label wallboxManuItemLabel = new Label
                        {
                            Text = _translator.Translate("wallboxManualBigButton"),
                            Font = _overviewFont,
                            ForeColor = _labelColor,
                            BackColor = Color.Transparent,
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleCenter
                        };
                        wallboxManuItemPanel.Controls.Add(wallboxManuItemLabel);
                        wallboxManuItemLabel.Click += wallboxManualToolStripMenuItem_Click;
                        flowLayoutPanelMain.Controls.Add(wallboxManuItemPanel);
                        flowLayoutPanelMain.SetFlowBreak(wallboxManuItemPanel, value: true);
                    }
                }
                // The separator width is computed once, from the panel's width at build time minus
                // a fixed offset field, so it is not recalculated here if the panel is resized
                // later.
                Panel tileSeparatorPanel = new Panel
                {
                    Height = 5,
                    Width = flowLayoutPanelMain.Width - flowLayoutPanelMainSeparatorWidthOffset,
                    BackColor = Color.Black,
                    Margin = new Padding(10, 5, 10, 5),
                    Anchor = AnchorStyles.Left | AnchorStyles.Right
                };
                flowLayoutPanelMain.Controls.Add(tileSeparatorPanel);
                // Repaints immediately so the tiles appear before the wallbox cards, whose
                // connection tests run inline further down.
                flowLayoutPanelMain.Refresh();
                // The section header is a borderless 30 px panel holding a centred translated
                // label. It uses a different width offset than the separators.
                Panel horizontalLineWallbox = new Panel
                {
                    Width = flowLayoutPanelMain.Width - flowLayoutPanelMainHLWidthOffset,
                    Height = 30,
                    Margin = new Padding(10, 5, 10, 5),
                    BorderStyle = BorderStyle.None
                };
                Label horizontalLineWallboxLabel = new Label
                {
                    Text = _translator.Translate("hlWallbox"),
                    Font = _overviewFont,
                    ForeColor = _labelColor,
                    BackColor = Color.Transparent,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                horizontalLineWallbox.Controls.Add(horizontalLineWallboxLabel);
                flowLayoutPanelMain.Controls.Add(horizontalLineWallbox);
                Panel separatorPanel = new Panel
                {
                    Height = 5,
                    Width = flowLayoutPanelMain.Width - flowLayoutPanelMainSeparatorWidthOffset,
                    BackColor = Color.Black,
                    Margin = new Padding(10, 5, 10, 5),
                    Anchor = AnchorStyles.Left | AnchorStyles.Right
                };
                flowLayoutPanelMain.Controls.Add(separatorPanel);
                // Iterates the configuration's own list. The SynchronizeState values written below
                // land on the same Wallbox objects the configuration holds, so they carry over to
                // the next rebuild.
                List<Wallbox> wallboxes = _actualChargingParkConfiguration.Wallboxes;
                foreach (Wallbox wb in wallboxes)
                {
                    // Rows step 15 px from y=20. Traced: IP at 20, serial 35, name 50, power 65,
                    // energy 80, duration 95, charging state 110 and currents 125. The first
                    // button row sits at 155, the second at 185 and the status line at 230, all
                    // inside the 260 px card.
                    yPosition = 20;

                    // Both the card's Tag and its Name carry the serial number. The card uses a
                    // stretched background image instead of a border.
                    Panel wallboxCard = new Panel
                    {
                        Width = 260,
                        Height = 260,
                        Margin = new Padding(10, 5, 10, 5),
                        BorderStyle = BorderStyle.None,
                        Tag = wb.SerialNumber,
                        BackgroundImage = Resources.Wallbox_grey_outbound,
                        BackgroundImageLayout = ImageLayout.Stretch
                    };
                    // If the name assignment throws, the exception is swallowed and the card keeps
                    // its default name. Its Tag still holds the serial number.
                    try
                    {
                        wallboxCard.Name = wb.SerialNumber;
                    }
                    catch
                    {
                    }
                    // Only these two states trigger a connection test. "No Password" and any other
                    // value skip it and fall to the matching case in the switch below.
                    if (wb.SynchronizeState == "Synchronized" || wb.SynchronizeState == "Not Synchronized")
                    {
                        // When the test fails, the state drops to "Not Synchronized" and no data
                        // is pulled, so the labels show whatever values the wallbox object already
                        // holds.
                        if (!wb.TestConnection())
                        {
                            wb.SynchronizeState = "Not Synchronized";
                        }
                        else
                        {
                            wb.SynchronizeState = "Synchronized";
                            // Each pull has its own try, so a failing key-value sync does not stop
                            // the state sync, and neither failure stops the card from being built.
                            // The state stays "Synchronized" even if both pulls fail.
                            try
                            {
                                wb.SynchronizeKeyValueData();
                            }
                            catch
                            {
                            }
                            try
                            {
                                wb.SynchronizeStateData();
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Each row is a caption label at x=20 and a value label at x=140. Every label
                    // is transparent so the card's background image shows through.
                    Label ip1 = new Label
                    {
                        Text = _translator.Translate("ipWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "ip1Label"
                    };
                    // A null IP address is shown as empty text. The serial number and name below
                    // are handled the same way.
                    Label ip2 = new Label
                    {
                        Text = wb.IpAddress ?? "",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "ip2Label"
                    };
                    yPosition += 15;
                    Label serial1 = new Label
                    {
                        Text = _translator.Translate("serialNumberWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "serial1Label"
                    };
                    Label serial2 = new Label
                    {
                        Text = wb.SerialNumber ?? "",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "serial2Label"
                    };
                    yPosition += 15;
                    Label name1 = new Label
                    {
                        Text = _translator.Translate("nameWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "name1Label"
                    };
                    Label name2 = new Label
                    {
                        Text = wb.Name ?? "",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "name2Label"
                    };
                    yPosition += 15;
                    Label power1 = new Label
                    {
                        Text = _translator.Translate("powerWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "power1Label"
                    };
                    // Power, energy and duration are printed as stored, with only a unit appended
                    // (W, Wh, s) and no scaling. For example, a ChargingConsumption of 1500 reads
                    // "1500 Wh".
                    Label power2 = new Label
                    {
                        Text = $"{wb.ChargingPower} W",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "power2Label"
                    };
                    yPosition += 15;
                    Label energy1 = new Label
                    {
                        Text = _translator.Translate("energyWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "energy1Label"
                    };
                    Label energy2 = new Label
                    {
                        Text = $"{wb.ChargingConsumption} Wh",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "energy2Label"
                    };
                    yPosition += 15;
                    Label duration1 = new Label
                    {
                        Text = _translator.Translate("durationWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "duration1Label"
                    };
                    Label duration2 = new Label
                    {
                        Text = $"{wb.ChargingDuration} s",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "duration2Label"
                    };
                    yPosition += 15;
                    Label evState1 = new Label
                    {
                        Text = _translator.Translate("chargingStateWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "evState1Label"
                    };
                    // The wallbox's Type2State value is itself used as the translation key. A null
                    // translation result becomes empty text.
                    Label evState2 = new Label
                    {
                        Text = _translator.Translate(wb.Type2State) ?? "",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "evState2Label"
                    };
                    yPosition += 15;
                    Label current = new Label
                    {
                        Text = _translator.Translate("chargingCurrentWbOverviewUI"),
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(20, yPosition),
                        Tag = "currentLabel"
                    };
                    // F0 rounds each phase current to whole amperes, so 15.6 reads "16 A". The
                    // three phases sit at x 140, 170 and 200, 30 px apart.
                    Label currentL1 = new Label
                    {
                        Text = wb.ChargingMeterL1.ToString("F0") + " A",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(140, yPosition),
                        Tag = "currentL1Label"
                    };
                    Label currentL2 = new Label
                    {
                        Text = wb.ChargingMeterL2.ToString("F0") + " A",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(170, yPosition),
                        Tag = "currentL2Label"
                    };
                    Label currentL3 = new Label
                    {
                        Text = wb.ChargingMeterL3.ToString("F0") + " A",
                        AutoSize = true,
                        BackColor = Color.Transparent,
                        Location = new Point(200, yPosition),
                        Tag = "currentL3Label"
                    };
                    // Two 15 px steps leave a 30 px gap before the buttons, moving from 125 to the
                    // first button row at 155.
                    yPosition += 15;
                    yPosition += 15;
                    // Each button tag joins the wallbox's serial number with an action suffix ("
                    // pwButton", " nButton", " ipButton", " rfButton", " cfButton"), so one tag
                    // names both the wallbox and the action.
                    Button changePwButton = new Button
                    {
                        Text = _translator.Translate("setPwWbOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(20, yPosition),
                        Tag = wb.SerialNumber + " pwButton"
                    };
                    changePwButton.Click += PanelOverviewButtonWbChangePw_Click;
                    Button changeNameButton = new Button
                    {
                        Text = _translator.Translate("setNameWbOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(140, yPosition),
                        Tag = wb.SerialNumber + " nButton"
                    };
                    changeNameButton.Click += PanelOverviewButtonWbChangeName_Click;
                    // The change-IP button takes the same slot as the change-name button (x=140).
                    // In every case of the switch below, exactly one of the two is made visible,
                    // so they never show on top of each other.
                    Button changeIpButton = new Button
                    {
                        Text = _translator.Translate("setIpWbOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(140, yPosition),
                        Tag = wb.SerialNumber + " ipButton"
                    };
                    // Advances to the second button row, so 155 becomes 185 for the refresh and
                    // config buttons.
                    yPosition += 30;
                    changeIpButton.Click += PanelOverviewButtonWbChangeIp_Click;
                    Button refreshButton = new Button
                    {
                        Text = _translator.Translate("refreshWbOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(20, yPosition),
                        Tag = wb.SerialNumber + " rfButton"
                    };
                    refreshButton.Click += PanelOverviewButtonWbRefreshStatus_Click;
                    // The config button shares the second row with refresh. It is only attached to
                    // the card when park settings are shown.
                    Button configButton = new Button
                    {
                        Text = _translator.Translate("configWbOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(140, yPosition),
                        Tag = wb.SerialNumber + " cfButton"
                    };
                    yPosition += 30;
                    configButton.Click += PanelOverviewButtonWbOpenConfig_Click;
                    // After the second row's +30, this extra 15 px places the status line at 230
                    // (185 + 30 + 15).
                    yPosition += 15;
                    Color stateColor;
                    string stateText;
                    // Maps the state to a circle colour, a translated status text and the button
                    // set. "Synchronized" shows green with the name and config buttons. Every
                    // other state shows the password and IP buttons with a yellow or red circle.
                    switch (wb.SynchronizeState)
                    {
                        case "Synchronized":
                            stateColor = Color.LightGreen;
                            changePwButton.Visible = false;
                            changeIpButton.Visible = false;
                            changeNameButton.Visible = true;
                            // Visible only matters with park settings, because the config button
                            // is added to the card only in that case further down.
                            if (showChargingParkSetting)
                            {
                                configButton.Visible = true;
                            }
                            else
                            {
                                configButton.Visible = false;
                            }
                            stateText = _translator.Translate("syncStateSyncWbOverviewUI");
                            break;
                        // An unreachable wallbox keeps its password and IP buttons, and the yellow
                        // circle sets it apart from the red "No Password" case.
                        case "Not Synchronized":
                            stateColor = Color.Yellow;
                            changePwButton.Visible = true;
                            changeIpButton.Visible = true;
                            changeNameButton.Visible = false;
                            configButton.Visible = false;
                            stateText = _translator.Translate("syncStateNoSyncWbOverviewUI");
                            break;
                        case "No Password":
                            stateColor = Color.Red;
                            changePwButton.Visible = true;
                            changeIpButton.Visible = true;
                            changeNameButton.Visible = false;
                            configButton.Visible = false;
                            stateText = _translator.Translate("syncStateNoPwWbOverviewUI");
                            break;
                        // Any unknown state, including null, is written back onto the wallbox as
                        // "No Password". The next rebuild therefore lands in that case and skips
                        // the connection test.
                        default:
                            wb.SynchronizeState = "No Password";
                            stateColor = Color.Red;
                            changePwButton.Visible = true;
                            changeIpButton.Visible = true;
                            changeNameButton.Visible = false;
                            configButton.Visible = false;
                            stateText = _translator.Translate("syncStateNoPwWbOverviewUI");
                            break;
                    }
                    // The status line combines a translated caption with the state text chosen
                    // above, and the circle colour set by the switch. Its tag follows the same
                    // pattern of serial number plus suffix.
                    InfoText statusCircle = new InfoText
                    {
                        Text = _translator.Translate("stateWbOverviewUI") + ": " + stateText,
                        CircleColor = stateColor,
                        AutoSize = true,
                        Location = new Point(20, yPosition),
                        Tag = wb.SerialNumber + " statusRadioButton"
                    };
                    // Controls are attached only after visibility and state have been decided, so
                    // the card is complete when it joins the panel.
                    wallboxCard.Controls.Add(ip1);
                    wallboxCard.Controls.Add(ip2);
                    wallboxCard.Controls.Add(serial1);
                    wallboxCard.Controls.Add(serial2);
                    wallboxCard.Controls.Add(name1);
                    wallboxCard.Controls.Add(name2);
                    wallboxCard.Controls.Add(power1);
                    wallboxCard.Controls.Add(power2);
                    wallboxCard.Controls.Add(energy1);
                    wallboxCard.Controls.Add(energy2);
                    wallboxCard.Controls.Add(duration1);
                    wallboxCard.Controls.Add(duration2);
                    wallboxCard.Controls.Add(evState1);
                    wallboxCard.Controls.Add(evState2);
                    wallboxCard.Controls.Add(current);
                    wallboxCard.Controls.Add(currentL1);
                    wallboxCard.Controls.Add(currentL2);
                    wallboxCard.Controls.Add(currentL3);
                    wallboxCard.Controls.Add(changePwButton);
                    wallboxCard.Controls.Add(changeNameButton);
                    wallboxCard.Controls.Add(changeIpButton);
                    wallboxCard.Controls.Add(refreshButton);
                    // Users without park settings do not get a config button on the card at all,
                    // not merely a hidden one.
                    if (showChargingParkSetting)
                    {
                        wallboxCard.Controls.Add(configButton);
                    }
                    wallboxCard.Controls.Add(statusCircle);
                    flowLayoutPanelMain.Controls.Add(wallboxCard);
                    // Repaints after each card so the cards appear one by one while the remaining
                    // wallboxes are still being tested.
                    flowLayoutPanelMain.Refresh();
                }
                // The closing separator appears only when there is at least one wallbox card. The
                // meter header below is added in every case, even with no meters.
                if (wallboxes.Count > 0)
                {
                    Panel separatorPanelWb = new Panel
                    {
                        Height = 5,
                        Width = flowLayoutPanelMain.Width - flowLayoutPanelMainSeparatorWidthOffset,
                        BackColor = Color.Black,
                        Margin = new Padding(10, 5, 10, 5),
                        Anchor = AnchorStyles.Left | AnchorStyles.Right
                    };
                    flowLayoutPanelMain.Controls.Add(separatorPanelWb);
                }
                Panel horizontalLineMeter = new Panel
                {
                    Width = flowLayoutPanelMain.Width - flowLayoutPanelMainHLWidthOffset,
                    Height = 30,
                    Margin = new Padding(10, 5, 10, 5),
                    BorderStyle = BorderStyle.None
                };
                Label horizontalLineMeterLabel = new Label
                {
                    Text = _translator.Translate("hlMeter"),
                    Font = _overviewFont,
                    ForeColor = _labelColor,
                    BackColor = Color.Transparent,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                horizontalLineMeter.Controls.Add(horizontalLineMeterLabel);
                flowLayoutPanelMain.Controls.Add(horizontalLineMeter);
                Panel separatorPanelMeter = new Panel
                {
                    Height = 5,
                    Width = flowLayoutPanelMain.Width - flowLayoutPanelMainSeparatorWidthOffset,
                    BackColor = Color.Black,
                    Margin = new Padding(10, 5, 10, 5),
                    Anchor = AnchorStyles.Left | AnchorStyles.Right
                };
                flowLayoutPanelMain.Controls.Add(separatorPanelMeter);
                foreach (Meter meter in _actualChargingParkConfiguration.Meters)
                {
                    // Meter cards are 130 px high, bordered and without a background image. Their
                    // Tag holds the meter's name.
                    Panel meterCard = new Panel
                    {
                        Width = 260,
                        Height = 130,
                        Margin = new Padding(10, 5, 10, 5),
                        BorderStyle = BorderStyle.FixedSingle,
                        Tag = meter.Name
                    };
                    // If assigning the meter's name throws, the card is named after its IP address
                    // instead.
                    try
                    {
                        meterCard.Name = meter.Name;
                    }
                    catch
                    {
                        meterCard.Name = meter.IpAddress;
                    }
                    // Rows at 20, 35, 50 and 65, then both buttons at 80, which fits the 130 px
                    // card. The final +30 below is not used for placement afterwards.
                    yPosition = 20;
                    Label ip1 = new Label
                    {
                        Text = _translator.Translate("ipEmOverviewUI"),
                        AutoSize = true,
                        Location = new Point(20, yPosition),
                        Tag = "ip1Label"
                    };
                    // The value labels here set no transparent background, unlike the wallbox card
                    // labels, since the meter card has no background image to show through.
                    Label ip2 = new Label
                    {
                        Text = meter.IpAddress ?? "",
                        AutoSize = true,
                        Location = new Point(140, yPosition),
                        Tag = "ip2Label"
                    };
                    yPosition += 15;
                    Label port1 = new Label
                    {
                        Text = _translator.Translate("portEmOverviewUI"),
                        AutoSize = true,
                        Location = new Point(20, yPosition),
                        Tag = "port1Label"
                    };
                    Label port2 = new Label
                    {
                        Text = meter.Port ?? "",
                        AutoSize = true,
                        Location = new Point(140, yPosition),
                        Tag = "port2Label"
                    };
                    yPosition += 15;
                    Label model1 = new Label
                    {
                        Text = _translator.Translate("modelEmOverviewUI"),
                        AutoSize = true,
                        Location = new Point(20, yPosition),
                        Tag = "model1Label"
                    };
                    Label model2 = new Label
                    {
                        Text = meter.Model ?? "",
                        AutoSize = true,
                        Location = new Point(140, yPosition),
                        Tag = "model2Label"
                    };
                    yPosition += 15;
                    Label location1 = new Label
                    {
                        Text = _translator.Translate("locationEmOverviewUI"),
                        AutoSize = true,
                        Location = new Point(20, yPosition),
                        Tag = "location1Label"
                    };
                    Label location2 = new Label
                    {
                        Text = meter.Location ?? "",
                        AutoSize = true,
                        Location = new Point(140, yPosition),
                        Tag = "location2Label"
                    };
                    yPosition += 15;
                    // Meter button tags use the meter name rather than its IP. Two meters with the
                    // same name therefore carry identical tags.
                    Button changeIpButton = new Button
                    {
                        Text = _translator.Translate("setIpEmOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(20, yPosition),
                        Tag = meter.Name + " ipButton"
                    };
                    changeIpButton.Click += PanelOverviewButtonMeterChangeIp_Click;
                    Button changePortButton = new Button
                    {
                        Text = _translator.Translate("setPortEmOverviewUI"),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Enabled = true,
                        Width = 100,
                        Height = 25,
                        Location = new Point(140, yPosition),
                        Tag = meter.Name + " portButton"
                    };
                    yPosition += 30;
                    changePortButton.Click += PanelOverviewButtonMeterChangePort_Click;
                    meterCard.Controls.Add(ip1);
                    meterCard.Controls.Add(ip2);
                    meterCard.Controls.Add(port1);
                    meterCard.Controls.Add(port2);
                    meterCard.Controls.Add(model1);
                    meterCard.Controls.Add(model2);
                    meterCard.Controls.Add(location1);
                    meterCard.Controls.Add(location2);
                    meterCard.Controls.Add(changeIpButton);
                    meterCard.Controls.Add(changePortButton);
                    // Each finished meter card is added and painted at once, just as the wallbox
                    // cards are.
                    flowLayoutPanelMain.Controls.Add(meterCard);
                    flowLayoutPanelMain.Refresh();
                }
                // Reached only when the whole build succeeds. After an exception this line is
                // skipped, and the controls added before the failure stay in the panel.
                flowLayoutPanelMain.Visible = true;
            }
            catch (Exception ex)
            {
                // The exception goes to the log first, then the user sees a localized error box
                // placed by MessageBoxPosition().
                LogHelper.Logger.Error(ex, "UpdateOverviewUI: Error");
                CustomMessageBox.Show(_translator.Translate("errorMessage1OverviewUI"), _translator.Translate("errorMessage2OverviewUI"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, MessageBoxPosition(), _translator);
            }
        }
    }
}
