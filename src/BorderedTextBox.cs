/*
 * Frames a plain TextBox in a white Panel with a grey one-pixel border, sized by the caller's
 * width, height and padding and using the bundled Karla bold font. Text reads and writes the inner
 * box, and focus on the outer control is passed on to it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

namespace BelbeZo
{
    public class BorderedTextBox : UserControl
    {
        public TextBox textBox;

        PrivateFontCollection pfcBold = new PrivateFontCollection();
        private Panel pnlBorder = new Panel();


        public BorderedTextBox(int width, int Height = 40, int Padding = 10)
        {
            // The inner box is inset by Padding from the left, so its width is reduced: width 300
            // with the default padding 10 gives 280, while any other padding, such as 5, gives
            // 290, a fixed 10 less whatever the padding is.
            int WidthAdjustment = width - 20;
            if (Padding != 10)
            {
                WidthAdjustment = width - 10;
            }
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath
               , "Karla_Bold.ttf"));
            textBox = new TextBox()
            {
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                Location = new Point(Padding, Padding),
                Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left),
                Width = WidthAdjustment,
                
            };

			pnlBorder.Paint += new PaintEventHandler(pnlBorder_Paint);

            pnlBorder.BackColor = Color.White;
            pnlBorder.Width = width;
            pnlBorder.Height = Height;
            pnlBorder.Controls.Add(textBox);

            DefaultBorderColor = Color.FromArgb(170,170, 170);
            FocusedBorderColor = Color.FromArgb(170,170,170);

            // The border colours are read only here, so assigning DefaultBorderColor later does
            // not recolour the control.
            this.BackColor = DefaultBorderColor;
            this.GotFocus += BorderedTextBox_GotFocus;
            this.Font = new Font(pfcBold.Family(), 12, System.Drawing.FontStyle.Bold);
            this.Controls.Add(pnlBorder);


        }

        private void BorderedTextBox_GotFocus(object sender, EventArgs e)
        {
            this.textBox.Focus();
        }
        public Color DefaultBorderColor { get; set; }
        public Color FocusedBorderColor { get; set; }
        public override string Text
        {
            get
            {
                return this.textBox.Text;
            }
            set
            {
                this.textBox.Text = value;
            }
        }
        protected void pnlBorder_Paint(object sender, PaintEventArgs e)
        {

            Rectangle rc = this.pnlBorder.ClientRectangle;
            // Shrinking by one pixel keeps DrawRectangle's right and bottom lines inside the
            // panel's client area.
            rc.Width -= 1;
            rc.Height -= 1;

            
            using (Pen p = new Pen(Color.FromArgb(210, 210, 210), 1))
                e.Graphics.DrawRectangle(p, rc);






        }
    }
}
