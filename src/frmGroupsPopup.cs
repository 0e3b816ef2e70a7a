/*
 * Shows a borderless overlay for one gateway with five group rows; each row shows, per motor
 * column, that motor's priority in the group. The form switches between an editing view and a
 * control view. The constructor registers the form on the gateway and queues a group-list request.
 * Load sizes the overlay and calls renderGroupTitleLabel, which builds a new body panel with
 * headers, view-specific buttons and one pnlGropRow per group through renderGroupDetailRow. Rows
 * are kept both in dictGroupRowDetail and, by position, in groupsContainerPanel.Controls; the
 * refresh, selection and counting methods rely on that. Manual dropdown edits collect in
 * modifiedGroupPriorities until Save sends them to the motors and rebuilds in the control view,
 * where a selected group ID drives the gateway's movement commands.
 */
#define DEBUG
#define DEBUGGER_DISPLAY
#define DEBUG_LEVEL

using BelbeZo.Devices;
using BelbeZo.Models;
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static BelbeZo.LogManager.Log;

namespace BelbeZo
{
    public partial class frmGroupsPopup : Form
    {
        /// <summary>
        /// One shared list panel serves every priority dropdown. btnArrow_Click retargets it to the
        /// clicked dropdown's label and moves it next to that arrow. Load adds it directly to the
        /// form, so it survives each replacement of groupBody.
        /// </summary>
        pnDropDownlList pnDropDownlList = new pnDropDownlList(false);
        /// <summary>
        /// The regular and bold collections are filled from font files in the constructor and
        /// supply the family for every label and button built here.
        /// </summary>
        System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();
        System.Drawing.Text.PrivateFontCollection pfcItalic = new System.Drawing.Text.PrivateFontCollection();
        /// <summary>
        /// Gateway address appended to the title in both views.
        /// </summary>
        string gatewayIP = "";

        public pnlGateway pnlgateway;
        /// <summary>
        /// Dropdowns whose value the user changed by hand since the last save or switch to the
        /// control view, in order of each one's latest change. Save walks this list.
        /// </summary>
        public List<CustomDropdown> modifiedGroupPriorities;
        /// <summary>
        /// Holds the five group rows in build order, so Controls[i] is the row for group i + 1.
        /// updatePriority, unselectAllGroups and getGroupsCount index it or cast its children on
        /// that basis.
        /// </summary>
        private Panel groupsContainerPanel;
        /// <summary>
        /// Editing-view name boxes indexed by group index 0 to 4. Entries are set only when rows
        /// are built in the editing view.
        /// </summary>
        private TextBox[] arrGroupNameTextBox = new TextBox[5];
        public Home parentHome;
        /// <summary>
        /// View flag: false builds the editing view with Save and editable dropdowns; true builds
        /// the control view with movement buttons and read-only dropdowns. It is set before each
        /// rebuild.
        /// </summary>
        public bool isFromControlledGroups = false;
        /// <summary>
        /// One-based group ID the control buttons act on. It is reset to 1 whenever control-view
        /// rows are built, and changed by clicking a group number or its marker.
        /// </summary>
        private int selectedGroupID = 0;
        /// <summary>
        /// First group index rendered and updated. Both views set it to 0, so all five rows are
        /// used.
        /// </summary>
        private int groupStartIndex = 0;
        /// <summary>
        /// Current body panel. Each rebuild removes it from pnlGroups and replaces it with a new
        /// one.
        /// </summary>
        private Panel groupBody;
        /// <summary>
        /// Must be assigned before the form loads, because renderGroupTitleLabel calls
        /// FetchGroupLabels on it.
        /// </summary>
        public GatewayManager gwmanager;
        /// <summary>
        /// Cap on motor-to-group assignments per gateway. It is checked when a dropdown that shows
        /// "-" is opened.
        /// </summary>
        private const int GATEWAY_MAX_GROUP_COUNT = 16;

