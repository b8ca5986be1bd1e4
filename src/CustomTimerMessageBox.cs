using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Message box without buttons that counts down the given seconds ("5 s", "4 s", ...) and
    /// closes itself at zero. It is shown modeless, so Show returns at once and the caller's work
    /// (such as the wallbox search) runs while the count-down is on screen.
    /// </summary>
    public class CustomTimerMessageBox : Form
    {
        private int _remainingSeconds;
        private readonly string _unit;

        public CustomTimerMessageBox(string message, string title, int seconds, Point location, string unit)
        {
            InitializeComponent();

            _remainingSeconds = seconds;
            _unit = unit;

            this.Text = title;

            // Manual is required, otherwise the form ignores Location and positions itself.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;

            // The message wraps at 350 pixels; the count-down follows below it.
            Size textSize = TextRenderer.MeasureText(message, lbMessage.Font, new Size(350, 0), TextFormatFlags.WordBreak);
            lbMessage.Size = new Size(350, textSize.Height);
            lbMessage.Text = message;

            lbCountdown.Location = new Point(10, lbMessage.Bottom + 20);
            lbCountdown.Text = _remainingSeconds.ToString() + " " + _unit;

            this.ClientSize = new Size(384, lbCountdown.Bottom + 20);

            timerCountdown.Tick += timerCountdown_Tick;
        }

        /// <summary>
        /// Counts one second down and closes the box when none is left. Closing a modeless form
        /// also disposes it and, through components, the timer.
        /// </summary>
        private void timerCountdown_Tick(object sender, EventArgs e)
        {
            try
            {
                _remainingSeconds--;

                if (_remainingSeconds <= 0)
                {
                    timerCountdown.Stop();
                    this.Close();
                }
                else
                {
                    lbCountdown.Text = _remainingSeconds.ToString() + " " + _unit;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "CustomTimerMessageBox timerCountdown_Tick: Error");
            }
        }

        // Staticmethode für einfachen Aufruf
        public static void Show(string message, string title, int seconds, Point location, string unit)
        {
            var timerMessageBox = new CustomTimerMessageBox(message, title, seconds, location, unit);
            // Modeless: returns at once. The Forms timer ticks on the UI thread while the caller's
            // work goes on.
            timerMessageBox.Show();
            timerMessageBox.timerCountdown.Start();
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
            this.components = new System.ComponentModel.Container();
            this.lbMessage = new System.Windows.Forms.Label();
            this.lbCountdown = new System.Windows.Forms.Label();
            this.timerCountdown = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = false;
            this.lbMessage.Location = new System.Drawing.Point(10, 20);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(350, 15);
            this.lbMessage.Text = "label1";
            // 
            // lbCountdown
            // 
            this.lbCountdown.AutoSize = true;
            this.lbCountdown.Location = new System.Drawing.Point(10, 55);
            this.lbCountdown.Name = "lbCountdown";
            this.lbCountdown.Text = "label2";
            // 
            // timerCountdown
            // 
            this.timerCountdown.Interval = 1000;
            // 
            // CustomTimerMessageBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(384, 100);
            this.ControlBox = false;
            this.Controls.Add(this.lbCountdown);
            this.Controls.Add(this.lbMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CustomTimerMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Text = "CustomTimerMessageBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.Label lbCountdown;
        private System.Windows.Forms.Timer timerCountdown;
    }
}
