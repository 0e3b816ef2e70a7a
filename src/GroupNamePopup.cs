/*
 * A borderless modal popup that renames one group on a gateway and confirms the rename by polling
 * that gateway. Save_Click registers the popup on the gateway that gwmanager returns, then
 * saveUpdatedGroupNameToGateway validates the text, sends it with SetGroupLabel and schedules a
 * poll one second later. Each poll is marshalled back through ThreadSafeFormControlHelper, asks
 * gwmanager to fetch the group labels and schedules the next poll five seconds on. The public
 * updatedNameReceived ends polling and hands the stored label to checkGatewayNameSaved, which
 * either closes with OK or resends. pnlGateway, parentGroupForm, groupid and homeClass must be set
 * before Save is clicked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Drawing.Text;
using System.Timers;
using System.Threading.Tasks;


namespace BelbeZo
{
    public partial class GroupNamePopup : Form
    {
        private Action<Int32> ImplementPosition;
        private Action ImplementStop;
        /// <summary>
        /// Counts consecutive mismatches between the typed name and the gateway's label. Each Save
        /// click resets it to 0.
        /// </summary>
        private int retry = 0;
        public Home homeClass;
        public PnlMotor pnlmotor;
        public gateway gatewayNameToUpdate;
        public pnlGateway pnlGateway;
        /// <summary>
        /// One-based group number. updatedNameReceived reads arrGroupNameLabel[groupid - 1], so
        /// groupid 1 reads index 0, and a groupid of 0 or less is never compared.
        /// </summary>
        public int groupid;
        public frmGroupsPopup parentGroupForm;
        private BorderedTextBox txtGroupname;
        /// <summary>
        /// While false, the polling loop keeps rescheduling itself. It is set by
        /// updatedNameReceived and reset to false on every send.
        /// </summary>
        private bool isNameReceivedFrimGateway = false;
        private string currentTitle = "";
        private List<Devices.CoapMotor> ListOfMotorToModify
        {
            get;
            set;
        }

        private List<gateway> Gateways
        {
            get;
            set;
        }

        private PrivateFontCollection pfc = new PrivateFontCollection();
        private PrivateFontCollection pfcBold = new PrivateFontCollection();

        /// <summary>
        /// Both this and currentTitle come from TitleText: the title is shown in the header, and
        /// this value prefills the text box unless it is null or "N/A".
        /// </summary>
        private string groupCurrentName = "";

        /// <summary>
        /// txtGroupname is built in GroupNamePopup_Load, not here, so it stays null until the form
        /// loads.
        /// </summary>
        public GroupNamePopup(string TitleText = "")
        {
            this.InitializeComponent();
            currentTitle = TitleText;
            this.groupCurrentName = TitleText;
            pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;           
            nameLabel.Text = "Group Name:";
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // The gateway always comes from pnlGateway, so pnlGateway must be set. If it yields
            // null, Save does nothing and shows no status.
            this.gatewayNameToUpdate = this.pnlGateway.gateWay;
            if (this.gatewayNameToUpdate != null)
            {
                gateway gateway = this.parentGroupForm.gwmanager.getGatewayByAddress(this.gatewayNameToUpdate.IPv4Address.ToString());
                // The popup is stored on the gateway that gwmanager returns for this address.
                // closePopup and a saved name clear it again.
                gateway.groupNamePopupObj = this;
                retry = 0;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Green;
                labelStatus.Text = "Updating group name. . .";
                // Lets the status label repaint before the send call runs on the UI thread.
                Application.DoEvents();
                this.saveUpdatedGroupNameToGateway();
            }
        }

       

        private void saveUpdatedGroupNameToGateway()
        {
            // The length check uses the untrimmed text, and the pattern allows whitespace. A
            // spaces-only name passes both checks and is sent trimmed.
            if(txtGroupname.Text.Length == 0)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter name to save.";
                return;
            }

            // The anchors force every character to be a letter, digit, whitespace or one of the
            // listed punctuation marks. Length is capped at 16 by MaxLength set in Load.
            Regex regex = new Regex("^[a-zA-Z0-9@#$%&*+\\-_(),+':;?.,![\\]\\s\\\\/]+$");
            Match match = regex.Match(txtGroupname.Text);
            if (!match.Success)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter valid characters.";
                return;
            }

            if(this.gatewayNameToUpdate != null)
            {
                // The trimmed text is sent, and checkGatewayNameSaved compares against the trimmed
                // text too, so surrounding spaces never cause a mismatch.
                this.gatewayNameToUpdate.SetGroupLabel(this.groupid, txtGroupname.Text.Trim());
                isNameReceivedFrimGateway = false;

                Task.Delay(1000).ContinueWith(t => this.waitandgetGropLabels());                
            }
        }


        private void waitandgetGropLabels()
        {
            // The delay continuations run off the UI thread, and the polling code reads controls
            // and form state; a disposed form is skipped.
            ThreadSafeFormControlHelper.ControlInvoke(this, () => {
                this.getUpdatedName_fromGateway();
            });
        }

        private void getUpdatedName_fromGateway()
        {
            if(isNameReceivedFrimGateway == false)
            {
                if (this.gatewayNameToUpdate != null)
                {
                    gateway gateway = this.parentGroupForm.gwmanager.getGatewayByAddress(this.gatewayNameToUpdate.IPv4Address.ToString());
                    this.parentGroupForm.gwmanager.FetchGroupLabels(gateway);

                    // Polling repeats every 5 s. It stops only once updatedNameReceived has set
                    // isNameReceivedFrimGateway, when gatewayNameToUpdate is null, or once the form
                    // is disposed.
                    Task.Delay(5000).ContinueWith(t => this.waitandgetGropLabels());
                }
            }
        }

        /// <summary>
        /// The currentNameinGateway argument is not used; the label is read from
        /// gatewayNameToUpdate instead. The flag is set before the address check, so a call about
        /// another gateway still stops polling. Example: groupid 3 reads index 2, which needs at
        /// least 3 labels.
        /// </summary>
        public void updatedNameReceived(gateway gateway, string currentNameinGateway)
        {
            isNameReceivedFrimGateway = true;
            if (this.gatewayNameToUpdate.IPv4Address == gateway.IPv4Address)
            {
                string groupName = "";               
                int groupIndex = groupid;
                groupIndex--;
                if (groupIndex >= 0 && this.gatewayNameToUpdate.arrGroupNameLabel.Count() > groupIndex)
                {
                    groupName = this.gatewayNameToUpdate.arrGroupNameLabel[groupIndex];
                    this.checkGatewayNameSaved(groupName);
                }
            }
        }


        /// <summary>
        /// On a match, the gateway's registration is cleared, the parent list refreshed, the form
        /// closed with OK and then homeClass refreshes the gateway panel. On a mismatch, retries 1
        /// and 2 resend the name. Each resend resets the flag and restarts polling. The third
        /// mismatch only shows a failure message.
        /// </summary>
        public void checkGatewayNameSaved(string currentNameinGateway)
        {
            if (txtGroupname.Text.Trim() == currentNameinGateway)
            {
                labelStatus.Visible = false;
                this.parentGroupForm.gwmanager.getGatewayByAddress(this.gatewayNameToUpdate.IPv4Address.ToString()).groupNamePopupObj = null;
                this.parentGroupForm.refreshGroupNames();

                this.DialogResult = DialogResult.OK;
                this.Close();
                this.homeClass.refreshgatewayInfo(this.gatewayNameToUpdate, this.pnlGateway);
            }
            else
            {
                retry++;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                if(retry<3)
                {
                    labelStatus.Text = "Group name update failed. Retry count " + retry;
                    this.saveUpdatedGroupNameToGateway();
                }
                else
                    labelStatus.Text = "Group name update failed. Please try again";
            }
        }

        /// <summary>
        /// Refreshes the parent's group names even on cancel. The gateway registration is cleared
        /// only when a gateway was chosen by Save.
        /// </summary>
        private void closePopup()
        {
            this.parentGroupForm.refreshGroupNames();
            if (this.gatewayNameToUpdate != null)
            {
                gateway gateway = this.parentGroupForm.gwmanager.getGatewayByAddress(this.gatewayNameToUpdate.IPv4Address.ToString());
                gateway.groupNamePopupObj = null;
            }

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            closePopup();
        }


        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closePopup();
        }


        /// <summary>
        /// Runtime layout replaces the designer sizes. With the borderless 932x484 form, the
        /// 550x350 content panel lands at ((932-550)/2, (484-350)/2) = (191, 67).
        /// </summary>
        private void GroupNamePopup_Load(object sender, EventArgs e)
        {
            pnlContent.Size = new Size(550, 350);
            pnlContent.BackColor = Color.White;
            pnlContent.Location = new Point((Width - pnlContent.Width) / 2, (Height - pnlContent.Height) / 2);

            pnlHeader.Height = 80;
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new System.Drawing.Point(30, 25);
            lblTitle.Text = currentTitle;
            

            // Puts the close icon 65 px in from the header's right edge, 550 - 65 = 485, level
            // with the title.
            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(picClose, "Close");

            this.Cancel.FlatStyle = FlatStyle.Flat;
            this.Cancel.Text = "Cancel";
            this.Cancel.BackColor = System.Drawing.Color.FromArgb(72,92,116);
            this.Cancel.ForeColor = Color.White;
            this.Cancel.Width = 120;
            this.Cancel.Height = 40;
            this.Cancel.FlatAppearance.BorderSize = 0;
            this.Cancel.Font = new System.Drawing.Font(pfcBold.Family(), 11, FontStyle.Bold);
            // pnlContent.Height - 100 puts Cancel at y = 250 within the 350-high panel.
            this.Cancel.Location = new Point(140, pnlContent.Height - 100);
            this.Cancel.FlatAppearance.MouseDownBackColor = Color.Black;
            this.Cancel.Cursor = Cursors.Hand;


            this.Save.FlatStyle = FlatStyle.Flat;
            this.Save.Text = "Save";
            this.Save.BackColor = System.Drawing.Color.FromArgb(72, 92, 116);
            this.Save.ForeColor = Color.White;
            this.Save.Width = 120;
            this.Save.Height = 40;
            this.Save.FlatAppearance.BorderSize = 0;
            this.Save.Font = new System.Drawing.Font(pfcBold.Family(), 11, FontStyle.Bold);
            // Save sits after Cancel with a 45 px gap: 140 + 120 + 45 = 305.
            this.Save.Location = new Point(Cancel.Left+ Cancel.Width + 45, pnlContent.Height - 100);
            this.Save.FlatAppearance.MouseDownBackColor = Color.Black;
            this.Save.Cursor = Cursors.Hand;


            // The overlay is sized past the client area and filled with black at alpha 185, so it
            // covers the whole form surface.
            pnlOverlay.Width = this.ClientRectangle.Width + 3;
            pnlOverlay.Height = this.ClientRectangle.Height + 55;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);


            nameLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            nameLabel.ForeColor = Color.FromArgb(0, 0, 0);
            nameLabel.Left = lblTitle.Left + 5;
            nameLabel.Top = lblTitle.Top + 130;

          

            // The constructor arguments match the width and height set below. Position is taken
            // from nameLabel, so nameLabel must be placed first.
            txtGroupname = new BorderedTextBox(320, 40, 10);
            txtGroupname.Top = nameLabel.Top - 10;
            txtGroupname.Left = nameLabel.Left + 150;
            txtGroupname.Width = 320;
            txtGroupname.Height = 40;
            txtGroupname.BringToFront();
            txtGroupname.textBox.MaxLength = 16;
            txtGroupname.BackColor = Color.White;
            pnlContent.Controls.Add(txtGroupname);
            txtGroupname.BringToFront();

            // Prefills the current name; "N/A" is treated as no name and leaves the box empty.
            if (this.groupCurrentName != null && this.groupCurrentName != "N/A")
            {
                txtGroupname.Text = this.groupCurrentName;
            }

            // The handler is attached after prefilling, so the initial text does not trigger it.
            txtGroupname.textBox.TextChanged += new System.EventHandler(this.groupname_TextChanged);


            this.labelStatus.Size = new Size(550, 40);
            // The status line sits 50 px below Save (y = 300) and spans the full 550 px panel
            // width so the centered text stays centered.
            this.labelStatus.Top = Save.Top + 50;
            this.labelStatus.Left = 0;
            this.labelStatus.Font = new Font(pfc.Family(), 12, FontStyle.Bold);
            this.labelStatus.Visible = true;

            nameLabel.Focus();
        }

        /// <summary>
        /// Background painting is skipped; the overlay panel fills the form surface instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void picClose_Click(object sender, EventArgs e)
        {
            closePopup();
        }


        /// <summary>
        /// Hides any earlier status or error as soon as the user edits the name.
        /// </summary>
        protected void groupname_TextChanged(object sender, EventArgs e)
        {
            labelStatus.Visible = false;
        }
    }
}
