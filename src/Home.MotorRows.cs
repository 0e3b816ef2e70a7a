/*
 * Builds the motor rows inside a gateway panel of the main window and handles the buttons on those
 * rows. renderMotorsTitleLabels adds a column-header strip to a gateway body once, then calls
 * renderMotorsToGateway for each motor index. Each call stacks a PnlMotor row holding its
 * CoapMotor, with a name editor, an intermediate-positions button, up/down/stop/go-to buttons, a
 * group dropdown and the node address. Every row handler climbs from the sender through Parent
 * links to that PnlMotor to find its motor, so the control nesting built here must be kept. Popups
 * opened here copy the Home form's size and top-left corner and are shown modally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Web;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Properties;
using BelbeZo.Devices;
using CoAP;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelbeZo
{
    public partial class Home : Form
    {
        /// <summary>
        /// Opens the groups popup for the given gateway panel and address, laid exactly over the
        /// Home window with this form as owner. ShowDialog blocks until the popup closes. The popup
        /// is kept in the grpPopup field, so that field always refers to the last popup opened by
        /// this class.
        /// </summary>
        public void ShowGroupsWindow(pnlGateway pnlGateway, string IPv4Address)
        {
            grpPopup = new frmGroupsPopup(pnlGateway, IPv4Address);
            grpPopup.isFromControlledGroups = false;
            grpPopup.parentHome = this;
            grpPopup.Width = this.Width;
            grpPopup.Height = this.Height;
            grpPopup.StartPosition = FormStartPosition.Manual;
            grpPopup.Top = this.Top;
            grpPopup.Left = this.Left;
            grpPopup.gwmanager = this.GwManager;
            grpPopup.ShowDialog(this);
        }

        /// <summary>
        /// Resolves the gateway from the clicked button by walking button, PnlGatewayHeader, then
        /// pnlGateway. If the button is not nested that way, an `as` cast yields null and the next
        /// member access throws.
        /// </summary>
        public void btnGroupsClicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            PnlGatewayHeader header = btn.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = header.Parent as pnlGateway;
            gateway gateWay = pnlGateway.gateWay;
            closeGatewaySettingsPopup();
            // The popup opens only when the gateway has at least one CoapMotor. A null or empty
            // motor list leaves the click with no effect beyond closing the settings popup.
            if (gateWay.CoapMotors != null && gateWay.CoapMotors.Any())
            {
                closeGatewaySettingsPopup();
                grpPopup = new frmGroupsPopup(pnlGateway, gateWay.IPv4Address);
                grpPopup.isFromControlledGroups = false;
                grpPopup.parentHome = this;
                grpPopup.Width = this.Width;
                grpPopup.Height = this.Height;
                grpPopup.StartPosition = FormStartPosition.Manual;
                grpPopup.Top = this.Top;
                grpPopup.Left = this.Left;
                grpPopup.gwmanager = this.GwManager;
                grpPopup.ShowDialog(this);
                // Runs after the modal popup returns, moving focus back to the title label.
                this.lblAppTitle.Focus();
            }
        }

        //show gateway setting pop up
        public void btnGWSettingsClicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            PnlGatewayHeader header = btn.Parent as PnlGatewayHeader;
            // Passes both the button and its header to settingsPopup, which decides what settings
            // view to show.
            settingsPopup(btn, header);
        }

        /// <summary>
        /// Adds the header strip and then every motor row for one gateway. It returns early when
        /// the gateway has no motors or when the strip already exists, and the rows are only built
        /// further down in this same call. So a second call for the same panel adds neither header
        /// nor rows. motorsCount must not exceed CoapMotors.Count, or renderMotorsToGateway indexes
        /// past the list.
        /// </summary>
        private void renderMotorsTitleLabels(pnlGateway pnlGateway, int gateWayIndex, Panel pnlGatewayBody, int motorsCount)
        {
            if (pnlGateway.gateWay.CoapMotors.Count == 0)
                return;
            if (pnlGateway.pnlmotortileLabels != null)
                return;
            Panel pnlTitle = new Panel();
            pnlGateway.pnlmotortileLabels = pnlTitle;
            pnlTitle.Location = new Point(0, 0);
            pnlTitle.Height = GATEWAY_MOTORS_TITLE_HEIGHT;
            pnlTitle.Width = pnlGateway.Width;

            Label lblMotorLabels = new Label();
            lblMotorLabels.Text = "Motor Labels";
            lblMotorLabels.AutoSize = true;
            lblMotorLabels.Font = new Font(this.pfc.Family(), 12, FontStyle.Regular);
            lblMotorLabels.ForeColor = Color.FromArgb(137, 150, 164);
            // Column positions chain from the strip's left edge. Motor Labels sits at x = 82,
            // Control at 82 + 430 = 512, and Priority and ID both at 512 + 225 = 737. Priority is
            // hidden, so only ID shows in that column.
            lblMotorLabels.Location = new Point(pnlTitle.Location.X + 82, 10);
            pnlTitle.Controls.Add(lblMotorLabels);


            Label lblMotorControls = new Label();
            lblMotorControls.Text = "Control";
            lblMotorControls.AutoSize = true;
            lblMotorControls.Font = new Font(this.pfc.Family(), 12, FontStyle.Regular);
            lblMotorControls.ForeColor = Color.FromArgb(137, 150, 164);
            lblMotorControls.Location = new Point(lblMotorLabels.Location.X + 430, 10);
            pnlTitle.Controls.Add(lblMotorControls);


            Label lblMotorPriority = new Label();
            lblMotorPriority.Text = "Priority";
            lblMotorPriority.AutoSize = true;
            lblMotorPriority.Font = new Font(this.pfc.Family(), 12, FontStyle.Regular);
            lblMotorPriority.ForeColor = Color.FromArgb(137, 150, 164);
            lblMotorPriority.Location = new Point(lblMotorControls.Location.X + 225, 10);
            lblMotorPriority.Visible = false;
            pnlTitle.Controls.Add(lblMotorPriority);

            Label lblMotorID = new Label();
            lblMotorID.Text = "ID";
            lblMotorID.AutoSize = true;
            lblMotorID.Font = new Font(this.pfc.Family(), 12, FontStyle.Regular);
            lblMotorID.ForeColor = Color.FromArgb(137, 150, 164);
            lblMotorID.Location = new Point(lblMotorControls.Location.X + 225, 10);
            pnlTitle.Controls.Add(lblMotorID);


            // A 2-pixel grey rule at y = 41 spans the full strip width and separates the headings
            // from the rows.
            Label TitleBorderBottom = new Label();
            TitleBorderBottom.Text = "";
            TitleBorderBottom.Height = 2;
            TitleBorderBottom.BackColor = Color.FromArgb(236, 237, 239);
            TitleBorderBottom.Location = new Point(pnlTitle.Location.X, 41);
            TitleBorderBottom.Width = pnlTitle.Width;
            TitleBorderBottom.Dock = DockStyle.None;
            pnlTitle.Controls.Add(TitleBorderBottom);
            pnlGatewayBody.Controls.Add(pnlTitle);
            pnlGateway.pnlmotortileLabels = pnlTitle;
            // Rows are built in index order. Each row's vertical position comes from its index,
            // not from the rows already added.
            for (int i = 0; i < motorsCount; i++)
            {
                renderMotorsToGateway(pnlGateway, pnlGatewayBody, gateWayIndex, i, lblMotorLabels, lblMotorControls, lblMotorPriority, lblMotorID);
            }
        }

        /// <summary>
        /// Builds one row for the motor at motorIndex and records the motor, gateway panel and both
        /// indices on the PnlMotor, which every row handler later reads. The header labels are
        /// passed in but not used for positioning; the row uses fixed offsets instead.
        /// </summary>
        private void renderMotorsToGateway(pnlGateway pnlGateway, Panel pnlGatewayBody, int gateWayIndex, int motorIndex, Label lblMotorLabels, Label lblMotorControls, Label lblMotorPriority, Label lblMotorID)
        {
            CoapMotor motor = pnlGateway.gateWay.CoapMotors[motorIndex];

            PnlMotor pnlMotor = new PnlMotor();
            pnlMotor.motor = motor;
            pnlMotor.pnlGateway = pnlGateway;
            pnlMotor.gateWayIndex = gateWayIndex;
            pnlMotor.motorIndex = motorIndex;
            pnlMotor.Height = GATEWAY_MOTORS_INFO_HEIGHT;
            pnlMotor.Width = pnlGateway.Width;
            // Rows stack directly below the header with no gap: y = GATEWAY_MOTORS_TITLE_HEIGHT +
            // motorIndex × GATEWAY_MOTORS_INFO_HEIGHT. Motor 0 starts right under the strip, and
            // motor 2 starts two row heights lower.
            pnlMotor.Location = new Point(0, GATEWAY_MOTORS_TITLE_HEIGHT + motorIndex * GATEWAY_MOTORS_INFO_HEIGHT);

            // The editable name box. Its inner textBox commits the name on Enter or on losing
            // focus. Those handlers reach the row through textBox.Parent.Parent (the
            // BorderedTextBox) and then its Parent (the PnlMotor).
            BorderedTextBox txtMotorLabel = new BorderedTextBox(320, 40, 10);
            pnlMotor.txtMotorLabel1 = txtMotorLabel;
            txtMotorLabel.Top = 12;
            txtMotorLabel.Left = 35;
            txtMotorLabel.Width = 280;
            txtMotorLabel.Height = 40;
            txtMotorLabel.Text = motor.name;
            txtMotorLabel.BringToFront();
            txtMotorLabel.BackColor = Color.White;
            txtMotorLabel.Click += new EventHandler(updateMotorNameItem_Click);
            pnlMotor.Controls.Add(txtMotorLabel);
            txtMotorLabel.textBox.KeyUp += new KeyEventHandler(MotorLabelTextBox_KeyUp);
            txtMotorLabel.textBox.LostFocus += new EventHandler(MotorLabelTextBoxlostFocus);

            // the name button sits over the text box until the user clicks to edit
            Button btnNameUpdate = new Button();
            // The button has the same bounds as the text box (35, 12, 280 × 40) and shows the same
            // name. BringToFront after Controls.Add puts it on top, and both controls route clicks
            // to updateMotorNameItem_Click.
            pnlMotor.btnMotorNameUpdate = btnNameUpdate;
            btnNameUpdate.FlatStyle = FlatStyle.Flat;
            btnNameUpdate.Top = 12;
            btnNameUpdate.Left = 35;
            btnNameUpdate.Width = 280;
            btnNameUpdate.Height = 40;
            btnNameUpdate.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnNameUpdate.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnNameUpdate.BackColor = Color.Transparent;
            pnlMotor.Controls.Add(btnNameUpdate);
            btnNameUpdate.Click += new EventHandler(updateMotorNameItem_Click);
            btnNameUpdate.Cursor = Cursors.Hand;
            btnNameUpdate.BringToFront();
            btnNameUpdate.Text = motor.name;
            btnNameUpdate.Font = new Font(pfc.Family(), 12, FontStyle.Bold);
            btnNameUpdate.TabStop = false;
            btnNameUpdate.FlatAppearance.BorderSize = 0;
            btnNameUpdate.TextAlign = ContentAlignment.MiddleLeft;
            btnNameUpdate.FlatAppearance.BorderColor = Color.White;
            this.toolTip1.SetToolTip(btnNameUpdate, "Update Name");

            Button btnInterPosition = new Button();
            pnlMotor.btnInterPosition = btnInterPosition;
            btnInterPosition.FlatStyle = FlatStyle.Flat;
            btnInterPosition.Text = "Intermediate Positions";
            btnInterPosition.BackColor = Color.FromArgb(72, 92, 116);
            // A node address whose first character is "4" greys this button.
            // btnInterPositionClicked tests for this exact colour (171, 171, 171) to refuse the
            // popup, so the two must change together. A null or empty address keeps the normal
            // colour.
            if (motor.NodeAddress != null && motor.NodeAddress.Length > 0 && motor.NodeAddress.ToString().Substring(0, 1) == "4")
            {
                btnInterPosition.BackColor = Color.FromArgb(171, 171, 171);
            }
            btnInterPosition.ForeColor = Color.White;
            btnInterPosition.Width = 115;
            btnInterPosition.Height = 50;
            btnInterPosition.FlatAppearance.BorderSize = 0;
            btnInterPosition.FlatAppearance.MouseDownBackColor = Color.Black;
            btnInterPosition.Font = new Font(pfc.Family(), 11, FontStyle.Bold);
            // The button starts right after the name box: x = 35 + 280 = 315.
            btnInterPosition.Location = new Point(txtMotorLabel.Location.X + txtMotorLabel.Width, 6);
            pnlMotor.Controls.Add(btnInterPosition);
            btnInterPosition.Click += new EventHandler(btnInterPositionClicked);
            btnInterPosition.Cursor = Cursors.Hand;

            Button btnMotorCtrlUp = new Button();
            pnlMotor.btnMotorCtrlUp = btnMotorCtrlUp;
            btnMotorCtrlUp.FlatStyle = FlatStyle.Flat;
            btnMotorCtrlUp.Image = Resources.up;
            btnMotorCtrlUp.Width = 29;
            btnMotorCtrlUp.Height = 29;
            btnMotorCtrlUp.FlatAppearance.BorderSize = 0;
            btnMotorCtrlUp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnMotorCtrlUp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // The control buttons sit 10 pixels apart and are 29 pixels wide. Up is at 35 + 280 +
            // 195 = 510, down at 549, stop at 588 and go-to at 627. All sit at y = 17.
            btnMotorCtrlUp.Location = new Point(txtMotorLabel.Location.X + txtMotorLabel.Width + 195, 17);
            pnlMotor.Controls.Add(btnMotorCtrlUp);
            // Click sends the motor command. MouseDown and MouseUp only swap in the pressed image
            // and back again.
            btnMotorCtrlUp.Click += new EventHandler(moveUpToolStripMenuItem1_Click);
            btnMotorCtrlUp.MouseDown += new MouseEventHandler(btnMotorControlUp_MouseDown);
            btnMotorCtrlUp.MouseUp += new MouseEventHandler(btnMotorControlUp_MouseUp);
            btnMotorCtrlUp.Cursor = Cursors.Hand;
            this.toolTip1.SetToolTip(btnMotorCtrlUp, "Move Up");

            Button btnMotorCtrlDown = new Button();
            pnlMotor.btnMotorCtrlDown = btnMotorCtrlDown;
            btnMotorCtrlDown.FlatStyle = FlatStyle.Flat;
            btnMotorCtrlDown.Image = Resources.down;
            btnMotorCtrlDown.Width = 29;
            btnMotorCtrlDown.Height = 29;
            btnMotorCtrlDown.FlatAppearance.BorderSize = 0;
            btnMotorCtrlDown.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnMotorCtrlDown.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnMotorCtrlDown.Location = new Point(btnMotorCtrlUp.Location.X + btnMotorCtrlUp.Width + 10, 17);
            pnlMotor.Controls.Add(btnMotorCtrlDown);
            btnMotorCtrlDown.Click += new EventHandler(moveDownToolStripMenuItem1_Click);
            btnMotorCtrlDown.MouseDown += new MouseEventHandler(btnMotorControlDown_MouseDown);
            btnMotorCtrlDown.MouseUp += new MouseEventHandler(btnMotorControlDown_MouseUp);
            btnMotorCtrlDown.Cursor = Cursors.Hand;
            this.toolTip1.SetToolTip(btnMotorCtrlDown, "Move Down");

            Button btnMotorCtrlClose = new Button();
            pnlMotor.btnMotorCtrlClose = btnMotorCtrlClose;
            btnMotorCtrlClose.FlatStyle = FlatStyle.Flat;
            btnMotorCtrlClose.Image = Resources.close;
            btnMotorCtrlClose.Width = 29;
            btnMotorCtrlClose.Height = 29;
            btnMotorCtrlClose.FlatAppearance.BorderSize = 0;
            btnMotorCtrlClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnMotorCtrlClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnMotorCtrlClose.Location = new Point(btnMotorCtrlDown.Location.X + btnMotorCtrlDown.Width + 10, 17);
            pnlMotor.Controls.Add(btnMotorCtrlClose);
            btnMotorCtrlClose.Click += new EventHandler(btnMotorCtrlCloseClicked);
            btnMotorCtrlClose.MouseDown += new MouseEventHandler(btnMotorControlClose_MouseDown);
            btnMotorCtrlClose.MouseUp += new MouseEventHandler(btnMotorControlClose_MouseUp);
            btnMotorCtrlClose.Cursor = Cursors.Hand;
            this.toolTip1.SetToolTip(btnMotorCtrlClose, "Stop");

            Button btnMotorCtrlPercentage = new Button();
            pnlMotor.btnMotorCtrlPercentage = btnMotorCtrlPercentage;
            btnMotorCtrlPercentage.FlatStyle = FlatStyle.Flat;
            btnMotorCtrlPercentage.Image = Resources.percentage;
            btnMotorCtrlPercentage.Width = 29;
            btnMotorCtrlPercentage.Height = 29;
            btnMotorCtrlPercentage.FlatAppearance.BorderSize = 0;
            btnMotorCtrlPercentage.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnMotorCtrlPercentage.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnMotorCtrlPercentage.Location = new Point(btnMotorCtrlClose.Location.X + btnMotorCtrlClose.Width + 10, 17);
            pnlMotor.Controls.Add(btnMotorCtrlPercentage);
            btnMotorCtrlPercentage.Click += new EventHandler(goToToolStripMenuItem1_Click);
            btnMotorCtrlPercentage.MouseDown += new MouseEventHandler(btnMotorControlPercentage_MouseDown);
            btnMotorCtrlPercentage.MouseUp += new MouseEventHandler(btnMotorControlPercentage_MouseUp);
            btnMotorCtrlPercentage.Cursor = Cursors.Hand;
            this.toolTip1.SetToolTip(btnMotorCtrlPercentage, "Go To Position");

            // The dropdown shows the motor's priority in group 0 when Groups has that key;
            // otherwise its text is left as created. drop.motor, which btnMotorPriorityChanged
            // acts on, is assigned only when Groups is not null.
            CustomDropdown btnMotorPriority = new CustomDropdown(this, false);
            pnlMotor.btnMotorPriority = btnMotorPriority;
            // Placed at 627 + 29 + 68 = 724, near the ID column of the header.
            btnMotorPriority.Location = new Point(btnMotorCtrlPercentage.Location.X + btnMotorCtrlPercentage.Width + 68, 12);
            btnMotorPriority.Height = 0;
            if (motor.Groups != null)
            {
                if (motor.Groups.ContainsKey(0))
                {
                    btnMotorPriority.Text = motor.Groups[0].ToString();
                }
                btnMotorPriority.motor = motor;
            }
            btnMotorPriority.groupID = 0;
            // The handler listens on the dropdown's inner label and climbs label.Parent.Parent to
            // get back to this CustomDropdown.
            btnMotorPriority.lblText.TextChanged += new EventHandler(btnMotorPriorityChanged);
            pnlMotor.Controls.Add(btnMotorPriority);

            // A read-only, borderless TextBox shows the node address. It takes the gateway's
            // background colour so it reads like a label, and its text can still be selected. It
            // sits at x = 627 + 29 + 83 = 739.
            TextBox lblMotor1ID = new TextBox();
            pnlMotor.lblMotor1ID = lblMotor1ID;
            lblMotor1ID.ReadOnly = true;
            lblMotor1ID.BorderStyle = BorderStyle.None;
            lblMotor1ID.BackColor = pnlGateway.BackColor;
            lblMotor1ID.TabStop = false;
            lblMotor1ID.Text = motor.NodeAddress;
            lblMotor1ID.AutoSize = true;
            lblMotor1ID.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
            lblMotor1ID.ForeColor = Color.Black;
            lblMotor1ID.Location = new Point(btnMotorCtrlPercentage.Location.X + btnMotorCtrlPercentage.Width + 83, 22);
            pnlMotor.Controls.Add(lblMotor1ID);

            // A 2-pixel grey rule at y = 62 closes the row, matching the header's rule.
            Label lblMotor1BottomBorder = new Label();
            pnlMotor.lblMotor1BottomBorder = lblMotor1BottomBorder;
            lblMotor1BottomBorder.Text = "";
            lblMotor1BottomBorder.Height = 2;
            lblMotor1BottomBorder.BackColor = Color.FromArgb(236, 237, 239);
            lblMotor1BottomBorder.Location = new Point(0, 62);
            lblMotor1BottomBorder.Width = pnlMotor.Width;
            lblMotor1BottomBorder.Dock = DockStyle.None;
            pnlMotor.Controls.Add(lblMotor1BottomBorder);

            // The row goes into the gateway body panel, the same container as the header strip, so
            // both share one coordinate space.
            pnlGatewayBody.Controls.Add(pnlMotor);
        }

        /// <summary>
        /// Refuses with a message when the button carries the grey colour set for addresses
        /// starting with "4". Otherwise it opens the intermediate-positions popup for the row's
        /// motor over the Home window. The popup is shown modally without an owner.
        /// </summary>
        public void btnInterPositionClicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            PnlMotor pnlMotor = button.Parent as PnlMotor;
            CoapMotor motor = pnlMotor.motor;
            if (button.BackColor == Color.FromArgb(171, 171, 171)) {
                  MessageBox.Show("Intermediate Positions are not supported for use with the RS485 Module for Drapery Motors.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            IntermediatePopup Popup = new IntermediatePopup();
            Popup.motor = motor;
            Popup.Width = this.Width;
            Popup.Height = this.Height;
            Popup.StartPosition = FormStartPosition.Manual;
            Popup.Top = this.Top;
            Popup.Left = this.Left;
            Popup.TopLevel = true;
            Popup.BringToFront();
            Popup.ShowDialog();
        }

        /// <summary>
        /// These four pairs of handlers swap each control button's image to its pressed variant on
        /// MouseDown and restore it on MouseUp. They change nothing on the motor.
        /// </summary>
        private void btnMotorControlUp_MouseDown(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.upC;
        }
        private void btnMotorControlUp_MouseUp(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.up;
        }
        private void btnMotorControlDown_MouseDown(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.downC;
        }
        private void btnMotorControlDown_MouseUp(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.down;
        }
        private void btnMotorControlClose_MouseDown(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.closeC;
        }
        private void btnMotorControlClose_MouseUp(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.close;
        }
        private void btnMotorControlPercentage_MouseDown(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.percentageC;
        }
        private void btnMotorControlPercentage_MouseUp(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.Image = Resources.percentage;
        }

        /// <summary>
        /// Commits the edited name whenever focus leaves the inner text box, whether or not the
        /// text changed. It stores the text in updatedname, then calls AddLabel with the text and
        /// null. Pressing Enter and then leaving the box calls AddLabel twice with the same text.
        /// </summary>
        private void MotorLabelTextBoxlostFocus(object sender, EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            BorderedTextBox borderTxt = txtBox.Parent.Parent as BorderedTextBox;
            PnlMotor pnlMotor = borderTxt.Parent as PnlMotor;
            CoapMotor motor = pnlMotor.motor;
            motor.updatedname = borderTxt.Text;
            Log.Instance.Logger.Debug("MotorLabelTextBox_KeyUp " + motor.updatedname);
            motor.AddLabel(borderTxt.Text, null);
        }

        /// <summary>
        /// Only the Enter key commits. Other keys just edit the text, which is committed later on
        /// focus loss.
        /// </summary>
        private void MotorLabelTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                TextBox txtBox = sender as TextBox;
                BorderedTextBox borderTxt = txtBox.Parent.Parent as BorderedTextBox;
                PnlMotor pnlMotor = borderTxt.Parent as PnlMotor;
                CoapMotor motor = pnlMotor.motor;
                motor.updatedname = borderTxt.Text;
                Log.Instance.Logger.Debug("MotorLabelTextBox_KeyUp " + motor.updatedname);
                motor.AddLabel(borderTxt.Text, null);
            }
        }

        /// <summary>
        /// The up-arrow ("Move Up") button calls Open on the row's motor.
        /// </summary>
        private void moveUpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btn = sender as Button;
            PnlMotor pm = btn.Parent as PnlMotor;
            CoapMotor motor = pm.motor;
            motor.Open();
        }

        /// <summary>
        /// The down-arrow ("Move Down") button calls Close on the row's motor.
        /// </summary>
        private void moveDownToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btn = sender as Button;
            PnlMotor pm = btn.Parent as PnlMotor;
            CoapMotor motor = pm.motor;
            motor.Close();
        }

        /// <summary>
        /// The button with the close image is the Stop control; it calls Stop, not Close.
        /// </summary>
        private void btnMotorCtrlCloseClicked(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btn = sender as Button;
            PnlMotor pm = btn.Parent as PnlMotor;
            CoapMotor motor = pm.motor;
            motor.Stop();
        }

        /// <summary>
        /// Wraps the single motor in a list because MotorPosition takes a list of motors. The
        /// dialog title is "Motor:  " followed by the name. parentForm links the dialog back to
        /// this window.
        /// </summary>
        private void goToToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            List<CoapMotor> motors = new List<CoapMotor>();
            Button btn = sender as Button;
            PnlMotor pm = btn.Parent as PnlMotor;

            CoapMotor motor = pm.motor;
            motors.Add(motor);


            MotorPosition form = new MotorPosition(motors, "Motor:  " + motor.name);
            form.Width = this.Width;
            form.Height = this.Height;
            form.StartPosition = FormStartPosition.Manual;
            form.Top = this.Top;
            form.Left = this.Left;
            form.parentForm = this;

            form.ShowDialog();
        }

        /// <summary>
        /// Sends a group-0 priority change from the row's dropdown. TextChanged also fires when
        /// code sets the text, for example when a row is built. Only changes flagged by isManualSet
        /// go through, and the flag is cleared first so later changes are ignored unless it is set
        /// again.
        /// </summary>
        private void btnMotorPriorityChanged(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Label label = sender as Label;
            CustomDropdown drop = label.Parent.Parent as CustomDropdown;
            if (!drop.isManualSet)
                return;
            drop.isManualSet = false;
            CoapMotor motor = drop.motor;
            int priority;
            // "-" removes the motor from the dropdown's group. Any other text must parse as an
            // integer, or int.Parse throws FormatException. For example, "3" calls
            // UpdateToGroup(0, 3).
            if (label.Text == "-")
            {
                priority = 0;
                motor.RemoveFromGroup(drop.groupID);
            }
            else
            {
                priority = int.Parse(label.Text);
                motor.UpdateToGroup(drop.groupID, priority);
            }

            // Queues a group-list refresh on the motor's gateway after the change. The sleep then
            // blocks the calling UI thread for half a second.
            motor.GetParentGateway().insertCommand("motorgroup/list", null);
            Thread.Sleep(500);
        }
    }
}