        /// <summary>
        /// Decides whether renderGroupTitleLabel shows labelStatus. Set true when a group list is
        /// requested and false by hideLoading.
        /// </summary>
        private bool isShowLoadinglbl;
        public frmGroupsPopup(pnlGateway panelgateway, string ip)
        {
            InitializeComponent();
            pnlgateway = panelgateway;
            // Registering on the gateway lets code that holds the gateway reach this popup. Both
            // close handlers set the reference back to null.
            panelgateway.gateWay.groupinfoPopupObj = this;
            isShowLoadinglbl = true;
            // Queues a group-list request. The flag set just above makes the first render show the
            // status label.
            panelgateway.gateWay.insertCommand("motorgroup/list", null);
            // Blocks the calling thread for 200 ms. Nothing here waits for or checks a reply.
            Thread.Sleep(200);
            // The Karla font files must be in the startup folder. Every label reads Family(),
            // and AddFontFile throws when the file is missing.
            pfc.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));
            gatewayIP = ip;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;
            // Only the vertical bar is hidden and disabled on the form. Horizontal overflow is
            // handled by pnlOverlay's own AutoScroll, set in Load.
            AutoScroll = true;
            VerticalScroll.Visible = false;
            VerticalScroll.Enabled = false;
        }

        /// <summary>
        /// Background painting is skipped. pnlOverlay is sized to the whole client area in Load and
        /// covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Load sizes the overlay to the client area, centres the group panel, styles the header
        /// and then builds the body through renderGroupTitleLabel. dictGroupRowDetail must exist
        /// before that call, because renderGroupDetailRow writes into it.
        /// </summary>
        private void frmPopup_Load(object sender, EventArgs e)
        {
            dictGroupRowDetail = new Dictionary<int, pnlGropRow>();
            int extraMargin = 0;
            CheckForIllegalCrossThreadCalls = false;
            
            if (ClientRectangle.Width < 800)
            {
                // A narrow client shifts the panel right by half the shortfall plus 10. Example:
                // width 700 gives (800 - 700 + 20) / 2 = 60 pixels.
                extraMargin = (800 - this.ClientRectangle.Width + 20) / 2;
            }

            modifiedGroupPriorities = new List<CustomDropdown>();
            pnlOverlay.Width = ClientRectangle.Width;
            pnlOverlay.Height = ClientRectangle.Height;
            pnlOverlay.AutoScroll = true;
            // With a minimum scroll width of 850, pnlOverlay scrolls horizontally whenever the
            // client is narrower than the group panel.
            pnlOverlay.AutoScrollMinSize = new Size(850, 0);
            // The height set two lines below overrides 575, so the panel ends up 850 by 610.
            pnlGroups.Size = new Size(850, 575);
            pnlGroups.BackColor = System.Drawing.Color.White;
            pnlGroups.Height = 610;
            // Centres the panel before extraMargin is added. Example: a 1280 by 720 form gives X =
            // (1280 - 850) / 2 = 215 and Y = (720 - 610) / 2 = 55.
            pnlGroups.Location = new Point((this.Width - pnlGroups.Width) / 2 + extraMargin, (this.Height - pnlGroups.Height) / 2);
            
            groppHeader.Height = 80;
            groppHeader.Width = pnlGroups.Width;
            // Overrides the header colour set in the designer.
            groppHeader.BackColor = System.Drawing.Color.FromArgb(223, 201, 138);


            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = System.Drawing.Color.Black;
            lblTitle.Location = new Point(30, 25);
            

            // Places the close icon 65 pixels from the header's right edge (x 785 on the 850-wide
            // header), level with the title.
            picClose.Location = new Point(groppHeader.Width -65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            // toolTip1 is shared with the control-view icon buttons, which register their own tips
            // on it.
            toolTip1.SetToolTip(picClose, "Close");


            // Unless a caller set isFromControlledGroups before showing the form, the editing view
            // is built first.
            renderGroupTitleLabel();
            // Semi-transparent black (alpha 185) backdrop around the white group panel.
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);
            // The list starts hidden and is added last, directly to the form, so replacing
            // groupBody never removes it.
            this.pnDropDownlList.Visible = false;
            this.Controls.Add(this.pnDropDownlList);
        }
        public void hideLoading()
        {
            // Clearing the flag as well as hiding the label keeps later rebuilds from showing it
            // until a new group list is requested.
            isShowLoadinglbl = false;
            if (labelStatus != null)
            {
                labelStatus.Visible = false;
            }
        }
        /// <summary>
        /// Builds a complete new body for the current view: title, status label, column headers
        /// named after the first four motors, view-specific buttons and a container with five group
        /// rows. The three button handlers that rebuild remove the previous groupBody first; this
        /// method only adds. Any exception is logged, and whatever was built before it stays in
        /// place.
        /// </summary>
        public void renderGroupTitleLabel(bool isShowLoading = false)
        {
            try
            {
                if (isFromControlledGroups)
                {
                    lblTitle.Text = "Control Grouped Motors:  " + gatewayIP;
                    groupStartIndex = 0;
                }
                else
                {
                    lblTitle.Text = "Group Priority:  " + gatewayIP;
                    groupStartIndex = 0;
                }

                #region bottom
                // A new body is created on every call. It is attached to pnlGroups only after its
                // headers, buttons and container are added.
                groupBody = new System.Windows.Forms.Panel();
                groupBody.Location = new System.Drawing.Point(0, 80);
                groupBody.Height = 550;
                groupBody.Width = 850;
                if (isShowLoadinglbl)
                {
                    labelStatus.Visible = true;

                    labelStatus.ForeColor = Color.Green;
                    labelStatus.Text = "";
                    labelStatus.Width = 0;
                    // Because Width was just set to 0, X = (850 - 0) / 2 + 40 = 465.
                    labelStatus.Location = new Point((groupBody.Width - labelStatus.Width) / 2 + 40, 450);
                    // Adding the label moves it out of any previous body, since a control has only
                    // one parent.
                    groupBody.Controls.Add(labelStatus);

                }
                else
                {
                    labelStatus.Visible = false;

                }


                // Add Motors Title
                Label lblMotorsTitle = new Label();
                lblMotorsTitle.Text = "Motors";
                lblMotorsTitle.AutoSize = true;
                lblMotorsTitle.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Bold);
                lblMotorsTitle.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                lblMotorsTitle.Location = new System.Drawing.Point(500, 9);
                groupBody.Controls.Add(lblMotorsTitle);


                // Add horizontal line
                Label lblHorLine = new Label();
                lblHorLine.Text = "";
                lblHorLine.Height = 1;
                lblHorLine.BackColor = System.Drawing.Color.FromArgb(236, 237, 239);
                lblHorLine.Location = new Point(35, 35);
                lblHorLine.Width = 753;
                groupBody.Controls.Add(lblHorLine);


                // Add Groups label
                Label lblGroup = new Label();
                lblGroup.Text = "Groups";
                lblGroup.AutoSize = true;
                lblGroup.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
                lblGroup.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                lblGroup.Location = new System.Drawing.Point(38, 48);
                groupBody.Controls.Add(lblGroup);


                // Add Motor Names
                gateway gtw = pnlgateway.gateWay;
                // Add motor 1 title
                Label lblMotor1Title = new Label();
                // Column headers use the motor's name, or its NodeAddress when the name is empty.
                // When there are fewer motors than columns, the extra headers stay blank.
                if (gtw.CoapMotors.Count >= 1)
                {
                    if (gtw.CoapMotors[0].name != "")
                    {
                        lblMotor1Title.Text = gtw.CoapMotors[0].name;
                    }
                    else
                    {
                        lblMotor1Title.Text = gtw.CoapMotors[0].NodeAddress;
                    }
                }

                lblMotor1Title.AutoSize = true;
                // Width can grow to 125, but minimum and maximum heights are both 42, so long
                // names wrap within the column at a fixed height.
                lblMotor1Title.MaximumSize = new Size(125, 42);
                lblMotor1Title.MinimumSize = new Size(10, 42);
                lblMotor1Title.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
                lblMotor1Title.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                // Header x positions 282, 418, 555 and 693 line up with the dropdown columns at
                // 284, 420, 557 and 696 in each row.
                lblMotor1Title.Location = new System.Drawing.Point(282, 38);
                lblMotor1Title.TextAlign = ContentAlignment.MiddleLeft;
                groupBody.Controls.Add(lblMotor1Title);

                // Add motor 2 title
                Label lblMotor2Title = new Label();
                if (gtw.CoapMotors.Count >= 2)
                {
                    if (gtw.CoapMotors[1].name != "")
                    {
                        lblMotor2Title.Text = gtw.CoapMotors[1].name;
                    }
                    else
                    {
                        lblMotor2Title.Text = gtw.CoapMotors[1].NodeAddress;
                    }
                }
                lblMotor2Title.AutoSize = true;
                lblMotor2Title.MaximumSize = new Size(125, 42);
                lblMotor2Title.MinimumSize = new Size(10, 42);
                lblMotor2Title.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
                lblMotor2Title.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                lblMotor2Title.Location = new System.Drawing.Point(418, 38);
                lblMotor2Title.TextAlign = ContentAlignment.MiddleLeft;
                groupBody.Controls.Add(lblMotor2Title);

                //Add motor 3 title
                Label lblMotor3Title = new Label();
                if (gtw.CoapMotors.Count >= 3)
                {
                    if (gtw.CoapMotors[2].name != "")
                    {
                        lblMotor3Title.Text = gtw.CoapMotors[2].name;
                    }
                    else
                    {
                        lblMotor3Title.Text = gtw.CoapMotors[2].NodeAddress;
                    }
                }
                lblMotor3Title.AutoSize = true;
                lblMotor3Title.MaximumSize = new Size(125, 42);
                lblMotor3Title.MinimumSize = new Size(10, 42);
                lblMotor3Title.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
                lblMotor3Title.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                lblMotor3Title.Location = new System.Drawing.Point(555, 38);
                lblMotor3Title.TextAlign = ContentAlignment.MiddleLeft;
                groupBody.Controls.Add(lblMotor3Title);

                // Add motor 4 title
                Label lblMotor4Title = new Label();
                if (gtw.CoapMotors.Count >= 4)
                {
                    if (gtw.CoapMotors[3].name != "")
                    {
                        lblMotor4Title.Text = gtw.CoapMotors[3].name;
                    }
                    else
                    {
                        lblMotor4Title.Text = gtw.CoapMotors[3].NodeAddress;
                    }
                }
                lblMotor4Title.AutoSize = true;
                lblMotor4Title.MaximumSize = new Size(125, 42);
                lblMotor4Title.MinimumSize = new Size(10, 42);
                lblMotor4Title.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Regular);
                lblMotor4Title.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                lblMotor4Title.Location = new System.Drawing.Point(693, 38);
                lblMotor4Title.TextAlign = ContentAlignment.MiddleLeft;
                groupBody.Controls.Add(lblMotor4Title);


                // Add horizontal line
                Label lblHorLine1 = new Label();
                lblHorLine1.Text = "";
                lblHorLine1.Height = 1;
                lblHorLine1.BackColor = System.Drawing.Color.FromArgb(236, 237, 239);
                lblHorLine1.Location = new Point(35, 80);
                lblHorLine1.Width = 753;
                lblHorLine1.Dock = System.Windows.Forms.DockStyle.None;
                groupBody.Controls.Add(lblHorLine1);

                // The control view gets a button back to editing plus five icon buttons that act
                // on selectedGroupID.
                if (isFromControlledGroups)
                {
                    // Add Modify groups button
                    Button btnModifyGroups = new Button();
                    btnModifyGroups.FlatStyle = FlatStyle.Flat;
                    btnModifyGroups.Text = "Modify Groups";
                    btnModifyGroups.BackColor = System.Drawing.Color.FromArgb(72, 92, 116);
                    btnModifyGroups.ForeColor = Color.White;
                    btnModifyGroups.Width = 185;
                    btnModifyGroups.Height = 40;
                    btnModifyGroups.FlatAppearance.BorderSize = 0;
                    btnModifyGroups.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                    // groupBody.Location.X is 0, so this button sits 40 pixels in from the left.
                    btnModifyGroups.Location = new Point(groupBody.Location.X + 40, 450);
                    btnModifyGroups.Click += new EventHandler(this.btnModifyGroupsClicked);
                    groupBody.Controls.Add(btnModifyGroups);
                    btnModifyGroups.FlatAppearance.MouseDownBackColor = Color.Black;
                    btnModifyGroups.Cursor = Cursors.Hand;

                    //btnCtrlUp
                    Button btnCtrlUp = new Button();
                    btnCtrlUp.FlatStyle = FlatStyle.Flat;
                    btnCtrlUp.Image = BelbeZo.Properties.Resources.up;
                    btnCtrlUp.Width = 29;
                    btnCtrlUp.Height = 29;
                    btnCtrlUp.FlatAppearance.BorderSize = 0;
                    btnCtrlUp.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnCtrlUp.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    // Icon buttons are 29 wide with 20-pixel gaps, giving x = 565, 614, 663, 712
                    // and 761.
                    btnCtrlUp.Location = new System.Drawing.Point(565, 455);
                    groupBody.Controls.Add(btnCtrlUp);
                    // Click sends the open command for the selected group. MouseDown and MouseUp
                    // swap the pressed and normal icons.
                    btnCtrlUp.Click += new EventHandler(moveUpToolStripMenuItem_Click);
                    btnCtrlUp.MouseDown += new MouseEventHandler(this.btnCtrlUp_MouseDown);
                    btnCtrlUp.MouseUp += new MouseEventHandler(this.btnCtrlUp_MouseUp);
                    btnCtrlUp.Cursor = Cursors.Hand;
                    toolTip1.SetToolTip(btnCtrlUp, "Move Up");

                    //btnCtrlDown
                    Button btnCtrlDown = new Button();
                    btnCtrlDown.FlatStyle = FlatStyle.Flat;
                    btnCtrlDown.Image = BelbeZo.Properties.Resources.down;
                    btnCtrlDown.Width = 29;
                    btnCtrlDown.Height = 29;
                    btnCtrlDown.FlatAppearance.BorderSize = 0;
                    btnCtrlDown.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnCtrlDown.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    btnCtrlDown.Location = new System.Drawing.Point(btnCtrlUp.Location.X + btnCtrlUp.Width + 20, 455);
                    groupBody.Controls.Add(btnCtrlDown);
                    btnCtrlDown.Click += new EventHandler(moveDownToolStripMenuItem_Click);
                    btnCtrlDown.MouseDown += new MouseEventHandler(this.btnCtrlDown_MouseDown);
                    btnCtrlDown.MouseUp += new MouseEventHandler(this.btnCtrlDown_MouseUp);
                    btnCtrlDown.Cursor = Cursors.Hand;
                    toolTip1.SetToolTip(btnCtrlDown, "Move Down");


                    //btnCtrlClose
                    Button btnCtrlClose = new Button();
                    btnCtrlClose.FlatStyle = FlatStyle.Flat;
                    btnCtrlClose.Image = BelbeZo.Properties.Resources.close;
                    btnCtrlClose.Width = 29;
                    btnCtrlClose.Height = 29;
                    btnCtrlClose.FlatAppearance.BorderSize = 0;
                    btnCtrlClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnCtrlClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    btnCtrlClose.Location = new System.Drawing.Point(btnCtrlDown.Location.X + btnCtrlDown.Width + 20, 455);
                    groupBody.Controls.Add(btnCtrlClose);

                    // Sends the stop command for the selected group.
                    btnCtrlClose.Click += new EventHandler(btnCtrlCloseClicked);
                    btnCtrlClose.MouseDown += new MouseEventHandler(this.btnCtrlClose_MouseDown);
                    btnCtrlClose.MouseUp += new MouseEventHandler(this.btnCtrlClose_MouseUp);
                    btnCtrlClose.Cursor = Cursors.Hand;
                    toolTip1.SetToolTip(btnCtrlClose, "Stop");

                    //btnCtrlStopAlign
                    Button btnCtrlStopAlign = new Button();
                    btnCtrlStopAlign.FlatStyle = FlatStyle.Flat;
                    btnCtrlStopAlign.Image = BelbeZo.Properties.Resources.stop_align;
                    btnCtrlStopAlign.Width = 29;
                    btnCtrlStopAlign.Height = 29;
                    btnCtrlStopAlign.FlatAppearance.BorderSize = 0;
                    btnCtrlStopAlign.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnCtrlStopAlign.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    btnCtrlStopAlign.Location = new System.Drawing.Point(btnCtrlClose.Location.X + btnCtrlClose.Width + 20, 455);
                    groupBody.Controls.Add(btnCtrlStopAlign);
                    // Sends the stop-and-align command for the selected group.
                    btnCtrlStopAlign.Click += new EventHandler(StopAlignMenuItem_Click);
                    btnCtrlStopAlign.MouseDown += new MouseEventHandler(this.btnCtrlStopAlign_MouseDown);
                    btnCtrlStopAlign.MouseUp += new MouseEventHandler(this.btnCtrlStopAlig_MouseUp);
                    btnCtrlStopAlign.Cursor = Cursors.Hand;
                    toolTip1.SetToolTip(btnCtrlStopAlign, "Stop and Align");

                    //btnCtrlPercentage
                    Button btnCtrlPercentage = new Button();
                    btnCtrlPercentage.FlatStyle = FlatStyle.Flat;
                    btnCtrlPercentage.Image = BelbeZo.Properties.Resources.percentage;
                    btnCtrlPercentage.Width = 29;
                    btnCtrlPercentage.Height = 29;
                    btnCtrlPercentage.FlatAppearance.BorderSize = 0;
                    btnCtrlPercentage.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnCtrlPercentage.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    btnCtrlPercentage.Location = new System.Drawing.Point(btnCtrlStopAlign.Location.X + btnCtrlStopAlign.Width + 20, 455);
                    groupBody.Controls.Add(btnCtrlPercentage);
                    // Opens the position dialog for the selected group.
                    btnCtrlPercentage.Click += new EventHandler(this.goToToolStripMenuItem_Click);
                    btnCtrlPercentage.MouseDown += new MouseEventHandler(this.btnCtrlPercentage_MouseDown);
                    btnCtrlPercentage.MouseUp += new MouseEventHandler(this.btnCtrlPercentage_MouseUp);
                    btnCtrlPercentage.Cursor = Cursors.Hand;
                    toolTip1.SetToolTip(btnCtrlPercentage, "Go To Position");
                }
                else
                {
                    // Add control grouped motors button
                    Button btnControlGroupedMotors = new Button();
                    // The editing view gets a button that switches to the control view, which
                    // discards unsaved dropdown changes, and a Save button.
                    btnControlGroupedMotors.FlatStyle = FlatStyle.Flat;
                    btnControlGroupedMotors.Text = "Control Grouped Motors";
                    btnControlGroupedMotors.BackColor = System.Drawing.Color.FromArgb(72, 92, 116);
                    btnControlGroupedMotors.ForeColor = Color.White;
                    btnControlGroupedMotors.Width = 220;
                    btnControlGroupedMotors.Height = 40;
                    btnControlGroupedMotors.FlatAppearance.BorderSize = 0;
                    btnControlGroupedMotors.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                    btnControlGroupedMotors.Location = new Point(groupBody.Location.X + 40, 450);
                    btnControlGroupedMotors.Click += new System.EventHandler(this.btnControlGroupedMotorClicked);
                    groupBody.Controls.Add(btnControlGroupedMotors);
                    btnControlGroupedMotors.FlatAppearance.MouseDownBackColor = Color.Black;
                    btnControlGroupedMotors.Cursor = Cursors.Hand;

                    // Add save button
                    Button btnGroupsPrioritySave = new Button();
                    btnGroupsPrioritySave.FlatStyle = FlatStyle.Flat;
                    btnGroupsPrioritySave.Text = "Save";
                    btnGroupsPrioritySave.BackColor = System.Drawing.Color.FromArgb(72, 92, 116);
                    btnGroupsPrioritySave.ForeColor = Color.White;
                    btnGroupsPrioritySave.Width = 185;
                    btnGroupsPrioritySave.Height = 40;
                    btnGroupsPrioritySave.FlatAppearance.BorderSize = 0;
                    btnGroupsPrioritySave.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                    btnGroupsPrioritySave.Location = new Point(595, 450);
                    // Save sends the recorded dropdown changes to the motors and then rebuilds in
                    // the control view.
                    btnGroupsPrioritySave.Click += new EventHandler(btnGroupsPrioritySaveClicked);
                    groupBody.Controls.Add(btnGroupsPrioritySave);
                    btnGroupsPrioritySave.FlatAppearance.MouseDownBackColor = Color.Black;
                    btnGroupsPrioritySave.Cursor = Cursors.Hand;
                }



                #endregion

                // Add groups panel
                groupsContainerPanel = new System.Windows.Forms.Panel();
                // The container starts at the second divider (y 80). Five 65-pixel rows fill 325
                // of its 495 pixels and end at y 405, above the buttons at y 450.
                groupsContainerPanel.Location = new System.Drawing.Point(0, 80);
                if (isFromControlledGroups)
                {
                    groupsContainerPanel.Height = 495;
                }
                else
                {
                    groupsContainerPanel.Height = 495;
                }
                groupsContainerPanel.Width = 800;
                // Because the container is added after the buttons, it sits behind them in z-order
                // where the two overlap.
                groupBody.Controls.Add(groupsContainerPanel);

                pnlGroups.Controls.Add(groupBody);

                // Runs before the rows are built, and the rows read gtw.arrGroupNameLabel for
                // their names. If gwmanager is null this throws, the catch logs it, and no rows
                // are built.
                gwmanager.FetchGroupLabels(pnlgateway.gateWay);
                // Builds rows 0 to 4 in order, so each row's index in
                // groupsContainerPanel.Controls equals its group index.
                for (int i = groupStartIndex; i < 5; i++)
                {
                    renderGroupDetailRow(groupsContainerPanel, i);
                }


            }
            catch (Exception ex)
            {
                // Only a fixed marker and the exception message are logged; the partially built
                // body stays attached.
                SingletonBase<LogManager.Log>.Instance.Logger.Debug("renderGroupTitleLabel exception");
                SingletonBase<LogManager.Log>.Instance.Logger.Debug(ex.Message);

            }
        }

        /// <summary>
        /// Rewrites every dropdown in the five stored rows from the motors' current Groups
        /// dictionaries. Unlike updatePriority, it also overwrites values the user changed by hand.
        /// It can only disable dropdowns, never re-enable them, and any exception is swallowed
        /// without logging.
        /// </summary>
        public void refreshGroupDetailRow()
        {
            try
            {
                gateway gtw = pnlgateway.gateWay;
                // Each motor's Groups maps a one-based group ID to that motor's priority in the
                // group. A column with no motor gets null.
                Dictionary<int, int> motor1Groups = gtw.CoapMotors.Count >= 1 ? gtw.CoapMotors[0].Groups : null;
                Dictionary<int, int> motor2Groups = gtw.CoapMotors.Count >= 2 ? gtw.CoapMotors[1].Groups : null;
                Dictionary<int, int> motor3Groups = gtw.CoapMotors.Count >= 3 ? gtw.CoapMotors[2].Groups : null;
                Dictionary<int, int> motor4Groups = gtw.CoapMotors.Count >= 4 ? gtw.CoapMotors[3].Groups : null;
                Dictionary<int, int> motor5Groups = gtw.CoapMotors.Count >= 5 ? gtw.CoapMotors[4].Groups : null;

                // activeGroups carries over from one dropdown to the next, and only motor indexes
                // 0 to 3 select a dictionary.
                Dictionary<int, int> activeGroups = motor1Groups;
                for (int i = 0; i < 5; i++)
                {
                    // Throws KeyNotFoundException, swallowed below, if the rows were never built.
                    pnlGropRow grpRow = dictGroupRowDetail[i];
                    for (int j = 0; j < grpRow.Controls.Count; j++)
                    {
                        if (grpRow.Controls[j] is CustomDropdown)
                        {
                            CustomDropdown dropdown = (CustomDropdown)grpRow.Controls[j];
                            if (dropdown.motorIndex == 0)
                            {
                                activeGroups = motor1Groups;
                            }
                            else if (dropdown.motorIndex == 1)
                            {
                                activeGroups = motor2Groups;
                            }
                            else if (dropdown.motorIndex == 2)
                            {
                                activeGroups = motor3Groups;
                            }
                            else if (dropdown.motorIndex == 3)
                            {
                                activeGroups = motor4Groups;
                            }
                            if (activeGroups != null)
                            {
                                // Row i shows group i + 1. Example: Groups {2: 3} shows "3" in row
                                // 1 and "-" in the other rows.
                                dropdown.Text = activeGroups.ContainsKey(i + 1) ? activeGroups[i + 1].ToString() : "-";
                                // Links the dropdown to its motor so Save can send changes. A
                                // non-null activeGroups already implies that this motor exists.
                                dropdown.motor = (gtw.CoapMotors.Count >= 1) ? gtw.CoapMotors[dropdown.motorIndex] : null;
                            }
                            else
                            {
                                dropdown.Text = "-";
                            }
                            // Columns beyond the motor count are disabled; with two motors, that
                            // means indexes 2 and 3.
                            if (gtw.CoapMotors.Count < dropdown.motorIndex + 1)
                            {
                                dropdown.Enabled = false;
                            }
                            if (isFromControlledGroups)
                            {
                                dropdown.Enabled = false;
                            }

                        }
                    }
                }
            }
            catch (Exception E)
            {

            }
        }
        /// <summary>
        /// Latest row built for each group index 0 to 4. A successful rebuild overwrites each
        /// index, so entries point at rows in the current body.
        /// </summary>
        Dictionary<int, pnlGropRow> dictGroupRowDetail;
        /// <summary>
        /// Builds one 800 by 65 row at y = groupIndex * 65; group 3, index 2, lands at y 130. The
        /// row holds a group number and read-only name on the left and one priority dropdown per
        /// motor column. In the control view the number is a clickable button with a selection
        /// marker. In the editing view it is a label, and the name box opens the rename popup. The
        /// row is added to the container and stored in dictGroupRowDetail; on an exception the
        /// error is logged and the row is missing.
        /// </summary>
        private void renderGroupDetailRow(Panel groupBody, int groupIndex)
        {
            try
            {
                gateway gtw = pnlgateway.gateWay;
                Dictionary<int, int> motor1Groups = gtw.CoapMotors.Count >= 1 ? gtw.CoapMotors[0].Groups : null;
                Dictionary<int, int> motor2Groups = gtw.CoapMotors.Count >= 2 ? gtw.CoapMotors[1].Groups : null;
                Dictionary<int, int> motor3Groups = gtw.CoapMotors.Count >= 3 ? gtw.CoapMotors[2].Groups : null;
                Dictionary<int, int> motor4Groups = gtw.CoapMotors.Count >= 4 ? gtw.CoapMotors[3].Groups : null;
                Dictionary<int, int> motor5Groups = gtw.CoapMotors.Count >= 5 ? gtw.CoapMotors[4].Groups : null;

                pnlGropRow pnlGropRow = new pnlGropRow();
                if (isFromControlledGroups)
                {
                    pnlGropRow.Location = new System.Drawing.Point(0, groupIndex * 65);
                }
                else
                {
                    pnlGropRow.Location = new System.Drawing.Point(0, groupIndex * 65);
                }

                pnlGropRow.Height = 65;
                pnlGropRow.Width = 800;

                if (isFromControlledGroups)
                {
                    // Add groups label
                    System.Windows.Forms.Button btnGroupNo = new System.Windows.Forms.Button();
                    // The displayed number is one-based, and both selection handlers parse this
                    // text back into selectedGroupID.
                    btnGroupNo.Text = (groupIndex + 1) + "";
                    btnGroupNo.AutoSize = true;
                    btnGroupNo.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Bold);
                    btnGroupNo.Location = new System.Drawing.Point(30, 5);
                    btnGroupNo.FlatStyle = FlatStyle.Flat;
                    btnGroupNo.Height = 15;
                    // A zero-alpha border colour together with BorderSize 0 leaves the flat button
                    // without a visible border.
                    btnGroupNo.FlatAppearance.BorderColor = Color.FromArgb(0, 255, 255, 255);
                    btnGroupNo.FlatAppearance.BorderSize = 0;
                    btnGroupNo.Click += new EventHandler(btnGroupMotorSelected);
                    btnGroupNo.Cursor = Cursors.Hand;
                    btnGroupNo.TextAlign = ContentAlignment.MiddleLeft;
                    btnGroupNo.FlatAppearance.BorderSize = 0;
                    btnGroupNo.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnGroupNo.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    pnlGropRow.Controls.Add(btnGroupNo);
                    pnlGropRow.btnGroupNo = btnGroupNo;

                    // Add Group textbox
                    TextBox txtGroupName = new TextBox();
                    txtGroupName.ReadOnly = true;
                    txtGroupName.BorderStyle = BorderStyle.None;
                    txtGroupName.BackColor = groupBody.BackColor;
                    txtGroupName.TabStop = false;
                    // An empty gateway label is shown as "N/A".
                    txtGroupName.Text = gtw.arrGroupNameLabel[groupIndex] == "" ? "N/A" : gtw.arrGroupNameLabel[groupIndex];
                    txtGroupName.AutoSize = true;
                    txtGroupName.Width = 240;
                    txtGroupName.Height = 18;
                    txtGroupName.Font = new System.Drawing.Font(pfc.Family(), 11, FontStyle.Bold);
                    txtGroupName.Location = new System.Drawing.Point(btnGroupNo.Location.X + 7, btnGroupNo.Location.Y + btnGroupNo.Height);
                    pnlGropRow.Controls.Add(txtGroupName);

                    // Add selection image
                    System.Windows.Forms.Button btnGroupSelected = new System.Windows.Forms.Button();
                    // Only group 1 gets the marker, so each control-view build resets the
                    // selection to group 1.
                    if (btnGroupNo.Text == "1")
                    {
                        btnGroupSelected.Image = BelbeZo.Properties.Resources.groupSelect;
                        selectedGroupID = 1;
                    }
                    else
                    {
                        btnGroupSelected.Image = null;
                    }

                    btnGroupSelected.Location = new System.Drawing.Point(25, -1);
                    // The marker is a child of the number button, so its click handler reaches the
                    // row through Parent.Parent.
                    btnGroupNo.Controls.Add(btnGroupSelected);
                    btnGroupSelected.FlatAppearance.BorderSize = 0;
                    btnGroupSelected.ImageAlign = ContentAlignment.MiddleLeft;
                    btnGroupSelected.Height = 28;
                    btnGroupSelected.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    btnGroupSelected.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    btnGroupSelected.FlatStyle = FlatStyle.Flat;
                    btnGroupSelected.Click += new EventHandler(btnGroupMotorImageSelected);

                    pnlGropRow.btnGroupNoSelectionImage = btnGroupSelected;
                }
                else
                {

                    // Add groups label
                    System.Windows.Forms.Label lblGroupNo = new System.Windows.Forms.Label();
                    lblGroupNo.Text = (groupIndex + 1) + "";
                    lblGroupNo.AutoSize = true;
                    lblGroupNo.Font = new System.Drawing.Font(pfc.Family(), 12, FontStyle.Bold);
                    lblGroupNo.ForeColor = System.Drawing.Color.Black;
                    lblGroupNo.Location = new System.Drawing.Point(35, 10);
                    pnlGropRow.Controls.Add(lblGroupNo);
                    pnlGropRow.lblGroupNo = lblGroupNo;


                    // Add Textbox Name
                    TextBox txtGroupName = new TextBox();
                    txtGroupName.ReadOnly = true;
                    txtGroupName.BorderStyle = BorderStyle.None;
                    txtGroupName.BackColor = groupBody.BackColor;
                    txtGroupName.TabStop = false;
                    txtGroupName.Text = gtw.arrGroupNameLabel[groupIndex] == "" ? "N/A" : gtw.arrGroupNameLabel[groupIndex];
                    txtGroupName.AutoSize = true;
                    txtGroupName.Width = 240;
                    txtGroupName.Height = 20;
                    // Tag holds the one-based group ID. refreshGroupNames reads it, and the rename
                    // popup receives it.
                    txtGroupName.Tag = (groupIndex + 1);
                    txtGroupName.Font = new System.Drawing.Font(pfc.Family(), 11, FontStyle.Bold);
                    txtGroupName.Location = new System.Drawing.Point(lblGroupNo.Location.X + 3, lblGroupNo.Location.Y + lblGroupNo.Height + 1);
                    // Clicking the read-only name opens the rename popup for this group.
                    txtGroupName.Click += new EventHandler(updateGroupNameItem_Click);
                    pnlGropRow.Controls.Add(txtGroupName);
                    // Kept by group index so refreshGroupNames can update the names later.
                    arrGroupNameTextBox[groupIndex] = txtGroupName;
                }

                // Add motor 1 Combo Box
                CustomDropdown cmb1Group = new CustomDropdown(this);
                cmb1Group.groupID = groupIndex + 1;
                cmb1Group.motorIndex = 0;
                if (motor1Groups != null)
                {
                    cmb1Group.Text = motor1Groups.ContainsKey(groupIndex + 1) ? motor1Groups[groupIndex + 1].ToString() : "-";
                    // motor stays unset when this motor's Groups dictionary is null.
                    cmb1Group.motor = ((gtw.CoapMotors.Count >= 1) ? gtw.CoapMotors[0] : null);
                }
                else
                {
                    cmb1Group.Text = "-";
                }
                // Subscribed after the initial Text is written. The handler records a change only
                // while the dropdown's isManualSet is true.
                cmb1Group.lblText.TextChanged += new System.EventHandler(btnGroupMotorPriorityChanged);
                cmb1Group.Location = new System.Drawing.Point(284, 10);
                cmb1Group.Size = new Size(92, 40);
                // Disabled when the gateway has no motor for this column.
                if (gtw.CoapMotors.Count < 1)
                {
                    cmb1Group.Enabled = false;
                }
                pnlGropRow.Controls.Add(cmb1Group);
                pnlGropRow.motor1Combobox = cmb1Group;

                // Add motor 2 Combo Box
                CustomDropdown cmb2Group = new CustomDropdown(this);
                cmb2Group.groupID = groupIndex + 1;
                cmb2Group.motorIndex = 1;
                if (motor2Groups != null)
                {
                    cmb2Group.Text = motor2Groups.ContainsKey(groupIndex + 1) ? motor2Groups[groupIndex + 1].ToString() : "-";
                    cmb2Group.motor = ((gtw.CoapMotors.Count >= 2) ? gtw.CoapMotors[1] : null);
                }
                else
                {
                    cmb2Group.Text = "-";
                }
                cmb2Group.lblText.TextChanged += new System.EventHandler(btnGroupMotorPriorityChanged);
                cmb2Group.Location = new System.Drawing.Point(420, 10);
                cmb2Group.Size = new Size(92, 40);
                if (gtw.CoapMotors.Count < 2)
                {
                    cmb2Group.Enabled = false;
                }
                pnlGropRow.Controls.Add(cmb2Group);
                pnlGropRow.motor2Combobox = cmb2Group;

                // Add motor 3 Combo Box
                CustomDropdown cmb3Group = new CustomDropdown(this);
                cmb3Group.groupID = groupIndex + 1;
                cmb3Group.motorIndex = 2;
                if (motor3Groups != null)
                {
                    cmb3Group.Text = motor3Groups.ContainsKey(groupIndex + 1) ? motor3Groups[groupIndex + 1].ToString() : "-";
                    cmb3Group.motor = ((gtw.CoapMotors.Count >= 3) ? gtw.CoapMotors[2] : null);
                }
                else
                {
                    cmb3Group.Text = "-";
                }
                cmb3Group.lblText.TextChanged += new System.EventHandler(btnGroupMotorPriorityChanged);
                cmb3Group.Size = new Size(92, 40);
                cmb3Group.Location = new System.Drawing.Point(557, 10);
                if (gtw.CoapMotors.Count < 3)
                {
                    cmb3Group.Enabled = false;
                }
                pnlGropRow.Controls.Add(cmb3Group);
                pnlGropRow.motor3Combobox = cmb3Group;

                // Add motor 4 Combo Box
                CustomDropdown cmb4Group = new CustomDropdown(this);
                cmb4Group.groupID = groupIndex + 1;
                cmb4Group.motorIndex = 3;
                if (motor4Groups != null)
                {
                    cmb4Group.Text = motor4Groups.ContainsKey(groupIndex + 1) ? motor4Groups[groupIndex + 1].ToString() : "-";
                    cmb4Group.motor = ((gtw.CoapMotors.Count >= 4) ? gtw.CoapMotors[3] : null);
                }
                else
                {
                    cmb4Group.Text = "-";
                }
                cmb4Group.lblText.TextChanged += new System.EventHandler(btnGroupMotorPriorityChanged);
                cmb4Group.Size = new Size(92, 40);
                cmb4Group.Location = new System.Drawing.Point(696, 10);
                if (gtw.CoapMotors.Count < 4)
                {
                    cmb4Group.Enabled = false;
                }
                pnlGropRow.Controls.Add(cmb4Group);
                pnlGropRow.motor4Combobox = cmb4Group;

                // In the control view, priorities are shown read-only.
                if (isFromControlledGroups)
                {
                    cmb1Group.Enabled = false;
                    cmb2Group.Enabled = false;
                    cmb3Group.Enabled = false;
                    cmb4Group.Enabled = false;
                }

                // Add horizontal line
                Label lblMotorTitleBottomBorder = new Label();
                lblMotorTitleBottomBorder.Text = "";
                lblMotorTitleBottomBorder.Height = 1;
                lblMotorTitleBottomBorder.BackColor = System.Drawing.Color.FromArgb(236, 237, 239);
                // Divider at y 63 of the 65-pixel row.
                lblMotorTitleBottomBorder.Location = new Point(35, 63);
                lblMotorTitleBottomBorder.Width = 753;
                lblMotorTitleBottomBorder.Dock = System.Windows.Forms.DockStyle.None;
                pnlGropRow.Controls.Add(lblMotorTitleBottomBorder);
                pnlGropRow.lblMotorTitleBottomBorder = lblMotorTitleBottomBorder;


                groupBody.Controls.Add(pnlGropRow);
                // Indexer assignment replaces any row stored for this index by an earlier build.
                dictGroupRowDetail[groupIndex] = pnlGropRow;
            }
            catch (Exception E)
            {
                SingletonBase<LogManager.Log>.Instance.Logger.Debug(E.Message);

            }
        }
        /// <summary>
        /// Rewrites the editing-view name boxes from the gateway's labels, using each box's Tag
        /// minus one as the label index. All five boxes must exist. An entry left null because rows
        /// were never built in the editing view makes the Tag read throw, and nothing here catches
        /// it.
        /// </summary>
        public void refreshGroupNames()
        {
            foreach (TextBox txt in this.arrGroupNameTextBox)
            {
                int groupId = (int)(txt.Tag) - 1;
                // Skips IDs beyond the label array; with a three-entry array, groups 4 and 5 keep
                // their text.
                if (groupId < pnlgateway.gateWay.arrGroupNameLabel.Count())
                {
                    txt.Text = pnlgateway.gateWay.arrGroupNameLabel[groupId] == "" ? "N/A" : pnlgateway.gateWay.arrGroupNameLabel[groupId];
                }
            }
        }
        /// <summary>
        /// Refreshes all five existing rows in place through updatePriority, without rebuilding the
        /// body.
        /// </summary>
        public void updateGroups()
        {
            for (int i = groupStartIndex; i < 5; i++)
            {
                updatePriority(i);
            }
        }
        /// <summary>
        /// Opens the rename popup for the clicked name box, covering this form at the same size and
        /// position. The box's Tag supplies the one-based group ID, and the popup also receives
        /// this form and parentHome. ShowDialog blocks until the popup closes.
        /// </summary>
        public void updateGroupNameItem_Click(object sender, EventArgs e)
        {
            TextBox txtGroupName = sender as TextBox;
            GroupNamePopup objPopup = new GroupNamePopup(txtGroupName.Text)
            {
                Width = this.Width,
                Height = this.Height,
                StartPosition = FormStartPosition.Manual,
                Top = this.Top,
                Left = this.Left,
                pnlGateway = pnlgateway,
                gatewayNameToUpdate = pnlgateway.gateWay,
                groupid = (int)(txtGroupName.Tag),
                parentGroupForm = this,
                homeClass = parentHome
            };
            objPopup.ShowDialog();
        }


        /// <summary>
        /// Refreshes one existing row from the motors' current Groups. In the editing view, a
        /// dropdown with isManualSet keeps the user's unsaved value. In the control view, every
        /// dropdown whose motor has a Groups dictionary is overwritten. When that dictionary is
        /// null, the dropdown keeps its current text.
        /// </summary>
        private void updatePriority(int groupIndex)
        {

            gateway gtw = pnlgateway.gateWay;
            Dictionary<int, int> motor1Groups = gtw.CoapMotors.Count >= 1 ? gtw.CoapMotors[0].Groups : null;
            Dictionary<int, int> motor2Groups = gtw.CoapMotors.Count >= 2 ? gtw.CoapMotors[1].Groups : null;
            Dictionary<int, int> motor3Groups = gtw.CoapMotors.Count >= 3 ? gtw.CoapMotors[2].Groups : null;
            Dictionary<int, int> motor4Groups = gtw.CoapMotors.Count >= 4 ? gtw.CoapMotors[3].Groups : null;
            Dictionary<int, int> motor5Groups = gtw.CoapMotors.Count >= 5 ? gtw.CoapMotors[4].Groups : null;
            pnlGropRow pnlGropRow;
            if (isFromControlledGroups)
            {

                // Assumes the row for groupIndex sits at the same index in the container. If that
                // entry is not a row, the cast yields null and the next member access throws.
                pnlGropRow = groupsContainerPanel.Controls[groupIndex] as pnlGropRow;
            }
            else
            {
                pnlGropRow = groupsContainerPanel.Controls[groupIndex] as pnlGropRow;
            }



            // Update motor 1 Combo Box
            CustomDropdown cmb1Group = pnlGropRow.motor1Combobox;
            if (motor1Groups != null)
            {
                if (!cmb1Group.isManualSet || isFromControlledGroups)
                {
                    cmb1Group.Text = motor1Groups.ContainsKey(groupIndex + 1) ? motor1Groups[groupIndex + 1].ToString() : "-";
                    cmb1Group.motor = ((gtw.CoapMotors.Count >= 1) ? gtw.CoapMotors[0] : null);
                }
            }
            // Enabled state is recomputed on every call, so a dropdown that was disabled becomes
            // editable once its motor exists and the editing view is shown.
            if (gtw.CoapMotors.Count >= 1 && !isFromControlledGroups)
            {
                cmb1Group.Enabled = true;
            }
            else
            {
                cmb1Group.Enabled = false;
            }


            // Update motor 2 Combo Box
            CustomDropdown cmb2Group = pnlGropRow.motor2Combobox;
            if (motor2Groups != null)
            {
                if (!cmb2Group.isManualSet || isFromControlledGroups)
                {
                    cmb2Group.Text = motor2Groups.ContainsKey(groupIndex + 1) ? motor2Groups[groupIndex + 1].ToString() : "-";
                    cmb2Group.motor = ((gtw.CoapMotors.Count >= 2) ? gtw.CoapMotors[1] : null);
                }
            }
            if (gtw.CoapMotors.Count >= 2 && !isFromControlledGroups)
            {
                cmb2Group.Enabled = true;
            }
            else
            {
                cmb2Group.Enabled = false;
            }


            // Update motor 3 Combo Box
            CustomDropdown cmb3Group = pnlGropRow.motor3Combobox;
            if (motor3Groups != null)
            {
                if (!cmb3Group.isManualSet || isFromControlledGroups)
                {

                    cmb3Group.Text = motor3Groups.ContainsKey(groupIndex + 1) ? motor3Groups[groupIndex + 1].ToString() : "-";
                    cmb3Group.motor = ((gtw.CoapMotors.Count >= 3) ? gtw.CoapMotors[2] : null);
                }
            }
            if (gtw.CoapMotors.Count >= 3 && !isFromControlledGroups)
            {
                cmb3Group.Enabled = true;
            }
            else
            {
                cmb3Group.Enabled = false;
            }


            // Update motor 4 Combo Box
            CustomDropdown cmb4Group = pnlGropRow.motor4Combobox;
            if (motor4Groups != null)
            {
                if (!cmb4Group.isManualSet || isFromControlledGroups)
                {
                    cmb4Group.Text = motor4Groups.ContainsKey(groupIndex + 1) ? motor4Groups[groupIndex + 1].ToString() : "-";
                    cmb4Group.motor = ((gtw.CoapMotors.Count >= 4) ? gtw.CoapMotors[3] : null);
                }
            }
            if (gtw.CoapMotors.Count >= 4 && !isFromControlledGroups)
            {
                cmb4Group.Enabled = true;
            }
            else
            {
                cmb4Group.Enabled = false;
            }

            if (isFromControlledGroups)
            {
                cmb1Group.Enabled = false;
                cmb2Group.Enabled = false;
                cmb3Group.Enabled = false;
                cmb4Group.Enabled = false;

            }

        }

        /// <summary>
        /// Clears the marker image on every row. btnGroupNoSelectionImage is set only in
        /// control-view rows, so this works only in that view.
        /// </summary>
        private void unselectAllGroups()
        {
            for (int i = groupStartIndex; i < 5; i++)
            {
                pnlGropRow pnlGropRow = groupsContainerPanel.Controls[i] as pnlGropRow;
                pnlGropRow.btnGroupNoSelectionImage.Image = null;
            }
        }

        #region DropDown

        /// <summary>
        /// Shows the pressed arrow image while the button is held; MouseUp restores the normal
        /// image.
        /// </summary>
        public void btnArrow_MouseDown(object sender, EventArgs e)
        {
            CustomDropdownArrow btnArrow = sender as CustomDropdownArrow;
            btnArrow.Image = BelbeZo.Properties.Resources.dropdown_arrowC;
        }
        public void btnArrow_MouseUp(object sender, EventArgs e)
        {
            CustomDropdownArrow btnArrow = sender as CustomDropdownArrow;
            btnArrow.Image = BelbeZo.Properties.Resources.dropdown_arrow;
        }

        /// <summary>
        /// Points the shared list at the clicked dropdown's label and toggles it beside the arrow.
        /// Opening a dropdown that shows "-" would add an assignment, so it is refused once
        /// getGroupsCount reaches 16. Example: four rows with all four motors assigned already
        /// count 16. A dropdown that already holds a value can still be opened to change or clear
        /// it.
        /// </summary>
        public void btnArrow_Click(object sender, EventArgs e)
        {
            CustomDropdownArrow btnArrow = sender as CustomDropdownArrow;
            this.pnDropDownlList.lblText = btnArrow.lblText;
            if (this.pnDropDownlList.lblText.Text == "-")
            {
                int groupsCount = getGroupsCount();
                if (groupsCount >= GATEWAY_MAX_GROUP_COUNT)
                {
                    MessageBox.Show("This assignment cannot be set as it would exceed the maximum of 16 group assignments available per gateway.", "Message");
                    return;
                }
            }
            // Converts the arrow's position to form client coordinates by way of screen
            // coordinates, because the arrow is nested inside several panels.
            Point arrowLocation = btnArrow.FindForm().PointToClient(btnArrow.Parent.PointToScreen(btnArrow.Location));

            // Bottom edge the list would have if it opened below the arrow.
            int listBottom = arrowLocation.Y + btnArrow.Height + this.pnDropDownlList.Height;

            if (this.Height > listBottom)
            {
                // Subtracting the arrow's Left aligns the list with the left edge of the arrow's
                // parent. Example: an arrow at form x 400 with Left 60 puts the list at x 340.
                this.pnDropDownlList.Location = new Point(arrowLocation.X - btnArrow.Left, arrowLocation.Y + btnArrow.Height);
            }
            else
            {
                // Opens above the arrow when the list would extend past the form's height.
                this.pnDropDownlList.Location = new Point(arrowLocation.X - btnArrow.Left, arrowLocation.Y - this.pnDropDownlList.Height);
            }

            // A second click hides the list, even if it was last opened from another dropdown.
            if (this.pnDropDownlList.Visible == true)
            {
                this.pnDropDownlList.Visible = false;
            }
            else
            {
                this.pnDropDownlList.Visible = true;
                this.pnDropDownlList.BringToFront();
            }

        }

        /// <summary>
        /// Marker click: clears all markers, selects this row's group number and marks it. The
        /// marker sits inside the number button, hence Parent.Parent for the row.
        /// </summary>
        private void btnGroupMotorImageSelected(object sender, EventArgs e)
        {
            unselectAllGroups();
            Button btnGroupSelectedImage = sender as Button;
            pnlGropRow pnlGropRow = btnGroupSelectedImage.Parent.Parent as pnlGropRow;
            selectedGroupID = int.Parse(pnlGropRow.btnGroupNo.Text);
            btnGroupSelectedImage.Image = BelbeZo.Properties.Resources.groupSelect;
        }

        /// <summary>
        /// Number click does the same through the row that directly contains the button.
        /// </summary>
        private void btnGroupMotorSelected(object sender, EventArgs e)
        {
            unselectAllGroups();
            Button btnGroup = sender as Button;
            pnlGropRow pnlGropRow = btnGroup.Parent as pnlGropRow;
            selectedGroupID = int.Parse(pnlGropRow.btnGroupNo.Text);
            pnlGropRow.btnGroupNoSelectionImage.Image = BelbeZo.Properties.Resources.groupSelect;
        }
        #endregion


        #region Dispose

        /// <summary>
        /// Disposing the designer container also disposes toolTip1, which was created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Counts dropdowns in all rows whose label shows something other than "-" or empty text,
        /// including edits not yet saved. Example: group 1 set for motors 1 and 2 and group 2 for
        /// motor 1 gives 3. Every child of the container must be a row.
        /// </summary>
        private int getGroupsCount()
        {
            int groupCount = 0;
            for (int i = 0; i < groupsContainerPanel.Controls.Count; i++)
            {
                pnlGropRow pnlGropRow = groupsContainerPanel.Controls[i] as pnlGropRow;
                if (pnlGropRow.motor1Combobox.lblText.Text != "-" && pnlGropRow.motor1Combobox.lblText.Text.Length > 0)
                {
                    groupCount++;
                }
                if (pnlGropRow.motor2Combobox.lblText.Text != "-" && pnlGropRow.motor2Combobox.lblText.Text.Length > 0)
                {
                    groupCount++;
                }
                if (pnlGropRow.motor3Combobox.lblText.Text != "-" && pnlGropRow.motor3Combobox.lblText.Text.Length > 0)
                {
                    groupCount++;
                }
                if (pnlGropRow.motor4Combobox.lblText.Text != "-" && pnlGropRow.motor4Combobox.lblText.Text.Length > 0)
                {
                    groupCount++;
                }

            }
            return groupCount;
        }
        /// <summary>
        /// Records a dropdown whose label text changed while isManualSet is true; the label sits
        /// two levels inside the dropdown. Removing before adding keeps one entry per dropdown and
        /// moves it to the end, so Save applies edits in the order of each dropdown's latest
        /// change.
        /// </summary>
        private void btnGroupMotorPriorityChanged(object sender, EventArgs e)
        {
            Label lblText = sender as Label;
            CustomDropdown comboBox = lblText.Parent.Parent as CustomDropdown;

            if (!comboBox.isManualSet)
                return;

            if (modifiedGroupPriorities.Contains(comboBox))
            {
                modifiedGroupPriorities.Remove(comboBox);
            }

            modifiedGroupPriorities.Add(comboBox);
        }
        /// <summary>
        /// Discards pending edits, then rebuilds the body as the control view. DoEvents processes
        /// queued window messages so the new body can paint before the handler returns.
        /// </summary>
        private void btnControlGroupedMotorClicked(object sender, EventArgs e)
        {
            modifiedGroupPriorities.Clear();
            pnlGroups.Controls.Remove(groupBody);

            isFromControlledGroups = true;

            renderGroupTitleLabel();

            Application.DoEvents();
        }
        /// <summary>
        /// Rebuilds the body as the editing view. modifiedGroupPriorities is left as it is.
        /// </summary>
        private void btnModifyGroupsClicked(object sender, EventArgs e)
        {

            pnlGroups.Controls.Remove(groupBody);

            isFromControlledGroups = false;

            renderGroupTitleLabel();

            Application.DoEvents();
        }
        /// <summary>
        /// Sends each recorded change to its motor. A "-" removes the motor from that group and
        /// drops the key from its local Groups; any other text is parsed as the priority and sent
        /// with the group ID. isManualSet is cleared so later refreshes can overwrite the dropdown
        /// again. The method then requests a fresh group list, blocks the UI thread for 500 ms,
        /// clears the record and rebuilds in the control view with the status label showing.
        /// </summary>
        private void btnGroupsPrioritySaveClicked(object sender, EventArgs e)
        {

            foreach (CustomDropdown prioCombo in modifiedGroupPriorities)
            {
                CoapMotor motor = prioCombo.motor;
                Label lblText = prioCombo.lblText;
                prioCombo.isManualSet = false;



                int iGroupValue;
                if (lblText.Text == "-")
                {
                    iGroupValue = 0;
                    motor.RemoveFromGroup(prioCombo.groupID);
                    // Removing the key locally means the motor's dictionary no longer lists the
                    // group before any new list is read.
                    motor.Groups.Remove(prioCombo.groupID);
                }
                else
                {
                    // int.Parse throws FormatException on text that is neither "-" nor an integer.
                    // The changes after it in the list are then not sent, and nothing here catches
                    // the exception.
                    iGroupValue = int.Parse(lblText.Text);
                    motor.UpdateToGroup(prioCombo.groupID, iGroupValue);
                }

            }
            isShowLoadinglbl = true;
            pnlgateway.gateWay.insertCommand("motorgroup/list", null);
            Thread.Sleep(500);
            modifiedGroupPriorities.Clear();
            pnlGroups.Controls.Remove(groupBody);

            isFromControlledGroups = true;

            renderGroupTitleLabel();

            Application.DoEvents();
        }
        /// <summary>
        /// Sends the gateway's all-motors open command for the one-based selectedGroupID.
        /// </summary>
        private void moveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {

            pnlgateway.gateWay.AllMotorsOpen(selectedGroupID);
        }

        /// <summary>
        /// Sends the all-motors close command for the selected group.
        /// </summary>
        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pnlgateway.gateWay.AllMotorsClose(selectedGroupID);
        }


        /// <summary>
        /// Sends the all-motors stop command for the selected group.
        /// </summary>
        private void btnCtrlCloseClicked(object sender, EventArgs e)
        {
            pnlgateway.gateWay.AllMotorsStop(selectedGroupID);
        }

        /// <summary>
        /// Sends the all-motors stop-and-align command for the selected group.
        /// </summary>
        private void StopAlignMenuItem_Click(object sender, EventArgs e)
        {
            pnlgateway.gateWay.AllMotorsStopandAlign(selectedGroupID);
        }

        /// <summary>
        /// Opens the position dialog over this form, at the same size and position, for the
        /// selected group. The gateway is passed only when it has at least one motor, so the dialog
        /// may receive an empty list.
        /// </summary>
        private void goToToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<gateway> gwList = new List<gateway>();
            gateway selectedGateway = pnlgateway.gateWay;
            if (selectedGateway.CoapMotors != null &&
                selectedGateway.CoapMotors.Any())
            {
                gwList.Add(selectedGateway);
            }
            MotorPosition objMotorPosition = new MotorPosition(gwList, "Gateway:  " + selectedGateway.IPv4Address, selectedGroupID)
            {
                Width = this.Width,
                Height = this.Height,
                StartPosition = FormStartPosition.Manual,
                Top = this.Top,
                Left = this.Left
            };
            objMotorPosition.ShowDialog();
        }

        /// <summary>
        /// Shows the pressed icon while held; the matching MouseUp handler restores the normal
        /// icon. The other control buttons follow the same pattern.
        /// </summary>
        private void btnCtrlUp_MouseDown(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.upC;

        }

        private void btnCtrlUp_MouseUp(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.up;
        }
        private void btnCtrlDown_MouseDown(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.downC;

        }

        private void btnCtrlDown_MouseUp(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.down;
        }

        private void btnCtrlClose_MouseDown(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.closeC;
        }

        private void btnCtrlClose_MouseUp(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.close;

        }

        private void btnCtrlStopAlign_MouseDown(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.stop_alignC;
        }

        private void btnCtrlStopAlig_MouseUp(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.stop_align;
        }

        private void btnCtrlPercentage_MouseDown(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.percentageC;
        }

        private void btnCtrlPercentage_MouseUp(object sender, EventArgs e)
        {
            Button btnCtrl = sender as Button;
            btnCtrl.Image = BelbeZo.Properties.Resources.percentage;
        }


        /// <summary>
        /// Clears the back references held by the gateway and by parentHome, then closes with
        /// Cancel. parentHome must be set, or that assignment throws before Close runs.
        /// </summary>
        private void btnPopupClose_Click(object sender, EventArgs e)
        {
            pnlgateway.gateWay.groupinfoPopupObj = null;
            parentHome.grpPopup = null;
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// Close-icon handler wired in the designer; it performs the same steps as
        /// btnPopupClose_Click.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            pnlgateway.gateWay.groupinfoPopupObj = null;
            parentHome.grpPopup = null;
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
