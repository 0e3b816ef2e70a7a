/*
 * Builds one 100-pixel row per gateway, docked to the top of its parent. Each row holds a
 * selection checkbox, IP address and version labels, and a gateway status line, plus a
 * firmware-status caption, progress bar and result label that start hidden. Ticking or clearing
 * the checkbox adds or removes this row in the batchFirmwareUpdatePopup's shared
 * selectedPanelGateways list, and the change is refused while that popup's isFirmwareUpgradeClick
 * flag is set. The popup reference must be assigned before the checkbox first changes, since the
 * handler dereferences it. updatePanleGateway refreshes the three labels from a newer gateway
 * object.
 */
using BelbeZo;
using BelbeZo.LogManager;
using BelbeZo.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;



public class panelGateway : Panel
{
    PrivateFontCollection pfc = new PrivateFontCollection();
    PrivateFontCollection pfcBold = new PrivateFontCollection(),
        pfcItalic = new PrivateFontCollection();
    public Label lblGateWayIpAddress;
    public Label lblGateWayFirmwareFilename;
    public Label lblGateWayStatus;
    public Label lblGateWayStatusValue;
    public Label lblFirmwareStatus;
    public CustomCheckBox gatewaySelectBox;
    public ProgressBar pgrUpdateProgress;
    public Label lblGateWayUpdatedStatusValue;

    public gateway gateway;

    public batchFirmwareUpdatePopup batchFirmwareUpdatePopup;
    public bool isInstallSendFromTimeout = false;
    public bool isFirmwareTransferedStatus = false;
    public bool isLoadedStatus = false;
    public bool isLoadProcessComplete = false;
    public bool isInstallCommandCalled = false;
    /// <summary>
    /// Set to the gateway's Version each time the box is checked, even when that check is then
    /// refused.
    /// </summary>
    public string oldfirmwareversion;
    public int StatusTimeout;
    public int LoadTimeout;
    public int LoadCompleteTimeout;
    //used to restart multi load if load not proper first time.
    public bool isLoadCommandSent;
    public int retryLoad;

    public bool isFirmwareTransferStarted;
    /* Added to handle firstcall to upgrade show and new install complete*/
    public bool isInstallSendFromVerCompare = false;

