using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Status line of a wallbox card: a filled circle in CircleColor followed by Text. With
    /// AutoSize the control takes the width of circle and text, also after Text changes.
    /// </summary>
    public class InfoText : Control
    {
        private Color _circleColor = Color.Gray;

        public InfoText()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Colour of the circle; setting it redraws the control.
        /// </summary>
        public Color CircleColor
        {
            get { return _circleColor; }
            set
            {
                _circleColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Circle as high as one line of text, then a gap of 5 pixels and the text.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size textSize = TextRenderer.MeasureText(Text, Font);
            return new Size(Font.Height + 5 + textSize.Width, Math.Max(Font.Height, textSize.Height));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateSize();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateSize();
            Invalidate();
        }

        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);
            UpdateSize();
        }

        /// <summary>
        /// Fits the size to circle and text when AutoSize is set.
        /// </summary>
        private void UpdateSize()
        {
            if (AutoSize)
            {
                Size = GetPreferredSize(Size.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int diameter = Font.Height - 4;
            int circleY = (Height - diameter) / 2;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (SolidBrush brush = new SolidBrush(_circleColor))
            {
                e.Graphics.FillEllipse(brush, 2, circleY, diameter, diameter);
            }

            Rectangle textBounds = new Rectangle(Font.Height + 5, 0, Width - Font.Height - 5, Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
