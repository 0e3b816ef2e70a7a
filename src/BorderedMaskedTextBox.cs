/*
 * Wraps a MaskedTextBox in a white Panel that paints a light one-pixel border, using
 * Karla_Bold.ttf loaded from the startup folder as the control's font. The inner box is public,
 * and Text reads and writes it directly, so callers handle the masked value as if this control
 * were the box. Focus given to the outer control is passed on to the inner box. A mouse-up on an
 * unfilled mask moves the caret to the first position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

namespace BelbeZo
{
    internal class BorderedMaskedTextBox : UserControl
    {

        public MaskedTextBox textBox;
        PrivateFontCollection pfcBold = new PrivateFontCollection();
        private Panel pnlBorder = new Panel();

        
        public BorderedMaskedTextBox(int width)
        {
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath
                , "Karla_Bold.ttf"));
            textBox = new MaskedTextBox()
            {
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                Location = new Point(10, 10),
                Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left),                
                 Width = 300,
                 Mask="###.###.###.#-###",
                 PromptChar='X' ,
                Text ="",
                                 
            };
            pnlBorder.Paint += new PaintEventHandler(pnlBorder_Paint);
            textBox.MouseUp += AdvanceSearchStartpostion;

            pnlBorder.BackColor = Color.White;
            pnlBorder.Width = width;
            pnlBorder.Height = 40;
            pnlBorder.Controls.Add(textBox);

            DefaultBorderColor = Color.FromArgb(231, 232, 233);
            FocusedBorderColor = Color.FromArgb(231, 232, 233);

            textBox.SelectionStart = 0;
            this.BackColor = DefaultBorderColor;
            this.GotFocus += BorderedMaskedTextBox_GotFocus;
            // The inner box has no Font of its own, so it takes this bold font as an ambient
            // property once it is parented under the panel and this control.
            this.Font = new Font(pfcBold.Family(), 12, System.Drawing.FontStyle.Bold);
            this.Controls.Add(pnlBorder);

          
        }

        private void BorderedMaskedTextBox_GotFocus(object sender, EventArgs e)
        {
            this.textBox.Focus();
        }

        private void AdvanceSearchStartpostion(object sender, EventArgs e)
        {
           // Clicking into an unfilled mask would leave the caret where the mouse landed; when the
           // text still equals this literal pattern, the caret goes to position 0 so typing fills
           // the mask from its first digit.
           if(textBox.Text  ==  "   .   .   . -"   ) {
                textBox.Select(0,0);  
            }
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
            // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the right
            // and bottom lines inside the panel; a 300x40 panel gets a rectangle from 0,0 to
            // 299,39.
            rc.Width -= 1;
            rc.Height -= 1;
            
            using (Pen p = new Pen(Color.FromArgb(236, 237, 239), 1))
                e.Graphics.DrawRectangle(p, rc);


        }

    
    }
}
