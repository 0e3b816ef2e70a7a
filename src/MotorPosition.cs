/*
 * A borderless dialog that sends motors to a percentage position or to an intermediate position,
 * or stops them. Its two constructors pick the target, either a gateway list with an optional
 * group id or a motor list, and bind the three action delegates to the matching handlers.
 * Start_Click reads whichever option picture box is tagged "Selected", parses its input as an
 * integer and invokes the matching delegate. Group commands to gateways are JSON objects stamped
 * with a sequence counter kept by the form; other cases call per-gateway or per-motor methods. The
 * Load handler lays the controls out again and creates the option boxes, the position textbox and
 * the dropdown that Start_Click reads, so clicks depend on Load having run.
 */
using BelbeZo.Devices;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{

/// <summary>
/// Opens a window to go to position.
/// </summary>
public class MotorPosition : Form
{
	/// <summary>
	/// Run by Start when the percentage option is selected; bound to ModifyGateways or ModifyMotors
	/// depending on which constructor ran.
	/// </summary>
	private Action<Int32> ImplementPosition;
	/// <summary>
	/// Bound to StopGateway or StopMotor by the constructor; Stop_Click invokes it.
	/// </summary>
	private Action ImplementStop;
    /// <summary>
    /// Both constructors bind this to ModifyGatewaysToIntermediatePosition, which null-checks
    /// Gateways and ListOfMotorToModify, so it serves either target.
    /// </summary>
    private Action<Int32> ImplementIntermediatePosition;
    public Home parentForm;
	private PictureBox pb_percentage_position;
    private PictureBox pb_intermediate_position;
    private CustomDropdown intermediatePositionDropdown;
    private BorderedTextBox txtPosition;
    /// <summary>
    /// Set only by the motor constructor; stays null when the gateway constructor is used.
    /// </summary>
    private List<CoapMotor> ListOfMotorToModify { get; set; }
	/// <summary>
	/// Set only by the gateway constructor; stays null when the motor constructor is used.
	/// </summary>
	private List<gateway> Gateways { get; set; }
	private string currentTitle = "";
	/// <summary>
	/// Popup list shared by the arrow handlers; Load adds it to the form's own controls, hidden at
	/// first.
	/// </summary>
	pnDropDownlList pnDropDownlList = new pnDropDownlList(true);
	/// <summary>
	/// Filled in the constructor; Load builds the title and label fonts from its family.
	/// </summary>
	System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
	System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();
	/// <summary>
	/// -1 means no group: moves and stops then go to all motors of each gateway instead of to one
	/// group.
	/// </summary>
	private int selectedGroupID = -1;
	/// <summary>
	/// Written as "seq" into every JSON group command and incremented after each one, so stop and
	/// move commands share one rising count for the life of this form.
	/// </summary>
	private int commandSequence = 1;

	/// <summary>
	/// Gateway target. When grpId is -1 or the list is empty, the handlers use per-gateway
	/// all-motor calls instead of group commands.
	/// </summary>
	public MotorPosition(List<gateway> gateways, String TitleText = "",int grpId = -1)
	{
		Gateways = gateways;
		this.selectedGroupID = grpId;
		InitializeComponent();
		this.ImplementPosition += ModifyGateways;
        this.ImplementIntermediatePosition += ModifyGatewaysToIntermediatePosition;
        this.ImplementStop += StopGateway;
		this.currentTitle = TitleText;

		// Load reads Family() from both collections, so both font files must exist in the
		// startup folder; AddFontFile throws when a file is missing.
		pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
		// Karla_Bold feeds the Start and Stop button fonts in Load.
		pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));

		//For Submenu dialog border

		this.FormBorderStyle = FormBorderStyle.None;
		this.ShowInTaskbar = false;
		this.ShowIcon = false;
	}

	/// <summary>
	/// Motor target. Gateways stays null and selectedGroupID stays -1, so the intermediate handler
	/// goes straight to the motor list.
	/// </summary>
	public MotorPosition(List<CoapMotor> ListOfMotorToModify, String TitleText = "")
	{
		InitializeComponent();

		this.ListOfMotorToModify = ListOfMotorToModify;
		this.currentTitle = TitleText;

		this.ImplementPosition += ModifyMotors;
		this.ImplementStop += StopMotor;
        this.ImplementIntermediatePosition += ModifyGatewaysToIntermediatePosition;
        pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
		pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));


		//For Submenu dialog border

		this.FormBorderStyle = FormBorderStyle.None;
		this.ShowInTaskbar = false;
		this.ShowIcon = false;
	}

    /// <summary>
    /// The two checks are independent, but pb_Click leaves at most one box "Selected", so at most
    /// one delegate runs per click. Text that fails Int32.TryParse, such as an empty box or the
    /// dropdown's initial "-", sends nothing. Typing "40" with the percentage option selected calls
    /// ImplementPosition(40). No range check happens here.
    /// </summary>
    private void Start_Click(object sender, EventArgs e)
	{
        if(this.pb_percentage_position.Tag.ToString() == "Selected") {
            Int32 position = 0;
            if(Int32.TryParse(this.txtPosition.Text, out position)) {
                this.ImplementPosition(position);
            }
        }
        if(this.pb_intermediate_position.Tag.ToString() == "Selected") {
            Int32 position = 0;
            if(Int32.TryParse(this.intermediatePositionDropdown.Text,out position)) {
                this.ImplementIntermediatePosition(position);
            }
        }
	}

	private void Stop_Click(object sender, EventArgs e)
	{
		if (ImplementStop != null)
		{
			ImplementStop();
		}
	}

	/// <summary>
	/// With a group id and a non-empty list, every gateway gets
	/// {"id":"1","method":"sdn.group.move.stop","params":{"seq":n,"targetID":"&lt;group&gt;"}} and
	/// the reply is ignored. Otherwise each gateway gets AllMotorsStop(0). An empty list sends
	/// nothing.
	/// </summary>
	void StopGateway()
	{

            if (selectedGroupID != -1 && Gateways.Count > 0)
            {
                foreach (gateway gw in Gateways)
                {
                    JObject command = new JObject();

                    JProperty jpid = new JProperty("id", "1");
                    JProperty jpmethod = new JProperty("method", "sdn.group.move.stop");

                    command.Add(jpid);
                    command.Add(jpmethod);

                    JProperty seq = new JProperty("seq", commandSequence);
                    JProperty jpTargetID = new JProperty("targetID", selectedGroupID.ToString());

                    JObject jparas = new JObject();
                    jparas.Add(seq);
                    jparas.Add(jpTargetID);

                    JProperty jparams = new JProperty("params", jparas);
                    command.Add(jparams);

                    // Incremented after the value is copied into the command, so the first command
                    // carries 1 and the next carries 2.
                    commandSequence++;
                    gw.group_tcp_command(command, (bool isSuceess, string response) =>
                    {});

                }
            }
            else
            {
                foreach (gateway gw in Gateways)
                {
                    gw.AllMotorsStop(0);

                }
            }
	}

	/// <summary>
	/// Stops each motor in the list passed to the motor constructor.
	/// </summary>
	void StopMotor()
	{
		foreach (CoapMotor m in ListOfMotorToModify)
		{
			m.Stop();
		}
	}

	private void exitToolStripMenuItem_Click(object sender, EventArgs e)
	{
		// Cancel marks the dialog as dismissed without a result for a caller using ShowDialog.
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}

	/// <summary>
	/// Same branching as StopGateway, but sends "sdn.group.move.to" with id "4". With group 3,
	/// position 40 and seq 1, params are {"position":40,"targetID":"3","type":"percent","seq":1}.
	/// Without a group, each gateway gets AllMotorsGotoPosition(position).
	/// </summary>
	void ModifyGateways(int position)
	{
        if (selectedGroupID != -1 && Gateways.Count > 0)
        {
            foreach (gateway gw in Gateways)
            {
                JObject command = new JObject();

                JProperty jpid = new JProperty("id", "4");
                JProperty jpmethod = new JProperty("method", "sdn.group.move.to");

                command.Add(jpid);
                command.Add(jpmethod);


                JProperty JpPosition = new JProperty("position", position);
                JProperty jpTargetID = new JProperty("targetID", selectedGroupID.ToString());
                JProperty jptype = new JProperty("type", "percent");
                JProperty seq = new JProperty("seq", commandSequence);


                JObject jparas = new JObject();
                jparas.Add(JpPosition);
                jparas.Add(jpTargetID);
                jparas.Add(jptype);
                jparas.Add(seq);

                JProperty jparams = new JProperty("params", jparas);
                command.Add(jparams);

                commandSequence++;
                gw.group_tcp_command(command, (bool isSuceess, string response) =>
                {});

            }
        }
        else
        {
            foreach (gateway gw in Gateways)
            {
                gw.AllMotorsGotoPosition(position);

            }
        }
    }

    /// <summary>
    /// The group path sends one path-style string to the first gateway only; group 5, position 2
    /// gives "motorgroup/goto/ip/5/2", and commandSequence is not used. Without a group, every
    /// motor of every gateway gets SendMotortoIP with its own node address. Motors from the motor
    /// constructor are handled afterwards.
    /// </summary>
    void ModifyGatewaysToIntermediatePosition(Int32 position)
    {
        if (Gateways != null)
        {
            if (selectedGroupID != -1 && Gateways.Count > 0)
            {

                string command = "motorgroup/goto/ip/" + selectedGroupID + "/" + position;
                Gateways[0].insertCommand(command, null);
            }
            else
            {
                foreach (gateway gw in Gateways)
                {
                    foreach (CoapMotor m in gw.CoapMotors)
                    {
                        m.SendMotortoIP(m.NodeAddress, position);
                    }
                }
            }

        }
        if (ListOfMotorToModify != null)
        {
            foreach (CoapMotor m in ListOfMotorToModify)
            {
                m.SendMotortoIP(m.NodeAddress, position);
            }
        }
    }

	/// <summary>
	/// Sends each motor from the motor constructor to the percentage value typed in the textbox.
	/// </summary>
	void ModifyMotors(int position)
	{
		foreach (CoapMotor m in ListOfMotorToModify)
		{
			m.GoToPosition(position);
		}
	}

	private void MotorPosition_Load(object sender, EventArgs e)
	{
        int dialogueposition = 0;
        // On a narrow client area the content panel is shifted right: width 430 gives (500 - 430 +
        // 70) / 2 = 70 pixels.
        if (this.ClientRectangle.Width < 500)
        {
            dialogueposition = (500 - this.ClientRectangle.Width + 70) / 2;
        }
        // Replaces the designer's 479x293 size, so the centering below uses 550x420.
        pnlContent.Size = new Size(550, 420);
        pnlContent.BackColor = Color.White;
		// Centers the panel on the form, plus the narrow-window shift; a form 932 wide gives (932
		// - 550) / 2 = 191 before the shift.
		pnlContent.Location = new Point((this.Width - pnlContent.Width) / 2 + dialogueposition, (this.Height - pnlContent.Height) / 2);
		pnlHeader.Height = 80;
		pnlHeader.Width = pnlContent.Width;
		pnlHeader.BackColor = Color.FromArgb(223, 201, 138);
		lblTitle.AutoSize = true;
		lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
		lblTitle.ForeColor = Color.Black;
		lblTitle.Location = new Point(30, 25);
		lblTitle.Text = currentTitle;
		// Puts the close icon 65 pixels from the header's right edge, level with the title.
		picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
		picClose.Cursor = Cursors.Hand;
		toolTip1.SetToolTip(picClose, "Close");


		Start.FlatStyle = FlatStyle.Flat;
		Start.Text = "Start";
		Start.BackColor = Color.FromArgb(72, 92, 116);
		Start.ForeColor = Color.White;
		Start.Width = 120;
		Start.Height = 40;
		Start.FlatAppearance.BorderSize = 0;
		Start.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
		// Buttons sit 100 pixels above the content bottom, at y = 320; Stop starts 45 pixels right
		// of Start's right edge.
		Start.Location = new Point(140, pnlContent.Height - 100);
		Start.FlatAppearance.MouseDownBackColor = Color.Black;
		Start.Cursor = Cursors.Hand;

		Stop.FlatStyle = FlatStyle.Flat;
		Stop.Text = "Stop";
		Stop.BackColor = Color.FromArgb(72, 92, 116);
		Stop.ForeColor = Color.White;
		Stop.Width = 120;
		Stop.Height = 40;
		Stop.FlatAppearance.BorderSize = 0;
		Stop.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
		Stop.Location = new Point(Start.Left + Start.Width + 45, pnlContent.Height - 100);
		Stop.FlatAppearance.MouseDownBackColor = Color.Black;
		Stop.Cursor = Cursors.Hand;

		pnlOverlay.Width = this.ClientRectangle.Width - 10;
		pnlOverlay.Height = this.ClientRectangle.Height;
		// Alpha 185 gives a translucent black backdrop around the white content panel.
		pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);
		pnlOverlay.AutoScroll = true;
		pnlOverlay.AutoScrollMinSize = new Size(560, 0);
        // The percentage option starts "Selected" and the intermediate one "Unselected", so
        // percentage mode is the default. Start_Click and pb_Click read the Tag strings, not the
        // images.
        pb_percentage_position = new PictureBox();
        pb_percentage_position.Image = global::BelbeZo.Properties.Resources.option_green_selected;
        pb_percentage_position.Location = new System.Drawing.Point(lblTitle.Left + 30, lblTitle.Top + 87);
        pb_percentage_position.Name = "pb1";
        pb_percentage_position.Size = new System.Drawing.Size(26, 26);
        pb_percentage_position.TabIndex = 26;
        pb_percentage_position.TabStop = false;
        pb_percentage_position.Tag = "Selected";
        pb_percentage_position.Cursor = Cursors.Hand;
        pb_percentage_position.Click += new System.EventHandler(this.pb_Click);
        pnlContent.Controls.Add(pb_percentage_position);

        GotoPositionLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
		GotoPositionLabel.ForeColor = Color.FromArgb(0, 0, 0);
		GotoPositionLabel.Left = lblTitle.Left + 80;
		GotoPositionLabel.Top = lblTitle.Top + 90;

        pb_intermediate_position = new PictureBox();
        pb_intermediate_position.Image = global::BelbeZo.Properties.Resources.option_unselected;
        pb_intermediate_position.Location = new System.Drawing.Point(lblTitle.Left + 30, lblTitle.Top + 147);
        pb_intermediate_position.Name = "pb1";
        pb_intermediate_position.Size = new System.Drawing.Size(26, 26);
        pb_intermediate_position.TabIndex = 26;
        pb_intermediate_position.TabStop = false;
        pb_intermediate_position.Tag = "Unselected";
        pb_intermediate_position.Cursor = Cursors.Hand;
        pb_intermediate_position.Click += new System.EventHandler(this.pb_Click);
        pnlContent.Controls.Add(pb_intermediate_position);

        GotoIntermediatePositionLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
        GotoIntermediatePositionLabel.ForeColor = Color.FromArgb(0, 0, 0);
        GotoIntermediatePositionLabel.Left = lblTitle.Left + 80;
        GotoIntermediatePositionLabel.Top = lblTitle.Top + 150;

        // position textbox
        txtPosition = new BorderedTextBox(92, 40, 10);
        txtPosition.Top = this.GotoPositionLabel.Top - 10;
        txtPosition.Left = this.GotoPositionLabel.Left + 200;
        txtPosition.Width = 92;
        txtPosition.Height = 40;
        txtPosition.BringToFront();
        txtPosition.BackColor = Color.White;
        pnlContent.Controls.Add(txtPosition);
        txtPosition.BringToFront();
        // Focuses the inner text box so typing goes into the position field at once.
        this.txtPosition.textBox.Focus();
        this.txtPosition.textBox.Select();

        intermediatePositionDropdown = new CustomDropdown(this);
        // "-" does not parse as an integer, so the intermediate option sends nothing until a
        // number is picked.
        intermediatePositionDropdown.Text = "-";
        intermediatePositionDropdown.Location = new System.Drawing.Point(this.lblTitle.Left + 280,this.GotoIntermediatePositionLabel.Top-10);
        intermediatePositionDropdown.Size = new System.Drawing.Size(92, 40);
        pnlContent.Controls.Add(this.intermediatePositionDropdown);



        this.pnDropDownlList.isIntermediatePositonDropDown = true;
        this.pnDropDownlList.Visible = false;

        // Added to the form, not to pnlContent, because btnArrow_Click positions it in form client
        // coordinates.
        this.Controls.Add(pnDropDownlList);
    }
    /// <summary>
    /// Forces the other box off, then toggles the clicked one. Clicking the already selected box
    /// therefore clears both, and Start then does nothing.
    /// </summary>
    private void pb_Click(object sender, EventArgs e)
    {
        PictureBox clickedPb = sender as PictureBox;
        if(clickedPb == this.pb_intermediate_position)
        {
            this.pb_percentage_position.Image = global::BelbeZo.Properties.Resources.option_unselected;
            this.pb_percentage_position.Tag = "Unselected";
        }
        else if(clickedPb == this.pb_percentage_position)
        {
            this.pb_intermediate_position.Image = global::BelbeZo.Properties.Resources.option_unselected;
            this.pb_intermediate_position.Tag = "Unselected";
        }

        if (clickedPb.Tag.ToString() == "Unselected")
        {
            clickedPb.Image = global::BelbeZo.Properties.Resources.option_green_selected;
            clickedPb.Tag = "Selected";
        }
        else
        {
            clickedPb.Image = global::BelbeZo.Properties.Resources.option_unselected;
            clickedPb.Tag = "Unselected";
        }
    }

    /// <summary>
    /// Left empty so the form background is never painted.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
	{
		//if everything is fine then no need to paint back ground / it will reduce time
	}

	private void picClose_Click(object sender, EventArgs e)
	{
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}
	private void pnlContent_Paint(object sender, PaintEventArgs e)
	{

	}

    /// <summary>
    /// Shows the pressed arrow image while the button is held down.
    /// </summary>
    public void btnArrow_MouseDown(object sender, EventArgs e)
    {
        CustomDropdownArrow arrowButton = sender as CustomDropdownArrow;
        arrowButton.Image = global::BelbeZo.Properties.Resources.dropdown_arrowC;
    }

    /// <summary>
    /// Restores the normal arrow image when the button is released.
    /// </summary>
    public void btnArrow_MouseUp(object sender, EventArgs e)
    {
        CustomDropdownArrow arrowButton = sender as CustomDropdownArrow;
        arrowButton.Image = global::BelbeZo.Properties.Resources.dropdown_arrow;
    }

    /// <summary>
    /// Converts the arrow's location to form coordinates. The list opens below the arrow when the
    /// form height exceeds y + arrow height + list height, otherwise above it. Subtracting
    /// arrowButton.Left aligns the list with the arrow's parent: parent at x 300 and Left 60 gives
    /// point.X 360 and list X 300. A second click hides it.
    /// </summary>
    public void btnArrow_Click(object sender, EventArgs e)
    {
        CustomDropdownArrow arrowButton = sender as CustomDropdownArrow;
        pnDropDownlList.lblText = arrowButton.lblText;
        Point point = arrowButton.FindForm().PointToClient(arrowButton.Parent.PointToScreen(arrowButton.Location));
        //if dropdownlist is visible on buttom then show it as upper
        int sumOfHeight = point.Y + arrowButton.Height + pnDropDownlList.Height;
        if (this.Height > sumOfHeight)
        {
            pnDropDownlList.Location = new Point(point.X - arrowButton.Left, point.Y + arrowButton.Height);
        }
        else
        {
            pnDropDownlList.Location = new Point(point.X - arrowButton.Left, point.Y - pnDropDownlList.Height);
        }

        if (pnDropDownlList.Visible)
        {
            pnDropDownlList.Visible = false;
        }
        else
        {
            pnDropDownlList.Visible = true;
            pnDropDownlList.BringToFront();
        }
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
	{
		// components holds designer-created components such as toolTip1; the controls are released
		// by base.Dispose.
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
            this.components = new System.ComponentModel.Container();
            this.Start = new System.Windows.Forms.Button();
            this.Stop = new System.Windows.Forms.Button();
            this.GotoPositionLabel = new System.Windows.Forms.Label();
            this.GotoIntermediatePositionLabel = new System.Windows.Forms.Label();
            this.pnlOverlay = new System.Windows.Forms.Panel();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.picClose = new System.Windows.Forms.PictureBox();
            this.pnlOverlay.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // Start
            // 
            this.Start.BackColor = System.Drawing.SystemColors.Control;
            this.Start.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Start.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Start.Location = new System.Drawing.Point(122, 189);
            this.Start.Name = "Start";
            this.Start.Size = new System.Drawing.Size(95, 35);
            this.Start.TabIndex = 1;
            this.Start.Text = "Start";
            this.Start.UseVisualStyleBackColor = false;
            this.Start.Click += new System.EventHandler(this.Start_Click);
            // 
            // Stop
            // 
            this.Stop.BackColor = System.Drawing.SystemColors.Control;
            this.Stop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Stop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Stop.Location = new System.Drawing.Point(269, 189);
            this.Stop.Name = "Stop";
            this.Stop.Size = new System.Drawing.Size(95, 35);
            this.Stop.TabIndex = 2;
            this.Stop.Text = "Stop";
            this.Stop.UseVisualStyleBackColor = false;
            this.Stop.Click += new System.EventHandler(this.Stop_Click);
            // 
            // GotoPositionLabel
            // 
            this.GotoPositionLabel.AutoSize = true;
            this.GotoPositionLabel.Location = new System.Drawing.Point(144, 91);
            this.GotoPositionLabel.Name = "GotoPositionLabel";
            this.GotoPositionLabel.Size = new System.Drawing.Size(91, 13);
            this.GotoPositionLabel.TabIndex = 4;
            this.GotoPositionLabel.Text = "Go To Position(%)";
            // 
            // GotoIntermediatePositionLabel
            // 
            this.GotoIntermediatePositionLabel.AutoSize = true;
            this.GotoIntermediatePositionLabel.Location = new System.Drawing.Point(144, 149);
            this.GotoIntermediatePositionLabel.Name = "GotoIntermediatePositionLabel";
            this.GotoIntermediatePositionLabel.Size = new System.Drawing.Size(105, 13);
            this.GotoIntermediatePositionLabel.TabIndex = 4;
            this.GotoIntermediatePositionLabel.Text = "Intermediate Position";
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Controls.Add(this.pnlContent);
            this.pnlOverlay.Location = new System.Drawing.Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new System.Drawing.Size(743, 408);
            this.pnlOverlay.TabIndex = 6;
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = System.Drawing.Color.White;
            this.pnlContent.Controls.Add(this.pnlHeader);
            this.pnlContent.Controls.Add(this.GotoPositionLabel);
            this.pnlContent.Controls.Add(this.GotoIntermediatePositionLabel);
            this.pnlContent.Controls.Add(this.Start);
            this.pnlContent.Controls.Add(this.Stop);
            this.pnlContent.Location = new System.Drawing.Point(30, 20);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(479, 293);
            this.pnlContent.TabIndex = 8;
            this.pnlContent.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlContent_Paint);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(210)))), ((int)(((byte)(157)))));
            this.pnlHeader.Controls.Add(this.picClose);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(476, 81);
            this.pnlHeader.TabIndex = 9;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(123, 34);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(55, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Gateway :";
            // 
            // picClose
            // 
            this.picClose.Image = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.InitialImage = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.Location = new System.Drawing.Point(222, 24);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(32, 32);
            this.picClose.TabIndex = 2;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // MotorPosition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(932, 484);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MotorPosition";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MotorPosition";
            this.Load += new System.EventHandler(this.MotorPosition_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);

	}

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button Start;
    private System.Windows.Forms.Button Stop;
    private System.Windows.Forms.Label GotoPositionLabel;
    private System.Windows.Forms.Label GotoIntermediatePositionLabel;
    private System.Windows.Forms.Panel pnlOverlay;
    private System.Windows.Forms.Panel pnlContent;
    private System.Windows.Forms.Panel pnlHeader;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.PictureBox picClose;
    private System.Windows.Forms.ToolTip toolTip1;
    #endregion
}

}
