// Stand-in for the third-party JCS.ToggleSwitch WinForms control, which no registry serves.
// It holds only what the program uses: Checked, CheckedChanged, a click that flips the state,
// Style (BrushedMetal), OnFont, OffFont and a simple on/off painting.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JCS
{
    /// <summary>A two-state switch that flips on each click.</summary>
    public class ToggleSwitch : Control
    {
        /// <summary>Handler type of the CheckedChanged event.</summary>
        /// <param name="sender">the switch whose state changed.</param>
        /// <param name="e">empty event args.</param>
        public delegate void CheckedChangedDelegate(object sender, EventArgs e);

        /// <summary>Look of the switch.</summary>
        public enum ToggleSwitchStyle
        {
            BrushedMetal
        }

        private bool _checked;
        private ToggleSwitchStyle _style = ToggleSwitchStyle.BrushedMetal;
        private Font _onFont;
        private Font _offFont;

        /// <summary>Raised whenever Checked changes, by a click or by code.</summary>
        public event CheckedChangedDelegate CheckedChanged;

        /// <summary>Initializes a new instance of the ToggleSwitch class.</summary>
        public ToggleSwitch()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Size = new Size(50, 19);
        }

        /// <summary>
        /// Gets or sets the state; a change raises CheckedChanged. Like the control it stands in for,
        /// which slides to the new state before it reports it, a switch on screen reports the change
        /// once its UI thread gets to it, after the setter has returned (the gateway rows detach their
        /// handler around a change made by code and mark it to be swallowed when it arrives).
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    Invalidate();
                    if (IsHandleCreated)
                        BeginInvoke(new Action(() => CheckedChanged?.Invoke(this, EventArgs.Empty)));
                    else
                        CheckedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets or sets the look of the switch.</summary>
        public ToggleSwitchStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets the font of the "ON" text.</summary>
        public Font OnFont
        {
            get
            {
                return _onFont ?? Font;
            }
            set
            {
                _onFont = value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets the font of the "OFF" text.</summary>
        public Font OffFont
        {
            get
            {
                return _offFont ?? Font;
            }
            set
            {
                _offFont = value;
                Invalidate();
            }
        }

        /// <summary>Flips Checked on a click.</summary>
        /// <param name="e">event args of the click.</param>
        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }

        /// <summary>Paints the track, the on/off text and the knob on the current side.</summary>
        /// <param name="e">paint event args.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : BackColor);

            Rectangle track = new Rectangle(0, 0, Width - 1, Height - 1);
            Color trackColor = _checked ? Color.FromArgb(72, 92, 116) : Color.FromArgb(137, 150, 164);
            // BrushedMetal, the one style, shades the track from light at the top to dark.
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), ControlPaint.Light(trackColor), trackColor, LinearGradientMode.Vertical))
            {
                g.FillRectangle(brush, track);
            }

            int knobWidth = Math.Max(Height - 2, 1);
            Rectangle knob = _checked ? new Rectangle(Width - knobWidth - 1, 1, knobWidth - 1, Height - 3) : new Rectangle(1, 1, knobWidth - 1, Height - 3);
            Rectangle textArea = _checked ? new Rectangle(0, 0, Width - knobWidth, Height) : new Rectangle(knobWidth, 0, Width - knobWidth, Height);
            TextRenderer.DrawText(g, _checked ? "ON" : "OFF", _checked ? OnFont : OffFont, textArea, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            g.FillEllipse(Brushes.WhiteSmoke, knob);
            g.DrawEllipse(Pens.DimGray, knob);
        }
    }
}
