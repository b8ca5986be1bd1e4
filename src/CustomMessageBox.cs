/*
 * Shows a modal message dialog at a caller-chosen screen position with a system icon, a
 * word-wrapped message and one or two translated buttons. The constructor sizes the message label
 * to its measured text height, places the button row below the taller of label and icon, and grows
 * the form to fit. Each button is added under a fixed Name and then fetched back through Controls
 * by that Name to become the Enter and Esc button. Show builds the form, runs it modally and
 * disposes it once a result exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Modal message box placed at a given screen position, with an icon and translated button
    /// texts. Show returns the DialogResult of the clicked button: OK or Cancel for Ok and
    /// OkCancel, Yes or No for YesNo.
    /// </summary>
    class CustomMessageBox : Form
    {
        public enum CustomMessageBoxButtons
        {
            Ok,
            OkCancel,
            YesNo
        }

        public enum CustomMessageBoxIcon
        {
            Information,
            Question,
            Warning,
            Error
        }

        public CustomMessageBox(string text, string caption, CustomMessageBoxButtons buttons, CustomMessageBoxIcon icon, Point location, Translator translator)
        {
            InitializeComponent();

            this.Text = caption;

            // Without Manual start position the form ignores Location and places itself.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;

            switch (icon)
            {
                case CustomMessageBoxIcon.Information:
                    pbIcon.Image = SystemIcons.Information.ToBitmap();
                    break;
                case CustomMessageBoxIcon.Question:
                    pbIcon.Image = SystemIcons.Question.ToBitmap();
                    break;
                case CustomMessageBoxIcon.Warning:
                    pbIcon.Image = SystemIcons.Warning.ToBitmap();
                    break;
                case CustomMessageBoxIcon.Error:
                    pbIcon.Image = SystemIcons.Error.ToBitmap();
                    break;
            }

            // The message wraps at 300 pixels; the form grows with the height of the text.
            Size textSize = TextRenderer.MeasureText(text, lbMessage.Font, new Size(300, 0), TextFormatFlags.WordBreak);
            // Only the height comes from the measurement; the width stays fixed so every line
            // wraps at the same edge.
            lbMessage.Size = new Size(300, textSize.Height);
            lbMessage.Text = text;

            // Example: a single-line message 15 pixels high ends at 35, the icon at 20 + 32 = 52,
            // so buttons start at 72 and the client area is 122 high, leaving 20 pixels under the
            // 30-pixel buttons.
            int buttonY = Math.Max(lbMessage.Bottom, pbIcon.Bottom) + 20;
            this.ClientSize = new Size(384, buttonY + 50);

            // The first button is on the left, the second on the right; a single button sits on
            // the right.
            switch (buttons)
            {
                case CustomMessageBoxButtons.Ok:
                    // With one button, Enter and Esc both return OK, since it is both Accept and
                    // Cancel button.
                    AddButton("buttonOk", translator.Translate("okButtonCustomMessageBox"), DialogResult.OK, new Point(274, buttonY));
                    // The lookup works only because AddButton sets Name and adds the button
                    // straight to the form's Controls.
                    this.AcceptButton = (Button)Controls["buttonOk"];
                    this.CancelButton = (Button)Controls["buttonOk"];
                    break;
                case CustomMessageBoxButtons.OkCancel:
                    // Two 100-pixel buttons at 164 and 274 leave a 10-pixel gap, and the right one
                    // ends 10 pixels inside the 384-pixel width.
                    AddButton("buttonOk", translator.Translate("okButtonCustomMessageBox"), DialogResult.OK, new Point(164, buttonY));
                    AddButton("buttonCancel", translator.Translate("cancelButtonCustomMessageBox"), DialogResult.Cancel, new Point(274, buttonY));
                    this.AcceptButton = (Button)Controls["buttonOk"];
                    this.CancelButton = (Button)Controls["buttonCancel"];
                    break;
                case CustomMessageBoxButtons.YesNo:
                    AddButton("buttonYes", translator.Translate("yesButtonCustomMessageBox"), DialogResult.Yes, new Point(164, buttonY));
                    AddButton("buttonNo", translator.Translate("noButtonCustomMessageBox"), DialogResult.No, new Point(274, buttonY));
                    this.AcceptButton = (Button)Controls["buttonYes"];
                    this.CancelButton = (Button)Controls["buttonNo"];
                    break;
            }
        }

        /// <summary>
        /// Adds a button whose click ends ShowDialog with the given result.
        /// </summary>
        private void AddButton(string name, string text, DialogResult result, Point location)
        {
            Button button = new Button
            {
                Name = name,
                Text = text,
                DialogResult = result,
                Size = new Size(100, 30),
                Location = location,
                UseVisualStyleBackColor = false
            };
            // Added to the form itself, not a panel, so Controls[name] in the constructor finds
            // it.
            this.Controls.Add(button);
        }

        // Staticmethode für einfachen Aufruf
        public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, CustomMessageBoxIcon icon, Point location, Translator translator)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // releases it after the result is read.
            using (var messageBox = new CustomMessageBox(text, caption, buttons, icon, location, translator))
            {
                return messageBox.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generierter Code

        private void InitializeComponent()
        {
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.lbMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pbIcon
            // 
            this.pbIcon.Location = new System.Drawing.Point(20, 20);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(32, 32);
            this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbIcon.TabStop = false;
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = false;
            this.lbMessage.Location = new System.Drawing.Point(70, 20);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(300, 15);
            this.lbMessage.Text = "label1";
            // 
            // CustomMessageBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(384, 140);
            this.ControlBox = false;
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.pbIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CustomMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "CustomMessageBox";
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pbIcon;
        private System.Windows.Forms.Label lbMessage;
    }
}
