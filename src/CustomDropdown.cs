using BelbeZo.Devices;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// A drop-down box made of a label and an arrow button. It has no list of its own: the arrow's
    /// click goes to the owner form, which opens its shared pnDropDownlList (pnSortDropDownlList
    /// for Home's sort box) under the box and points it at lblText.
    /// </summary>
    public class CustomDropdown : Panel
    {
        /// <summary>
        /// Sits inside an inner panel, so lblText.Parent.Parent is this dropdown. The owners'
        /// TextChanged handlers find the dropdown that way.
        /// </summary>
        public Label lblText;
        public int groupID;
        public int motorIndex;
        public CoapMotor motor;
        /// <summary>
        /// Set by the list just before it writes a picked item, so the owners' TextChanged
        /// handlers can tell a pick from text set by code. The owners clear it again.
        /// </summary>
        public bool isManualSet;

        PrivateFontCollection pfcBold = new PrivateFontCollection();
        private Panel pnlText = new Panel();
        private CustomDropdownArrow btnArrow = new CustomDropdownArrow();

        public CustomDropdown(Form owner) : this(owner, false)
        {
        }

        public CustomDropdown(Form owner, bool isSort)
        {
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath
               , "Karla_Bold.ttf"));
            Size = new Size(92, 40);
            BackColor = Color.White;
            // One pixel of padding keeps the painted border clear of the docked children.
            Padding = new Padding(1);

            lblText = new Label()
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 0, 0),
                ForeColor = Color.Black,
                Font = new Font(pfcBold.Family(), 12, FontStyle.Bold),
            };
            pnlText.Dock = DockStyle.Fill;
            pnlText.Controls.Add(lblText);

            // The arrow is a direct child docked right, so arrow.Left is its offset from this
            // box's left edge; the owners subtract it to line the list up with the box.
            btnArrow.lblText = lblText;
            btnArrow.Dock = DockStyle.Right;

            // Docking runs from the last child to the first, so the arrow takes its strip before
            // the text panel fills the rest.
            Controls.Add(pnlText);
            Controls.Add(btnArrow);

            // The three owners are unrelated forms with handlers of the same names, so the arrow
            // is wired by owner type. Home's sort box opens the sort list instead.
            if (owner is Home home)
            {
                if (isSort)
                {
                    btnArrow.Click += new EventHandler(home.btnSortArrow_Click);
                }
                else
                {
                    btnArrow.Click += new EventHandler(home.btnArrow_Click);
                }
                btnArrow.MouseDown += new MouseEventHandler(home.btnArrow_MouseDown);
                btnArrow.MouseUp += new MouseEventHandler(home.btnArrow_MouseUp);
            }
            else if (owner is frmGroupsPopup groupsPopup)
            {
                btnArrow.Click += new EventHandler(groupsPopup.btnArrow_Click);
                btnArrow.MouseDown += new MouseEventHandler(groupsPopup.btnArrow_MouseDown);
                btnArrow.MouseUp += new MouseEventHandler(groupsPopup.btnArrow_MouseUp);
            }
            else if (owner is MotorPosition motorPosition)
            {
                btnArrow.Click += new EventHandler(motorPosition.btnArrow_Click);
                btnArrow.MouseDown += new MouseEventHandler(motorPosition.btnArrow_MouseDown);
                btnArrow.MouseUp += new MouseEventHandler(motorPosition.btnArrow_MouseUp);
            }
        }

        /// <summary>
        /// The label's text. Setting it raises lblText.TextChanged when the value changes, which
        /// is what the owners listen to.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.lblText.Text;
            }
            set
            {
                this.lblText.Text = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rc = this.ClientRectangle;
            // Shrinking by one keeps the right and bottom border lines inside the client area.
            rc.Width -= 1;
            rc.Height -= 1;
            using (Pen p = new Pen(Color.FromArgb(210, 210, 210), 1))
            {
                e.Graphics.DrawRectangle(p, rc);
            }
        }
    }

    /// <summary>
    /// The arrow button of a CustomDropdown. lblText is the label of the dropdown that holds it;
    /// the owners' click handlers hand it to the shared list, and their MouseDown and MouseUp
    /// handlers swap Image between dropdown_arrowC and dropdown_arrow.
    /// </summary>
    public class CustomDropdownArrow : Button
    {
        public Label lblText;

        public CustomDropdownArrow()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseDownBackColor = Color.Transparent;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            Image = Properties.Resources.dropdown_arrow;
            Width = 30;
            TabStop = false;
            Cursor = Cursors.Hand;
        }
    }
}