    public panelGateway(
        gateway g
       )
    {
        pfc.AddFontFile(Path.Combine(Application.StartupPath
        , "Karla_Regular.ttf"));
        pfcBold.AddFontFile(Path.Combine(Application.StartupPath
        , "Karla_Bold.ttf"));


        // To avoid unhandled exceptions while updating progressbar
        Control.CheckForIllegalCrossThreadCalls = false;

        gateway = g;
        // Naming the panel after its IP address lets a parent find this row with Controls.Find or
        // the Controls key indexer.
        this.Name = g.IPv4Address;
        this.Dock = DockStyle.Top;
		gatewaySelectBox = new CustomCheckBox();
        gatewaySelectBox.Text = "";
        // CustomCheckBox forces AutoSize off in its own setter and draws the square itself in
        // OnPaint.
        gatewaySelectBox.AutoSize = false;
        gatewaySelectBox.Location = new Point(30, 35);
        gatewaySelectBox.Size = new System.Drawing.Size(60, 60);
        gatewaySelectBox.Appearance = Appearance.Normal;
        gatewaySelectBox.FlatStyle = FlatStyle.Flat;
        gatewaySelectBox.CheckedChanged += gatewaySelectBox_changed;
        this.Controls.Add(gatewaySelectBox);
        lblGateWayIpAddress = new Label();
        lblGateWayIpAddress.Text = g.IPv4Address;
        lblGateWayIpAddress.Anchor = (AnchorStyles.Left);
        lblGateWayIpAddress.Width = 250;
        lblGateWayIpAddress.Height = 30;
        lblGateWayIpAddress.Top = 25;
        lblGateWayIpAddress.Left = 100;
		// Family() throws if the font file failed to load, so the font files must sit beside
		// the executable.
		lblGateWayIpAddress.Font = new Font(pfc.Family(), 18, System.Drawing.FontStyle.Regular);
		this.Controls.Add(lblGateWayIpAddress);
        lblGateWayFirmwareFilename = new Label();
        lblGateWayFirmwareFilename.Text = g.Version;
        lblGateWayFirmwareFilename.Anchor = (AnchorStyles.Left);
        lblGateWayFirmwareFilename.Width = 300;
        lblGateWayFirmwareFilename.Height = 30;
        lblGateWayFirmwareFilename.Top = 25;
        // Placed 40 pixels after the IP label: that label starts at Left 100 and is 250 wide, so
        // this one starts at 390.
        lblGateWayFirmwareFilename.Left = (lblGateWayIpAddress.Right + 40);
        lblGateWayFirmwareFilename.Font = new Font(pfc.Family(), 18, System.Drawing.FontStyle.Regular);
        this.Controls.Add(lblGateWayFirmwareFilename);



        lblGateWayStatus = new Label();
        lblGateWayStatus.Text = "Gateway Status : ";
        lblGateWayStatus.Anchor = (AnchorStyles.Left);
        lblGateWayStatus.Width = 130;
        lblGateWayStatus.Height = 30;
        // The status line sits 10 pixels below the first row: the IP label's Top 25 plus Height 30
        // gives Bottom 55, so this Top is 65.
        lblGateWayStatus.Top = lblGateWayIpAddress.Bottom + 10;
        lblGateWayStatus.Left = lblGateWayIpAddress.Left;
        lblGateWayStatus.Font = new Font(pfc.Family(), 12, System.Drawing.FontStyle.Regular);
        this.Controls.Add(lblGateWayStatus);
        lblGateWayStatusValue = new Label();
        lblGateWayStatusValue.Text = g.getStatusOfEndpoint().ToString();
        lblGateWayStatusValue.Anchor = (AnchorStyles.Left);
        lblGateWayStatusValue.Width = 160;
        lblGateWayStatusValue.Height = 30;
        lblGateWayStatusValue.Top = lblGateWayIpAddress.Bottom + 10;
        lblGateWayStatusValue.Left = lblGateWayStatus.Right;
        lblGateWayStatusValue.Font = new Font(pfcBold.Family(), 12, System.Drawing.FontStyle.Bold);
        this.Controls.Add(lblGateWayStatusValue);

        lblFirmwareStatus = new Label();
        lblFirmwareStatus.Text = "Firmware Status :";
        lblFirmwareStatus.Anchor = (AnchorStyles.Left);
        lblFirmwareStatus.Width = 150;
        lblFirmwareStatus.Height = 30;
        lblFirmwareStatus.Top = lblGateWayIpAddress.Bottom + 10;
        lblFirmwareStatus.Left = lblGateWayFirmwareFilename.Left;
        lblFirmwareStatus.Font = new Font(pfc.Family(), 12, System.Drawing.FontStyle.Regular);
        // The firmware-status caption, progress bar and result label all start hidden.
        lblFirmwareStatus.Visible = false;
        this.Controls.Add(lblFirmwareStatus);

        pgrUpdateProgress = new System.Windows.Forms.ProgressBar();
        pgrUpdateProgress.Anchor = (AnchorStyles.Left);
        // The progress bar and result label are placed after the caption: 390 + 150 + 10 = 550 for
        // the bar, then 550 + 69 + 10 = 629 for the result label.
        pgrUpdateProgress.Left = lblFirmwareStatus.Right + 10;
        pgrUpdateProgress.Top = lblFirmwareStatus.Top;
        pgrUpdateProgress.Name = "pgrUpdateProgress";
        pgrUpdateProgress.Size = new System.Drawing.Size(69, 17);
        pgrUpdateProgress.BackColor = Color.Orange;
        pgrUpdateProgress.Visible = false;
        pgrUpdateProgress.Value = 0;
        pgrUpdateProgress.Minimum = 0;
        pgrUpdateProgress.Maximum = 100;
        this.Controls.Add(pgrUpdateProgress);

        lblGateWayUpdatedStatusValue = new Label();
        lblGateWayUpdatedStatusValue.Text = "";
        lblGateWayUpdatedStatusValue.Anchor = (AnchorStyles.Left);
        lblGateWayUpdatedStatusValue.Width = 250;
        lblGateWayUpdatedStatusValue.Height = 30;
        lblGateWayUpdatedStatusValue.Top = lblFirmwareStatus.Top;
        lblGateWayUpdatedStatusValue.Left = pgrUpdateProgress.Right + 10;
        lblGateWayUpdatedStatusValue.Font = new Font(pfcBold.Family(), 12, System.Drawing.FontStyle.Bold);
        this.Controls.Add(lblGateWayUpdatedStatusValue);

        Label lblSep = new Label();
        lblSep.BackColor = Color.LightGray;
        lblSep.Height = 1;
        // A one-pixel separator at Top 99 fills the last pixel row of the 100-pixel panel height
        // set below.
        lblSep.Top = 99;
        lblSep.Left = 0;
        lblSep.Width = 920;
        this.Controls.Add(lblSep);
        this.Height = 100;
    }

