using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        // Thread-safe helper delegates (Form1.cs, Form1.SearchInfoAndLogin.cs).
        delegate void SetTextBoxCallback(TextBox textBox, string text);
        delegate void ClearTextBoxCallback(TextBox textBox);
        delegate void EnableComboBoxCallback(ComboBox comboBox, bool state);
        delegate void EnableButtonCallback(Button button, bool state);
        delegate void EnableGroupBoxCallback(GroupBox groupBox, bool state);
        delegate void SetButtonTextCallback(Button button, string text);
        delegate void SetButtonColorCallback(Button button, Color color);
        delegate void SetTrackbarCallback(TrackBar trackBar, int value);
        delegate void SetComboBoxSelectedItemCallback(ComboBox comboBox, int itemIndex);

        /// <summary>
        /// The control buttons of the charging data view; each name is also the button's Name and
        /// Tag.
        /// </summary>
        enum ButtonCommandsChargingDataUI
        {
            Back,
            Load,
            LoadAll,
            ExportPdf,
            ExportCsv
        }

        /// <summary>
        /// Font of the charging data and whitelist grids (unset: the default font).
        /// </summary>
        private static Font _gridFont;

        /// <summary>
        /// Font of the overview's tiles and headings (unset: the default font).
        /// </summary>
        private static Font _overviewFont;

        /// <summary>
        /// Background colour of the charging data and whitelist grids.
        /// </summary>
        private static Color _gridBackColor = Color.White;

        /// <summary>
        /// Creates the form's fixed controls: the menu strip, the main and the two control panels,
        /// the info text box, the logo, the refresh timer icon with its text, and the one-shot timer
        /// of the automatic wallbox search. The constructor places them from the form size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStripMainMenu = new MenuStrip();
            this.textBoxInfo = new TextBox();
            this.timerWallboxSearch = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanelMain = new FlowLayoutPanel();
            this.flowLayoutPanelControl = new FlowLayoutPanel();
            this.flowLayoutPanelControl2 = new FlowLayoutPanel();
            this.pictureBoxLogo = new PictureBox();
            this.pictureBoxTimer = new PictureBox();
            this.textBoxTimer = new TextBox();
            this.SuspendLayout();

            this.menuStripMainMenu.Location = new Point(0, 0);
            this.menuStripMainMenu.Name = "menuStripMainMenu";

            this.textBoxInfo.Multiline = true;
            this.textBoxInfo.ReadOnly = true;
            this.textBoxInfo.ScrollBars = ScrollBars.Vertical;
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.Size = new Size(360, 100);

            this.timerWallboxSearch.Tick += new EventHandler(this.timerWallboxSearch_Tick);

            this.flowLayoutPanelMain.Name = "flowLayoutPanelMain";

            this.flowLayoutPanelControl.Name = "flowLayoutPanelControl";
            this.flowLayoutPanelControl.Size = new Size(360, 100);

            this.flowLayoutPanelControl2.Name = "flowLayoutPanelControl2";
            this.flowLayoutPanelControl2.Size = new Size(360, 410);
            this.flowLayoutPanelControl2.AutoScroll = true;

            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new Size(300, 60);
            this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;

            this.pictureBoxTimer.Name = "pictureBoxTimer";
            this.pictureBoxTimer.Size = new Size(32, 32);
            this.pictureBoxTimer.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBoxTimer.Image = global::Wallbox_Verwaltungs_Tool.Properties.Resources.Timer2_Off;
            this.pictureBoxTimer.Click += new EventHandler(this.pictureBoxTimer_Click);

            this.textBoxTimer.Name = "textBoxTimer";
            this.textBoxTimer.Size = new Size(300, 20);

            this.ClientSize = new Size(1184, 661);
            this.Size = new Size(1200, 700);
            this.Controls.Add(this.flowLayoutPanelMain);
            this.Controls.Add(this.flowLayoutPanelControl);
            this.Controls.Add(this.flowLayoutPanelControl2);
            this.Controls.Add(this.textBoxInfo);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.pictureBoxTimer);
            this.Controls.Add(this.textBoxTimer);
            this.Controls.Add(this.menuStripMainMenu);
            this.MainMenuStrip = this.menuStripMainMenu;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.Resize += new EventHandler(this.Form1_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
