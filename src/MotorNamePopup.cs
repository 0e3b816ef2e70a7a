/*
 * Lets the user rename either one gateway or the first motor in a list, from a borderless popup
 * whose layout is rebuilt in code at Load. Save_Click picks the target from gatewayNameToUpdate,
 * validates the text box, sends the trimmed name and asks homeClass.GwManager for the stored
 * value. The matching public check method compares the name it is given with the text box. On a
 * match it closes with OK and refreshes the Home panel; otherwise it resends, up to a retry limit.
 * Cancel, the close icon and closePopup end the dialog with Cancel.
 */
using BelbeZo.Devices;
using BelbeZo.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;
using PictureBox = System.Windows.Forms.PictureBox;
using TextBox = System.Windows.Forms.TextBox;

namespace BelbeZo
{
    public partial class MotorNamePopup : Form
    {
        /// <summary>
        /// Regular and bold font collections filled from files in the startup folder by every
        /// constructor; Load builds every label and button font from their Family().
        /// </summary>
        PrivateFontCollection pfc = new PrivateFontCollection();
        PrivateFontCollection pfcBold = new PrivateFontCollection();
        private System.Action<int> ImplementPosition;
        private System.Action ImplementStop;
        private string currentTitle = "";
        private List<CoapMotor> ListOfMotorToModify { get; set; }
        private List<gateway> Gateways { get; set; }
        /// <summary>
        /// Failed read-backs since the last Save click. Save_Click resets it to 0, and each
        /// mismatch in a check method adds one. Resending stops at 3, so one click sends the name
        /// at most three times.
        /// </summary>
        private int retry = 0;

