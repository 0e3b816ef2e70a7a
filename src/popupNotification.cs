using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// A small borderless window that shows a given content control above a row with a yes
    /// button and a cancel button. It shows itself from the constructor (callers only move it and
    /// bring it to front). Home uses it for the local IP chooser: the content holds
    /// PanelDoubleBuffered rows whose Tag is an interface name, Submit writes the selected row's
    /// name to gc.chosenInterfaceName, and Home closes the window through CloseAllOtherPopups once
    /// it has applied the choice.
    /// </summary>
    public class popupNotification : Form
    {
        /// <summary>
        /// Set by the caller after construction.
        /// </summary>
        public Home gc;
        public Button btnYes;
        public Button btnCancel;
        private PictureBox picClose;

        System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();

        /// <summary>
        /// The content fills width x height at the top; the buttons sit centred in a row
        /// buttonAreaHeight high below it. The window opens centred on the screen, moved by
        /// offsetX/offsetY, and is owned by owner when one is given. A null cancelText keeps
        /// "Cancel".
        /// </summary>
        public popupNotification(Form owner, Control content, string popupName, int buttonAreaHeight, string yesText, int width, int height, string cancelText, int offsetX, int offsetY)
        {
            // AddFontFile throws when the font file is missing from the startup folder.
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));

            this.Name = popupName;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
            this.BackColor = Color.White;
            this.ClientSize = new Size(width, height + buttonAreaHeight);

            content.Location = new Point(0, 0);
            this.Controls.Add(content);

            btnCancel = new Button();
            btnCancel.Text = cancelText ?? "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnYes = new Button();
            btnYes.Text = yesText;
            btnYes.Click += new EventHandler(btnYes_Click);
            foreach (Button button in new Button[] { btnCancel, btnYes })
            {
                button.FlatStyle = FlatStyle.Flat;
                button.BackColor = Color.FromArgb(72, 92, 116);
                button.ForeColor = Color.White;
                button.Size = new Size(120, 40);
                button.FlatAppearance.BorderSize = 0;
                button.FlatAppearance.MouseDownBackColor = Color.Black;
                button.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                button.Cursor = Cursors.Hand;
                button.Top = height + (buttonAreaHeight - button.Height) / 2;
                this.Controls.Add(button);
            }
            // Both buttons are placed around the middle with a 6 pixel gap, the layout Home
            // repeats after resizing them.
            btnCancel.Left = width / 2 - btnCancel.Width - 3;
            btnYes.Left = width / 2 + 3;

            picClose = new PictureBox();
            picClose.Image = global::BelbeZo.Properties.Resources.popupCloseBlack;
            picClose.Size = new Size(32, 32);
            picClose.Location = new Point(width - 42, 10);
            picClose.Cursor = Cursors.Hand;
            picClose.Click += new EventHandler(picClose_Click);
            this.Controls.Add(picClose);
            picClose.BringToFront();

            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(screen.Left + (screen.Width - this.Width) / 2 + offsetX, screen.Top + (screen.Height - this.Height) / 2 + offsetY);

            this.Show(owner);
        }

        /// <summary>
        /// Records the interface name of the selected row for Home. Nothing is recorded while no
        /// row is selected.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            PanelDoubleBuffered selectedRow = findSelectedRow(this);
            if (selectedRow != null)
            {
                gc.chosenInterfaceName = selectedRow.Tag.ToString();
            }
        }

        private PanelDoubleBuffered findSelectedRow(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is PanelDoubleBuffered row && row.selected)
                {
                    return row;
                }
                PanelDoubleBuffered found = findSelectedRow(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The default cancel closes the window. Home replaces it with a Retry that calls this
        /// after removing the content.
        /// </summary>
        public void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void picClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