    public void gatewaySelectBox_changed(object sender, EventArgs e)
    {
        CustomCheckBox chk;        

        chk = (CustomCheckBox)sender;
        var panelGateway = chk.Parent as panelGateway;
		// A caller that sets isNeedToIgnoreClickEvent before changing Checked gets that one change
		// skipped and the flag cleared, so the selection list is left untouched.
		if (chk.isNeedToIgnoreClickEvent)
		{
			chk.isNeedToIgnoreClickEvent = false;
			return;
		}
		if (chk.Checked)
        {            
			// this update the old firmaware version true
			oldfirmwareversion = gateway.Version;

            // Returning when the row is already listed keeps duplicates out of the list; the
            // nested event raised by chk.Checked = true further down also ends here.
            if (batchFirmwareUpdatePopup.selectedPanelGateways.Contains(panelGateway))
            {
                return;
            }
            if (batchFirmwareUpdatePopup.isFirmwareUpgradeClick)
            {
                Log.Instance.Logger.Info("Checkbox checked action - isFirmwareUpgradeClick=true");
                // Setting Checked to false raises CheckedChanged again; that nested call takes the
                // else branch, finds the row not listed, and only clears the select-all box.
                chk.Checked = false;
                MessageBox.Show("Please wait previous update process was not finished yet.");
                return;
            }

            batchFirmwareUpdatePopup.selectedPanelGateways.Add(panelGateway);
        }
        else
        {
			 
			if (batchFirmwareUpdatePopup.selectedPanelGateways.Contains(panelGateway))
            {
                // While an update runs, unticking is refused unless the caller set
                // isCalledAfterUpdateComplete, and the box is put back to checked before the
                // message shows.
                if (batchFirmwareUpdatePopup.isFirmwareUpgradeClick && !chk.isCalledAfterUpdateComplete)
                {
                    Log.Instance.Logger.Info("Checkbox Unchecked action - isFirmwareUpgradeClick=true" + " && box.isCalledAfterUpdateComplete" + chk.isCalledAfterUpdateComplete);
                    chk.Checked = true;
                    chk.isCalledAfterUpdateComplete = false;
                    MessageBox.Show("Please wait previous update process was not finished yet.");
                    return;
                }
                batchFirmwareUpdatePopup.selectedPanelGateways.Remove(panelGateway);               
            }
			 
			// Any uncheck, whether the row was listed or not, clears the popup's select-all box,
			// since not every row is selected any more.
			batchFirmwareUpdatePopup.unSelectSelectAllBox();
        }
    }

    /// <summary>
    /// Swaps in the new gateway object and refreshes the IP, version and status labels; the
    /// checkbox, progress bar, update labels and flags keep their current state.
    /// </summary>
    public void updatePanleGateway(gateway g)
    {
        gateway = g;
        lblGateWayIpAddress.Text = g.IPv4Address;
        lblGateWayFirmwareFilename.Text = g.Version;
        lblGateWayStatusValue.Text = g.getStatusOfEndpoint().ToString();
    }


}
