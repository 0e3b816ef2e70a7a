using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// The list a form shares among its CustomDropdowns. The owner's btnArrow_Click points lblText
    /// at the clicked dropdown's label and places the list under it; a pick writes the item into
    /// that label and hides the list. Items are "-" and the priorities, or with
    /// isIntermediatePositonDropDown "-" and the intermediate positions.
    /// </summary>
    public class pnDropDownlList : Panel
    {
        /// <summary>
        /// Label of the dropdown whose arrow was clicked last.
        /// </summary>
        public Label lblText;
        public bool isIntermediatePositonDropDown;

        /// <summary>
        /// Priorities offered for a motor in a group: 1 to 4.
        /// </summary>
        private const int PRIORITY_COUNT = 4;
        /// <summary>
        /// Intermediate positions offered, numbered from 1 as in motor/goto/ip/node/n. Nothing in
        /// the commands fixes the count; 16 is assumed.
        /// </summary>
        private const int INTERMEDIATE_POSITION_COUNT = 16;
        /// <summary>
        /// A longer list scrolls, so it stays inside the popups whether it opens above or below.
        /// </summary>
        private const int MAX_VISIBLE_ITEMS = 6;
        private const int ITEM_HEIGHT = 24;

        PrivateFontCollection pfcBold = new PrivateFontCollection();

        /// <summary>
        /// The items follow the argument; MotorPosition sets isIntermediatePositonDropDown again
        /// afterwards, to the same value.
        /// </summary>
        public pnDropDownlList(bool isIntermediatePositonDropDown)
            : this(numberedItems(isIntermediatePositonDropDown ? INTERMEDIATE_POSITION_COUNT : PRIORITY_COUNT), 92)
        {
            this.isIntermediatePositonDropDown = isIntermediatePositonDropDown;
        }

        /// <summary>
        /// One button per item, top down. A list of more than MAX_VISIBLE_ITEMS scrolls: the 17
        /// intermediate-position items show 6 at a time in 146 px, beside a scroll bar.
        /// </summary>
        protected pnDropDownlList(string[] items, int width)
        {
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath
               , "Karla_Bold.ttf"));
            BackColor = Color.White;
            Width = width;
            Height = Math.Min(items.Length, MAX_VISIBLE_ITEMS) * ITEM_HEIGHT + 2;
            bool isScrolling = items.Length > MAX_VISIBLE_ITEMS;
            int itemWidth = isScrolling ? Width - 2 - SystemInformation.VerticalScrollBarWidth : Width - 2;
            for (int i = 0; i < items.Length; i++)
            {
                addItem(items[i], i, itemWidth);
            }
            AutoScroll = isScrolling;
        }

        /// <summary>
        /// "-" first, then 1 to count.
        /// </summary>
        private static string[] numberedItems(int count)
        {
            string[] items = new string[count + 1];
            items[0] = "-";
            for (int i = 1; i <= count; i++)
            {
                items[i] = i.ToString();
            }
            return items;
        }

        private void addItem(string text, int index, int itemWidth)
        {
            Button item = new Button();
            item.Text = text;
            item.FlatStyle = FlatStyle.Flat;
            item.FlatAppearance.BorderSize = 0;
            item.FlatAppearance.MouseOverBackColor = Color.FromArgb(236, 237, 239);
            item.BackColor = Color.White;
            item.ForeColor = Color.Black;
            item.TextAlign = ContentAlignment.MiddleLeft;
            item.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            item.Location = new Point(1, 1 + index * ITEM_HEIGHT);
            item.Size = new Size(itemWidth, ITEM_HEIGHT);
            item.Cursor = Cursors.Hand;
            item.Click += new EventHandler(item_Click);
            Controls.Add(item);
        }

        /// <summary>
        /// isManualSet goes on the owning dropdown before the text, because the owners'
        /// TextChanged handlers drop changes without it. Picking the text already shown raises no
        /// TextChanged, so it leaves the flag alone.
        /// </summary>
        private void item_Click(object sender, EventArgs e)
        {
            Button item = sender as Button;
            if (lblText.Text != item.Text)
            {
                ((CustomDropdown)lblText.Parent.Parent).isManualSet = true;
                lblText.Text = item.Text;
            }
            Visible = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rc = this.ClientRectangle;
            rc.Width -= 1;
            rc.Height -= 1;
            using (Pen p = new Pen(Color.FromArgb(210, 210, 210), 1))
            {
                e.Graphics.DrawRectangle(p, rc);
            }
        }
    }

    /// <summary>
    /// Home's sort list, opened by btnSortArrow_Click under the sort dropdown. A pick writes the
    /// sort name into lblText, whose TextChanged makes Home sort the gateway rows. The names are
    /// the captions SortGateways and GetGatewayPostion compare against.
    /// </summary>
    public class pnSortDropDownlList : pnDropDownlList
    {
        public pnSortDropDownlList()
            : base(new string[] { "IP Address", "Gateway Name", "Motors" }, 180)
        {
        }
    }
}
