/*
 * Shows a modal dialog that asks the user for one value, either typed text (optionally masked) or
 * a choice from a list. Each constructor reuses the same layout, hides the input control it does
 * not need and places the label, input and OK button. The static Show overloads build the dialog,
 * show it modally and return InputText when the result is OK, or string.Empty otherwise. The OK
 * button's Click handler copies the value into InputText before the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public class InputBox : Form
    {
        /// <summary>
        /// Starts as string.Empty and is set only by an OK Click handler, so it stays empty if no
        /// handler was attached.
        /// </summary>
        public string InputText { get; private set; } = string.Empty;

        /// <summary>
        /// Text-entry mode, with the combo box hidden; prefilled is the initial text of the box.
        /// </summary>
        public InputBox(string message, string title, string prefilled, Point location, Boolean passwordInput)
        {
            InitializeComponent();

            // A null or empty title or message is replaced with a single space.
            if (title == "" || title == string.Empty || title == null) { title = " "; }
            if (message == "" || message == string.Empty || message == null) { message = " "; }

            this.Text = title;

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Width = 400;
            this.Height = 250;
            // Manual placement makes location the dialog's top-left corner in screen coordinates.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;

            // Pressing Enter clicks btnOk, which runs the same Click handler as a mouse click.
            this.AcceptButton = btnOk;

            // Focus auf das Textfeld setzen, wenn das Formular geladen wird
            this.Load += (s, e) => tbInput.Focus();

            cbInput.Visible = false;

            lbPrompt.Size = new Size(350, 15);
            lbPrompt.Location = new Point(10, 20);
            lbPrompt.Text = message;

            tbInput.Size = new Size(200, 23);
            tbInput.Location = new Point(10, 50);
            tbInput.BorderStyle = BorderStyle.FixedSingle;

            tbInput.Text = prefilled;

            if(passwordInput)
            {
                // Only the display is masked; InputText still receives the plain typed text.
                tbInput.UseSystemPasswordChar = true; 
            }

            btnOk.Size = new Size(100, 30);
            btnOk.Location = new Point(50, 150);
            btnOk.Text = "OK";

            // Clicking this button sets the form's DialogResult to OK, which ShowDialog returns
            // and the Show methods test.
            btnOk.DialogResult = DialogResult.OK;
            btnOk.UseVisualStyleBackColor = false;

            btnOk.Click += (sender, e) =>
            {
                this.InputText = tbInput.Text;
                this.Close();
            };
        }

        /// <summary>
        /// List mode, with the text box hidden; comboBoxContent must not be null, because the
        /// foreach would throw.
        /// </summary>
        public InputBox(String message, String title, String[] comboBoxContent, Point location)
        {
            InitializeComponent();

            this.Text = title;

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Width = 400;
            this.Height = 250;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;

            this.AcceptButton = btnOk;

            tbInput.Visible = false;

            lbPrompt.Size = new Size(350, 15);
            lbPrompt.Location = new Point(10, 20);
            lbPrompt.Text = message;

            cbInput.Size = new Size(200, 23);
            cbInput.Location = new Point(10, 50);

            // Items are added in the given order, and duplicates are kept.
            foreach (String str in comboBoxContent)
            {
                cbInput.Items.Add(str);
            }

            try
            {
                // With an empty list this throws ArgumentOutOfRangeException, which is swallowed
                // and leaves nothing selected.
                cbInput.SelectedIndex = 0;
            }
            catch { }


            btnOk.Size = new Size(100, 30);
            btnOk.Location = new Point(50, 150);
            btnOk.Text = "OK";

            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;

            // The handler is attached only when the list had at least one item. For an empty list,
            // OK still returns DialogResult.OK, but InputText stays string.Empty.
            if(cbInput.SelectedItem != null)
            {
                btnOk.Click += (sender, e) =>
                {
                    // Reads the item selected when OK is clicked, not the one preselected at
                    // construction. Text typed that matches no item leaves no selection, and the
                    // typed text is returned.
                    InputText = cbInput.SelectedItem?.ToString() ?? cbInput.Text;
                    Close();
                };
            }
        }

        /// <summary>
        /// Same behaviour as the array overload, taking a List instead.
        /// </summary>
        public InputBox(String message, String title, List<String> comboBoxContent, Point location)
        {
            InitializeComponent();

            this.Text = title;

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Width = 400;
            this.Height = 250;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;

            this.AcceptButton = btnOk;

            tbInput.Visible = false;

            lbPrompt.Size = new Size(350, 15);
            lbPrompt.Location = new Point(10, 20);
            lbPrompt.Text = message;

            cbInput.Size = new Size(200, 23);
            cbInput.Location = new Point(10, 50);

            foreach (String str in comboBoxContent)
            {
                cbInput.Items.Add(str);
            }

            try
            {
                cbInput.SelectedIndex = 0;
            }
            catch { }


            btnOk.Size = new Size(100, 30);
            btnOk.Location = new Point(50, 150);
            btnOk.Text = "OK";

            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;

            if (cbInput.SelectedItem != null)
            {
                btnOk.Click += (sender, e) =>
                {
                    InputText = cbInput.SelectedItem?.ToString() ?? cbInput.Text;
                    Close();
                };
            }
        }

        // Staticmethode für einfachen Aufruf
        public static String Show(String message, String title, Point location)
        {
            // Any result other than OK yields string.Empty, so a caller cannot tell a cancelled
            // dialog from empty input. The form is disposed when the method returns.
            using var inputBox = new InputBox(message, title, "", location, false);
            return inputBox.ShowDialog() == DialogResult.OK ? inputBox.InputText : string.Empty;
        }

        public static String Show(String message, String title, String prefilled, Point location)
        {
            using var inputBox = new InputBox(message, title, prefilled, location, false);
            return inputBox.ShowDialog() == DialogResult.OK ? inputBox.InputText : string.Empty;
        }

        public static String Show(String message, String title, String prefilled, Point location, Boolean passwordInput)
        {
            using var inputBox = new InputBox(message, title, prefilled, location, passwordInput);
            return inputBox.ShowDialog() == DialogResult.OK ? inputBox.InputText : string.Empty;
        }

        /// <summary>
        /// Returns the chosen item's text, the typed text if it matches no item, or string.Empty
        /// for an empty list.
        /// </summary>
        public static String Show(String message, String title, String[] comboBoxContent, Point location)
        {
            using var inputBox = new InputBox(message, title, comboBoxContent, location);
            return inputBox.ShowDialog() == DialogResult.OK ? inputBox.InputText : string.Empty;
        }

        public static String Show(String message, String title, List<String> comboBoxContent, Point location)
        {
            using var inputBox = new InputBox(message, title, comboBoxContent, location);
            return inputBox.ShowDialog() == DialogResult.OK ? inputBox.InputText : string.Empty;
        }

        /// <summary>
        /// When disposing is true, the owned component container is released if one exists, then
        /// the base form disposes its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Sets designer defaults that the constructors partly override. For example, the combo box
        /// moves from (10,94) to (10,50), the text box's spot, and OK moves from (100,150) to
        /// (50,150). ControlBox false removes the title-bar buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbInput = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.cbInput = new System.Windows.Forms.ComboBox();
            this.lbPrompt = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tbInput
            // 
            this.tbInput.Location = new System.Drawing.Point(10, 50);
            this.tbInput.Name = "tbInput";
            this.tbInput.Size = new System.Drawing.Size(200, 23);
            this.tbInput.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(100, 150);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 30);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "button1";
            this.btnOk.UseVisualStyleBackColor = false;
            // 
            // cbInput
            // 
            this.cbInput.FormattingEnabled = true;
            this.cbInput.Location = new System.Drawing.Point(10, 94);
            this.cbInput.Name = "cbInput";
            this.cbInput.Size = new System.Drawing.Size(200, 23);
            this.cbInput.TabIndex = 2;
            // 
            // lbPrompt
            // 
            this.lbPrompt.AutoSize = true;
            this.lbPrompt.Location = new System.Drawing.Point(10, 20);
            this.lbPrompt.Name = "lbPromt";
            this.lbPrompt.Size = new System.Drawing.Size(38, 15);
            this.lbPrompt.TabIndex = 3;
            this.lbPrompt.Text = "label1";
            // 
            // InputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(384, 211);
            this.ControlBox = false;
            this.Controls.Add(this.lbPrompt);
            this.Controls.Add(this.cbInput);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tbInput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "InputBox";
            this.ShowIcon = false;
            this.Text = "InputBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Input control for the text-entry constructor.
        /// </summary>
        private System.Windows.Forms.TextBox tbInput;
        private System.Windows.Forms.Button btnOk;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Input control for the list constructors.
        /// </summary>
        private System.Windows.Forms.ComboBox cbInput;
        private System.Windows.Forms.Label lbPrompt;
    }
}