        /// <summary>
        /// Must be assigned by the caller before Save is clicked. The save paths and the success
        /// branches of the check methods dereference it, so a null value throws
        /// NullReferenceException there.
        /// </summary>
        public Home homeClass;
        public PnlMotor pnlmotor;
        public gateway gatewayNameToUpdate;
        public pnlGateway pnlGateway;
        /// <summary>
        /// Created in Load rather than by the designer, so it is null until the form has loaded;
        /// the save and check methods all read its Text.
        /// </summary>
        private BorderedTextBox txtmotoroname;
        /// <summary>
        /// Gateway-list mode: the motor list starts empty and gatewayNameToUpdate stays null. Save
        /// therefore takes the motor path, passes validation, and then sends nothing because there
        /// is no first motor.
        /// </summary>
        public MotorNamePopup(List<gateway> gateways, string TitleText = "")
        {
            Gateways = gateways;
            ListOfMotorToModify = new List<CoapMotor>();
            InitializeComponent();
            currentTitle = TitleText;

            // AddFontFile throws if the font file is missing from the startup folder. Load later
            // reads Family() of both collections.
            pfc.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Bold.ttf"));
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;
            nameLabel.Text = "Motor Name:";
        }
        /// <summary>
        /// ListOfMotorToModify is never assigned here and stays null, so any code reading it must
        /// test gatewayNameToUpdate first, as closePopup and Load do.
        /// </summary>
        public MotorNamePopup(gateway gateway, string TitleText = "")
        {
            gatewayNameToUpdate = gateway;
            InitializeComponent();
            currentTitle = TitleText;

            pfc.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Bold.ttf"));
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;
            nameLabel.Text = "Gateway Name:";
        }
        /// <summary>
        /// Motor mode: only the first motor in the list is renamed, read back and released on
        /// close.
        /// </summary>
        public MotorNamePopup(List<CoapMotor> ListOfMotorToModify, string TitleText = "")
        {
            InitializeComponent();
            this.ListOfMotorToModify = ListOfMotorToModify;
            currentTitle = TitleText;
            pfc.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "Karla_Bold.ttf"));
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;
            nameLabel.Text = "Motor Name:";
        }
        /// <summary>
        /// Dispatches on gatewayNameToUpdate alone. The green status is shown before validation,
        /// and a validation failure then overwrites it in red.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            if (gatewayNameToUpdate != null)
            {
                retry = 0;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Green;
                labelStatus.Text = "Updating gateway name. . .";
                // Processes pending window messages so the status text paints before the save
                // path, which can block the UI thread for a second.
                Application.DoEvents();
                saveUpdatedNameToGateway();
            }
            else
            {
                retry = 0;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Green;
                labelStatus.Text = "Updating motor name. . .";
                Application.DoEvents();
                saveUpdatedNameToMotor();
            }
        }

        /// <summary>
        /// Returns early with a red status on empty text or disallowed characters. Only after both
        /// checks does it register this popup on GwManager and send the trimmed name.
        /// checkGatewayNameSaved re-enters it on retries, so it must not reset retry, or the limit
        /// would never be reached.
        /// </summary>
        private void saveUpdatedNameToGateway()
        {
            if (txtmotoroname.Text.Length == 0)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter name to save.";
                return;
            }
            // Allows ASCII letters, digits, whitespace and the listed punctuation, including
            // square brackets, backslash and slash. Any other character fails the whole match:
            // "Gate 1 (north)" passes, while a name with an accented letter does not.
            Regex rgx = new Regex("^[a-zA-Z0-9@#$%&*+\\-_(),+':;?.,![\\]\\s\\\\/]+$");
            System.Text.RegularExpressions.Match matcher = rgx.Match(txtmotoroname.Text);
            if (!matcher.Success)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter valid characters.";
                return;
            }

            if (gatewayNameToUpdate != null)
            {
                homeClass.GwManager.gatewaynamePopup = this;
                gatewayNameToUpdate.AssignLabel(txtmotoroname.Text.Trim());
                // Blocks the UI thread for one second between sending the label and requesting the
                // stored name; the form takes no input meanwhile.
                Thread.Sleep(1000);
                homeClass.GwManager.getGatewayUpdatedName(gatewayNameToUpdate);
            }
        }
        /// <summary>
        /// Compares the trimmed text box with the name passed in. A match closes with OK, then
        /// refreshes the gateway on homeClass using pnlGateway. A mismatch resends through
        /// saveUpdatedNameToGateway while retry is below 3; otherwise it leaves a red failure
        /// message with the form open.
        /// </summary>
        public void checkGatewayNameSaved(string currentNameinGateway)
        {
            if (txtmotoroname.Text.Trim() == currentNameinGateway)
            {
                labelStatus.Visible = false;
                this.DialogResult = DialogResult.OK;
                this.Close();
                homeClass.refreshgatewayInfo(gatewayNameToUpdate, this.pnlGateway);
            }
            else {
                // Example: the first mismatch sets retry to 1 and resends with "Retry count 1",
                // the second sets 2 and resends, and the third sets 3 and stops.
                retry = retry + 1;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                if (retry < 3)
                {
                    labelStatus.Text = "Gateway name update failed. Retry count " + retry;
                    saveUpdatedNameToGateway();
                }
                else
                {
                    labelStatus.Text = "Gateway name update failed. Please try again";
                }
            }
        } 
        /// <summary>
        /// Same validation as the gateway path, then sends the trimmed name to the first motor and
        /// requests its actuator info after a one-second blocking wait. With an empty list nothing
        /// is sent and the green status stays.
        /// </summary>
        private void saveUpdatedNameToMotor()
        {
            if (txtmotoroname.Text.Length == 0)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter name to save.";
                return;
            }
            Regex rgx = new Regex("^[a-zA-Z0-9@#$%&*+\\-_(),+':;?.,![\\]\\s\\\\/]+$");
            System.Text.RegularExpressions.Match matcher = rgx.Match(txtmotoroname.Text);
            if (!matcher.Success)
            {
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = "Please enter valid characters.";
                return;
            }
            if (ListOfMotorToModify.Count > 0)
            {
                var mtr = ListOfMotorToModify[0];
                // The popup itself is passed to the motor; closePopup and checkMotorNameSaved
                // later clear the motor's MotorNamePopup.
                mtr.AddLabel(txtmotoroname.Text.Trim(), this);
                Thread.Sleep(1000);
                homeClass.GwManager.getAcctuatorInfo(mtr);
            }
        }
        /// <summary>
        /// In motor mode, clears the first motor's MotorNamePopup before closing with Cancel.
        /// </summary>
        private void closePopup()
        {
            if (gatewayNameToUpdate == null) {
                if (ListOfMotorToModify.Count > 0)
                {
                    ListOfMotorToModify[0].MotorNamePopup = null;
                }
            }
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// Motor counterpart of checkGatewayNameSaved. A match clears the motor's popup reference,
        /// closes with OK and refreshes via pnlmotor; a mismatch resends until retry reaches 3. It
        /// indexes the list without a count check, so the motor list must be non-empty.
        /// </summary>
        public void checkMotorNameSaved(string currentNameinMotor)
        {
            if (txtmotoroname.Text.Trim() == currentNameinMotor)
            {
                var mtr = ListOfMotorToModify[0];
                mtr.MotorNamePopup = null;
                labelStatus.Visible = false;
                this.DialogResult = DialogResult.OK;
                this.Close();
                homeClass.refreshmotorInfo(mtr, this.pnlmotor);
            }
            else
            {
                retry = retry + 1;
                labelStatus.Visible = true;
                labelStatus.ForeColor = Color.Red;
                if (retry < 3)
                {
                    labelStatus.Text = "Motor name update failed. Retry count " + retry;
                    saveUpdatedNameToMotor();
                }
                else
                {
                    labelStatus.Text = "Motor name update failed. Please try again";
                }
            }
        }
        private void Cancel_Click(object sender, EventArgs e)
        {
            closePopup();
        }
        /// <summary>
        /// Behaves like Cancel and the close icon.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closePopup();
        }

        /// <summary>
        /// Replaces the designer layout, applies the private fonts, and creates and prefills the
        /// name text box. It depends on the font collections filled by the constructor.
        /// </summary>
        private void MotorNamePopup_Load(object sender, EventArgs e)
        {
            //Content Panel
            pnlContent.Size = new Size(550, 350);
            pnlContent.BackColor = Color.White;
            // Centers the 550×350 content panel; with the designer's 932×484 size on a borderless
            // form this gives (191, 67).
            pnlContent.Location = new Point((this.Width - pnlContent.Width) / 2, ((this.Height - pnlContent.Height) / 2));

            //Header Panel
            pnlHeader.Height = 80;
            // Header spans the 550 px content width, so the close icon set at Width − 65 lands at
            // x 485, level with the title.
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            lblTitle.Font = new System.Drawing.Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new Point(30, 25);
            lblTitle.Text = currentTitle;

            // Close Button
            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(picClose, "Close");

            // Cancel Button
            Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            Cancel.Text = "Cancel";
            Cancel.BackColor = Color.FromArgb(72, 92, 116);
            Cancel.ForeColor = Color.White;
            Cancel.Width = 120;
            Cancel.Height = 40;
            Cancel.FlatAppearance.BorderSize = 0;
            Cancel.Font = new System.Drawing.Font(pfcBold.Family(), 11, FontStyle.Bold);
            // Buttons sit 100 px above the content bottom, at y 250. Save starts 45 px right of
            // Cancel's right edge: 140 + 120 + 45 = 305.
            Cancel.Location = new System.Drawing.Point((140), pnlContent.Height - 100);
            Cancel.FlatAppearance.MouseDownBackColor = Color.Black;
            Cancel.Cursor = Cursors.Hand;

            // Save Button
            Save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            Save.Text = "Save";
            Save.BackColor = Color.FromArgb(72, 92, 116);
            Save.ForeColor = Color.White;
            Save.Width = 120;
            Save.Height = 40;
            Save.FlatAppearance.BorderSize = 0;
            Save.Font = new System.Drawing.Font(pfcBold.Family(), 11, FontStyle.Bold);
            Save.Location = new System.Drawing.Point((Cancel.Left + Cancel.Width + 45), pnlContent.Height - 100);
            Save.FlatAppearance.MouseDownBackColor = Color.Black;
            Save.Cursor = Cursors.Hand;

            // Overlay Panel
            pnlOverlay.Width = this.ClientRectangle.Width + 3;
            pnlOverlay.Height = this.ClientRectangle.Height + 55;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);

            // Name Label
            nameLabel.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
            nameLabel.ForeColor = Color.FromArgb(0x00, 0x00, 0x00);
            // From the title's (30, 25) the name label lands at (35, 155), and the text box below
            // sits 10 px higher and 150 px further right, at (185, 145).
            nameLabel.Left = lblTitle.Left + 5;
            nameLabel.Top = lblTitle.Top + 130;

            // Motor Name text box
            txtmotoroname = new BorderedTextBox(320, 40, 10);
            txtmotoroname.Top = nameLabel.Top-10;
            txtmotoroname.Left = nameLabel.Left + 150;
            txtmotoroname.Width = 320;
            txtmotoroname.Height = 40;
            txtmotoroname.BringToFront();
            // Caps names typed into the inner text box at 16 characters.
            txtmotoroname.textBox.MaxLength = 16;
            txtmotoroname.BackColor = Color.White;
            pnlContent.Controls.Add(txtmotoroname);
            txtmotoroname.BringToFront();
            // Prefills with the gateway label in gateway mode, else the first motor's name; with
            // no motor the box stays empty.
            if (gatewayNameToUpdate != null){
                txtmotoroname.Text = gatewayNameToUpdate.GatewayLabel;
            }else if (ListOfMotorToModify.Count > 0) {
                txtmotoroname.Text = ListOfMotorToModify[0].name;
            }

            // Attached after the prefill, so only later edits run the handler, which hides any
            // status message.
            txtmotoroname.textBox.TextChanged += motorname_TextChanged;

            // Status Label
            labelStatus.Size = new System.Drawing.Size(550, 40);
            // Status line spans the content width just below the buttons, at y 250 + 50 = 300.
            labelStatus.Top = Save.Top + 50;
            labelStatus.Left = 0;
            labelStatus.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Bold);
            labelStatus.Visible = true;

            nameLabel.Focus();
        }

        /// <summary>
        /// Skips painting the form background; the overlay panel, sized in Load beyond the client
        /// area, covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
        private void picClose_Click(object sender, EventArgs e)
        {
            closePopup();
        }
        protected void motorname_TextChanged(object sender, EventArgs e)
        {
            labelStatus.Visible = false;
        }
    }
}
