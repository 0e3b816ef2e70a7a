using System;
using System.Windows.Forms;
using System.Threading;
using log4net;
using System.Net.Sockets;

namespace BelbeZo
{
    public partial class Home : Form
    {
        /// <summary>
        /// Layout stays suspended until every control is configured, then resumes once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Home));
            this.pnlLeftMenu = new System.Windows.Forms.Panel();
            this.imgUser = new System.Windows.Forms.PictureBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnReports = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnDevices = new System.Windows.Forms.Button();
            this.pnlLogo = new System.Windows.Forms.Panel();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.pnlGroupmenu = new System.Windows.Forms.Panel();
            this.pnlDevicesContent = new System.Windows.Forms.Panel();
            this.pnlDeviceList = new System.Windows.Forms.Panel();
            this.pnlDeviceListHeader = new System.Windows.Forms.Panel();
            this.btnHeaderHelp = new System.Windows.Forms.Button();
            this.lblHeaderControl = new System.Windows.Forms.Label();
            this.lblHeaderIP = new System.Windows.Forms.Label();
            this.pnlDeviceSearch = new System.Windows.Forms.Panel();
            this.lblDeviceCount = new System.Windows.Forms.Label();
            this.btnAdvancedSearch = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.pbSearchHighlight = new System.Windows.Forms.PictureBox();
            this.pnlSettingsContent = new System.Windows.Forms.Panel();
            this.lblBatchFirmwareUpdate = new System.Windows.Forms.Label();
            this.btnBatchFirmwareUpdate = new System.Windows.Forms.Button();
            this.pnlSettings2 = new System.Windows.Forms.Panel();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.lblEnable__DebugWindow = new System.Windows.Forms.Label();
            this.lblDisable__DebugWindow = new System.Windows.Forms.Label();
            this.btnEnableDisable_DebugWindow = new JCS.ToggleSwitch();
            this.lblComputerIP = new System.Windows.Forms.Label();
            this.btnEnableDisable_60 = new JCS.ToggleSwitch();
            this.lblDisable_60 = new System.Windows.Forms.Label();
            this.lblEnable_60 = new System.Windows.Forms.Label();
            this.btnSaveSettings = new System.Windows.Forms.Button();
            this.btnChangeComputeriP = new System.Windows.Forms.Button();
            this.lblSettings_60 = new System.Windows.Forms.Label();
            this.lblSettings_LLDP = new System.Windows.Forms.Label();
            this.lblSettings_IP = new System.Windows.Forms.Label();
            this.btnEnableDisable__Multicast = new JCS.ToggleSwitch();
            this.lblSettings_DebugWindow = new System.Windows.Forms.Label();
            this.lblDisable__Multicast = new System.Windows.Forms.Label();
            this.lblEnable__Multicast = new System.Windows.Forms.Label();
            this.lblSettings_Multicast = new System.Windows.Forms.Label();
            this.pnlSettingsHeader = new System.Windows.Forms.Panel();
            this.lblSettingsHeader = new System.Windows.Forms.Label();
            this.btnAppClose = new System.Windows.Forms.Button();
            this.btnAppMinimize = new System.Windows.Forms.Button();
            this.lblAppTitle = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnAppMaximize = new System.Windows.Forms.Button();
            this.tmrResetCheck = new System.Windows.Forms.Timer(this.components);
            this.pnlLeftMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgUser)).BeginInit();
            this.pnlLogo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.pnlDevicesContent.SuspendLayout();
            this.pnlDeviceListHeader.SuspendLayout();
            this.pnlDeviceSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchHighlight)).BeginInit();
            this.pnlSettingsContent.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.pnlSettingsHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLeftMenu
            // 
            this.pnlLeftMenu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlLeftMenu.Controls.Add(this.imgUser);
            this.pnlLeftMenu.Controls.Add(this.btnHelp);
            this.pnlLeftMenu.Controls.Add(this.btnReports);
            this.pnlLeftMenu.Controls.Add(this.btnSettings);
            this.pnlLeftMenu.Controls.Add(this.btnDevices);
            this.pnlLeftMenu.Controls.Add(this.pnlLogo);
            this.pnlLeftMenu.Location = new System.Drawing.Point(0, 0);
            this.pnlLeftMenu.Name = "pnlLeftMenu";
            this.pnlLeftMenu.Size = new System.Drawing.Size(52, 372);
            this.pnlLeftMenu.TabIndex = 0;
            // 
            // imgUser
            // 
            this.imgUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imgUser.Image = global::BelbeZo.Properties.Resources.profile;
            this.imgUser.Location = new System.Drawing.Point(8, 295);
            this.imgUser.Name = "imgUser";
            this.imgUser.Size = new System.Drawing.Size(36, 50);
            this.imgUser.TabIndex = 5;
            this.imgUser.TabStop = false;
            this.imgUser.Visible = false;
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = System.Drawing.Color.Transparent;
            this.btnHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHelp.FlatAppearance.BorderSize = 0;
            this.btnHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHelp.Image = global::BelbeZo.Properties.Resources.mnuhelp;
            this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnHelp.Location = new System.Drawing.Point(8, 156);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.btnHelp.Size = new System.Drawing.Size(26, 21);
            this.btnHelp.TabIndex = 4;
            this.btnHelp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnHelp.UseVisualStyleBackColor = false;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnReports
            // 
            this.btnReports.BackColor = System.Drawing.Color.Transparent;
            this.btnReports.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnReports.FlatAppearance.BorderSize = 0;
            this.btnReports.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnReports.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnReports.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReports.Image = global::BelbeZo.Properties.Resources.mnureport;
            this.btnReports.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnReports.Location = new System.Drawing.Point(8, 117);
            this.btnReports.Name = "btnReports";
            this.btnReports.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.btnReports.Size = new System.Drawing.Size(26, 21);
            this.btnReports.TabIndex = 3;
            this.btnReports.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnReports.UseVisualStyleBackColor = false;
            this.btnReports.Click += new System.EventHandler(this.btnReports_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.BackColor = System.Drawing.Color.Transparent;
            this.btnSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSettings.FlatAppearance.BorderSize = 0;
            this.btnSettings.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSettings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSettings.Image = global::BelbeZo.Properties.Resources.mnusettings;
            this.btnSettings.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnSettings.Location = new System.Drawing.Point(8, Home.LEFT_MENU_BTN_WIDTH);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.btnSettings.Size = new System.Drawing.Size(26, 21);
            this.btnSettings.TabIndex = 2;
            this.btnSettings.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSettings.UseVisualStyleBackColor = false;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnDevices
            // 
            this.btnDevices.BackColor = System.Drawing.Color.Transparent;
            this.btnDevices.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDevices.FlatAppearance.BorderSize = 0;
            this.btnDevices.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDevices.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDevices.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDevices.Image = global::BelbeZo.Properties.Resources.mnudevice1;
            this.btnDevices.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDevices.Location = new System.Drawing.Point(8, 63);
            this.btnDevices.Name = "btnDevices";
            this.btnDevices.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.btnDevices.Size = new System.Drawing.Size(26, 21);
            this.btnDevices.TabIndex = 1;
            this.btnDevices.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnDevices.UseVisualStyleBackColor = false;
            this.btnDevices.Click += new System.EventHandler(this.btnDevices_Click);
            // 
            // pnlLogo
            // 
            this.pnlLogo.Controls.Add(this.imgLogo);
            this.pnlLogo.Location = new System.Drawing.Point(4, 15);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Size = new System.Drawing.Size(40, 43);
            this.pnlLogo.TabIndex = 0;
            // 
            // imgLogo
            // 
            this.imgLogo.Image = global::BelbeZo.Properties.Resources.logo_sydera2;
            this.imgLogo.Location = new System.Drawing.Point(4, 3);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new System.Drawing.Size(15, 37);
            this.imgLogo.TabIndex = 0;
            this.imgLogo.TabStop = false;
            // 
            // pnlGroupmenu
            // 
            this.pnlGroupmenu.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pnlGroupmenu.BackColor = System.Drawing.Color.White;
            this.pnlGroupmenu.Location = new System.Drawing.Point(0, 0);
            this.pnlGroupmenu.Name = "pnlGroupmenu";
            this.pnlGroupmenu.Size = new System.Drawing.Size(700, 575);
            this.pnlGroupmenu.TabIndex = 0;
            // 
            // pnlDevicesContent
            // 
            this.pnlDevicesContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDevicesContent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlDevicesContent.BackColor = System.Drawing.Color.White;
            this.pnlDevicesContent.Controls.Add(this.pnlDeviceList);
            this.pnlDevicesContent.Controls.Add(this.pnlDeviceListHeader);
            this.pnlDevicesContent.Controls.Add(this.pnlDeviceSearch);
            this.pnlDevicesContent.Location = new System.Drawing.Point(52, 63);
            this.pnlDevicesContent.Name = "pnlDevicesContent";
            this.pnlDevicesContent.Size = new System.Drawing.Size(561, 309);
            this.pnlDevicesContent.TabIndex = 1;
            // 
            // pnlDeviceList
            // 
            this.pnlDeviceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDeviceList.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlDeviceList.BackColor = System.Drawing.Color.White;
            this.pnlDeviceList.Location = new System.Drawing.Point(50, 153);
            this.pnlDeviceList.Name = "pnlDeviceList";
            this.pnlDeviceList.Size = new System.Drawing.Size(455, 153);
            this.pnlDeviceList.TabIndex = 5;
            // 
            // pnlDeviceListHeader
            // 
            this.pnlDeviceListHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDeviceListHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlDeviceListHeader.BackColor = System.Drawing.Color.White;
            this.pnlDeviceListHeader.Controls.Add(this.btnHeaderHelp);
            this.pnlDeviceListHeader.Controls.Add(this.lblHeaderControl);
            this.pnlDeviceListHeader.Controls.Add(this.lblHeaderIP);
            this.pnlDeviceListHeader.Location = new System.Drawing.Point(0, Home.LEFT_MENU_BTN_WIDTH);
            this.pnlDeviceListHeader.Name = "pnlDeviceListHeader";
            this.pnlDeviceListHeader.Size = new System.Drawing.Size(560, 63);
            this.pnlDeviceListHeader.TabIndex = 4;
            // 
            // btnHeaderHelp
            // 
            this.btnHeaderHelp.FlatAppearance.BorderSize = 0;
            this.btnHeaderHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnHeaderHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnHeaderHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHeaderHelp.Image = global::BelbeZo.Properties.Resources.help;
            this.btnHeaderHelp.Location = new System.Drawing.Point(202, 20);
            this.btnHeaderHelp.Margin = new System.Windows.Forms.Padding(0);
            this.btnHeaderHelp.Name = "btnHeaderHelp";
            this.btnHeaderHelp.Size = new System.Drawing.Size(26, 26);
            this.btnHeaderHelp.TabIndex = 2;
            this.btnHeaderHelp.UseVisualStyleBackColor = true;
            this.btnHeaderHelp.Visible = false;
            // 
            // lblHeaderControl
            // 
            this.lblHeaderControl.AutoSize = true;
            this.lblHeaderControl.Location = new System.Drawing.Point(128, 27);
            this.lblHeaderControl.Name = "lblHeaderControl";
            this.lblHeaderControl.Size = new System.Drawing.Size(40, 13);
            this.lblHeaderControl.TabIndex = 1;
            this.lblHeaderControl.Text = "Control";
            // 
            // lblHeaderIP
            // 
            this.lblHeaderIP.AutoSize = true;
            this.lblHeaderIP.Location = new System.Drawing.Point(22, 27);
            this.lblHeaderIP.Name = "lblHeaderIP";
            this.lblHeaderIP.Size = new System.Drawing.Size(58, 13);
            this.lblHeaderIP.TabIndex = 0;
            this.lblHeaderIP.Text = "IP Address";
            // 
            // pnlDeviceSearch
            // 
            this.pnlDeviceSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDeviceSearch.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlDeviceSearch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(244)))), ((int)(((byte)(246)))));
            this.pnlDeviceSearch.Controls.Add(this.lblDeviceCount);
            this.pnlDeviceSearch.Controls.Add(this.btnAdvancedSearch);
            this.pnlDeviceSearch.Controls.Add(this.label2);
            this.pnlDeviceSearch.Controls.Add(this.label1);
            this.pnlDeviceSearch.Controls.Add(this.btnSearch);
            this.pnlDeviceSearch.Controls.Add(this.pbSearchHighlight);
            this.pnlDeviceSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlDeviceSearch.Name = "pnlDeviceSearch";
            this.pnlDeviceSearch.Size = new System.Drawing.Size(561, 70);
            this.pnlDeviceSearch.TabIndex = 3;
            // 
            // lblDeviceCount
            // 
            this.lblDeviceCount.AutoSize = true;
            this.lblDeviceCount.Location = new System.Drawing.Point(4, 27);
            this.lblDeviceCount.Name = "lblDeviceCount";
            this.lblDeviceCount.Size = new System.Drawing.Size(35, 13);
            this.lblDeviceCount.TabIndex = 6;
            this.lblDeviceCount.Text = "label3";
            // 
            // btnAdvancedSearch
            // 
            this.btnAdvancedSearch.FlatAppearance.BorderSize = 0;
            this.btnAdvancedSearch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnAdvancedSearch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnAdvancedSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdvancedSearch.Location = new System.Drawing.Point(180, 26);
            this.btnAdvancedSearch.Name = "btnAdvancedSearch";
            this.btnAdvancedSearch.Size = new System.Drawing.Size(75, 23);
            this.btnAdvancedSearch.TabIndex = 5;
            this.btnAdvancedSearch.Text = "Advanced Search";
            this.btnAdvancedSearch.UseVisualStyleBackColor = true;
            this.btnAdvancedSearch.Click += new System.EventHandler(this.btnAdvancedSearch_Click);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Silver;
            this.label2.Location = new System.Drawing.Point(319, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(1, 38);
            this.label2.TabIndex = 2;
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Silver;
            this.label1.Location = new System.Drawing.Point(130, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1, 38);
            this.label1.TabIndex = 1;
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.Transparent;
            this.btnSearch.FlatAppearance.BorderSize = 0;
            this.btnSearch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSearch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearch.Image = global::BelbeZo.Properties.Resources.searchN;
            this.btnSearch.Location = new System.Drawing.Point(42, 27);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(16, 17);
            this.btnSearch.TabIndex = 0;
            this.btnSearch.UseVisualStyleBackColor = false;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // pbSearchHighlight
            // 
            this.pbSearchHighlight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(244)))), ((int)(((byte)(246)))));
            this.pbSearchHighlight.Image = global::BelbeZo.Properties.Resources.searchHighlight;
            this.pbSearchHighlight.Location = new System.Drawing.Point(21, 3);
            this.pbSearchHighlight.Name = "pbSearchHighlight";
            this.pbSearchHighlight.Size = new System.Drawing.Size(93, 70);
            this.pbSearchHighlight.TabIndex = 4;
            this.pbSearchHighlight.TabStop = false;
            this.pbSearchHighlight.Visible = false;
            // 
            // pnlSettingsContent
            // 
            this.pnlSettingsContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSettingsContent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlSettingsContent.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.pnlSettingsContent.Controls.Add(this.lblBatchFirmwareUpdate);
            this.pnlSettingsContent.Controls.Add(this.btnBatchFirmwareUpdate);
            this.pnlSettingsContent.Controls.Add(this.pnlSettings2);
            this.pnlSettingsContent.Controls.Add(this.pnlSettings);
            this.pnlSettingsContent.Controls.Add(this.pnlSettingsHeader);
            this.pnlSettingsContent.Location = new System.Drawing.Point(52, 156);
            this.pnlSettingsContent.Name = "pnlSettingsContent";
            this.pnlSettingsContent.Size = new System.Drawing.Size(560, 216);
            this.pnlSettingsContent.TabIndex = 2;
            // 
            // lblBatchFirmwareUpdate
            // 
            this.lblBatchFirmwareUpdate.AutoSize = true;
            this.lblBatchFirmwareUpdate.Location = new System.Drawing.Point(199, 8);
            this.lblBatchFirmwareUpdate.Name = "lblBatchFirmwareUpdate";
            this.lblBatchFirmwareUpdate.Size = new System.Drawing.Size(35, 13);
            this.lblBatchFirmwareUpdate.TabIndex = 8;
            this.lblBatchFirmwareUpdate.Text = "label2";
            // 
            // btnBatchFirmwareUpdate
            // 
            this.btnBatchFirmwareUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBatchFirmwareUpdate.ForeColor = System.Drawing.Color.White;
            this.btnBatchFirmwareUpdate.Location = new System.Drawing.Point(233, 99);
            this.btnBatchFirmwareUpdate.Name = "btnBatchFirmwareUpdate";
            this.btnBatchFirmwareUpdate.Size = new System.Drawing.Size(32, 23);
            this.btnBatchFirmwareUpdate.TabIndex = 6;
            this.btnBatchFirmwareUpdate.Text = "button1";
            this.btnBatchFirmwareUpdate.UseVisualStyleBackColor = true;
            this.btnBatchFirmwareUpdate.Click += new System.EventHandler(this.btnBatchFirmwareUpdate_Click);
            // 
            // pnlSettings2
            // 
            this.pnlSettings2.Location = new System.Drawing.Point(243, 8);
            this.pnlSettings2.Name = "pnlSettings2";
            this.pnlSettings2.Size = new System.Drawing.Size(46, 93);
            this.pnlSettings2.TabIndex = 7;
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.lblEnable__DebugWindow);
            this.pnlSettings.Controls.Add(this.lblDisable__DebugWindow);
            this.pnlSettings.Controls.Add(this.btnEnableDisable_DebugWindow);
            this.pnlSettings.Controls.Add(this.lblComputerIP);
            this.pnlSettings.Controls.Add(this.btnEnableDisable_60);
            this.pnlSettings.Controls.Add(this.lblDisable_60);
            this.pnlSettings.Controls.Add(this.lblEnable_60);
            this.pnlSettings.Controls.Add(this.btnSaveSettings);
            this.pnlSettings.Controls.Add(this.btnChangeComputeriP);
            this.pnlSettings.Controls.Add(this.lblSettings_60);
            this.pnlSettings.Controls.Add(this.lblSettings_LLDP);
            this.pnlSettings.Controls.Add(this.lblSettings_IP);
            this.pnlSettings.Controls.Add(this.btnEnableDisable__Multicast);
            this.pnlSettings.Controls.Add(this.lblSettings_DebugWindow);
            this.pnlSettings.Controls.Add(this.lblDisable__Multicast);
            this.pnlSettings.Controls.Add(this.lblEnable__Multicast);
            this.pnlSettings.Controls.Add(this.lblSettings_Multicast);
            this.pnlSettings.ForeColor = System.Drawing.Color.White;
            this.pnlSettings.Location = new System.Drawing.Point(17, 26);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(210, 96);
            this.pnlSettings.TabIndex = 1;
            // 
            // lblEnable__DebugWindow
            // 
            this.lblEnable__DebugWindow.AutoSize = true;
            this.lblEnable__DebugWindow.Location = new System.Drawing.Point(113, 50);
            this.lblEnable__DebugWindow.Name = "lblEnable__DebugWindow";
            this.lblEnable__DebugWindow.Size = new System.Drawing.Size(0, 13);
            this.lblEnable__DebugWindow.TabIndex = 11;
            // 
            // lblDisable__DebugWindow
            // 
            this.lblDisable__DebugWindow.AutoSize = true;
            this.lblDisable__DebugWindow.Location = new System.Drawing.Point(105, 42);
            this.lblDisable__DebugWindow.Name = "lblDisable__DebugWindow";
            this.lblDisable__DebugWindow.Size = new System.Drawing.Size(0, 13);
            this.lblDisable__DebugWindow.TabIndex = 10;
            // 
            // btnEnableDisable_DebugWindow
            // 
            this.btnEnableDisable_DebugWindow.Location = new System.Drawing.Point(83, 39);
            this.btnEnableDisable_DebugWindow.Name = "btnEnableDisable_DebugWindow";
            this.btnEnableDisable_DebugWindow.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable_DebugWindow.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable_DebugWindow.Size = new System.Drawing.Size(44, 18);
            this.btnEnableDisable_DebugWindow.Style = JCS.ToggleSwitch.ToggleSwitchStyle.BrushedMetal;
            this.btnEnableDisable_DebugWindow.TabIndex = 9;
            // 
            // lblComputerIP
            // 
            this.lblComputerIP.AutoSize = true;
            this.lblComputerIP.Location = new System.Drawing.Point(42, 38);
            this.lblComputerIP.Name = "lblComputerIP";
            this.lblComputerIP.Size = new System.Drawing.Size(35, 13);
            this.lblComputerIP.TabIndex = 8;
            this.lblComputerIP.Text = "label3";
            // 
            // btnEnableDisable_60
            // 
            this.btnEnableDisable_60.Location = new System.Drawing.Point(70, 17);
            this.btnEnableDisable_60.Name = "btnEnableDisable_60";
            this.btnEnableDisable_60.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable_60.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable_60.Size = new System.Drawing.Size(44, 18);
            this.btnEnableDisable_60.Style = JCS.ToggleSwitch.ToggleSwitchStyle.BrushedMetal;
            this.btnEnableDisable_60.TabIndex = 4;
            // 
            // lblDisable_60
            // 
            this.lblDisable_60.AutoSize = true;
            this.lblDisable_60.Location = new System.Drawing.Point(39, 62);
            this.lblDisable_60.Name = "lblDisable_60";
            this.lblDisable_60.Size = new System.Drawing.Size(35, 13);
            this.lblDisable_60.TabIndex = 7;
            this.lblDisable_60.Text = "label2";
            // 
            // lblEnable_60
            // 
            this.lblEnable_60.AutoSize = true;
            this.lblEnable_60.Location = new System.Drawing.Point(6, 48);
            this.lblEnable_60.Name = "lblEnable_60";
            this.lblEnable_60.Size = new System.Drawing.Size(0, 13);
            this.lblEnable_60.TabIndex = 6;
            // 
            // btnSaveSettings
            // 
            this.btnSaveSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveSettings.Location = new System.Drawing.Point(110, 50);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new System.Drawing.Size(32, 23);
            this.btnSaveSettings.TabIndex = 5;
            this.btnSaveSettings.Text = "button1";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
            // 
            // btnChangeComputeriP
            // 
            this.btnChangeComputeriP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnChangeComputeriP.Location = new System.Drawing.Point(110, 50);
            this.btnChangeComputeriP.Name = "btnChangeComputeriP";
            this.btnChangeComputeriP.Size = new System.Drawing.Size(32, 23);
            this.btnChangeComputeriP.TabIndex = 5;
            this.btnChangeComputeriP.Text = "button1";
            this.btnChangeComputeriP.UseVisualStyleBackColor = true;
            this.btnChangeComputeriP.Click += new System.EventHandler(this.btnChangeComputerIp_Click);
            // 
            // lblSettings_60
            // 
            this.lblSettings_60.AutoSize = true;
            this.lblSettings_60.Location = new System.Drawing.Point(110, 4);
            this.lblSettings_60.Name = "lblSettings_60";
            this.lblSettings_60.Size = new System.Drawing.Size(35, 13);
            this.lblSettings_60.TabIndex = 2;
            this.lblSettings_60.Text = "label3";
            // 
            // lblSettings_LLDP
            // 
            this.lblSettings_LLDP.AutoSize = true;
            this.lblSettings_LLDP.Location = new System.Drawing.Point(39, 4);
            this.lblSettings_LLDP.Name = "lblSettings_LLDP";
            this.lblSettings_LLDP.Size = new System.Drawing.Size(35, 13);
            this.lblSettings_LLDP.TabIndex = 1;
            this.lblSettings_LLDP.Text = "label2";
            // 
            // lblSettings_IP
            // 
            this.lblSettings_IP.AutoSize = true;
            this.lblSettings_IP.Location = new System.Drawing.Point(9, 39);
            this.lblSettings_IP.Name = "lblSettings_IP";
            this.lblSettings_IP.Size = new System.Drawing.Size(35, 13);
            this.lblSettings_IP.TabIndex = 0;
            this.lblSettings_IP.Text = "label1";
            // 
            // btnEnableDisable__Multicast
            // 
            this.btnEnableDisable__Multicast.Location = new System.Drawing.Point(0, 0);
            this.btnEnableDisable__Multicast.Name = "btnEnableDisable__Multicast";
            this.btnEnableDisable__Multicast.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable__Multicast.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnableDisable__Multicast.Size = new System.Drawing.Size(44, 18);
            this.btnEnableDisable__Multicast.Style = JCS.ToggleSwitch.ToggleSwitchStyle.BrushedMetal;
            this.btnEnableDisable__Multicast.TabIndex = 4;
            // 
            // lblSettings_DebugWindow
            // 
            this.lblSettings_DebugWindow.AutoSize = true;
            this.lblSettings_DebugWindow.Location = new System.Drawing.Point(172, 60);
            this.lblSettings_DebugWindow.Name = "lblSettings_DebugWindow";
            this.lblSettings_DebugWindow.Size = new System.Drawing.Size(35, 13);
            this.lblSettings_DebugWindow.TabIndex = 7;
            this.lblSettings_DebugWindow.Text = "label2";
            // 
            // lblDisable__Multicast
            // 
            this.lblDisable__Multicast.AutoSize = true;
            this.lblDisable__Multicast.Location = new System.Drawing.Point(172, 25);
            this.lblDisable__Multicast.Name = "lblDisable__Multicast";
            this.lblDisable__Multicast.Size = new System.Drawing.Size(35, 13);
            this.lblDisable__Multicast.TabIndex = 7;
            this.lblDisable__Multicast.Text = "label2";
            // 
            // lblEnable__Multicast
            // 
            this.lblEnable__Multicast.AutoSize = true;
            this.lblEnable__Multicast.Location = new System.Drawing.Point(6, 48);
            this.lblEnable__Multicast.Name = "lblEnable__Multicast";
            this.lblEnable__Multicast.Size = new System.Drawing.Size(0, 13);
            this.lblEnable__Multicast.TabIndex = 6;
            // 
            // lblSettings_Multicast
            // 
            this.lblSettings_Multicast.AutoSize = true;
            this.lblSettings_Multicast.Location = new System.Drawing.Point(110, 4);
            this.lblSettings_Multicast.Name = "lblSettings_Multicast";
            this.lblSettings_Multicast.Size = new System.Drawing.Size(35, 13);
            this.lblSettings_Multicast.TabIndex = 2;
            this.lblSettings_Multicast.Text = "label3";
            // 
            // pnlSettingsHeader
            // 
            this.pnlSettingsHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSettingsHeader.Controls.Add(this.lblSettingsHeader);
            this.pnlSettingsHeader.Location = new System.Drawing.Point(4, 3);
            this.pnlSettingsHeader.Name = "pnlSettingsHeader";
            this.pnlSettingsHeader.Size = new System.Drawing.Size(337, 18);
            this.pnlSettingsHeader.TabIndex = 0;
            // 
            // lblSettingsHeader
            // 
            this.lblSettingsHeader.AutoSize = true;
            this.lblSettingsHeader.Location = new System.Drawing.Point(4, 5);
            this.lblSettingsHeader.Name = "lblSettingsHeader";
            this.lblSettingsHeader.Size = new System.Drawing.Size(0, 13);
            this.lblSettingsHeader.TabIndex = 0;
            // 
            // btnAppClose
            // 
            this.btnAppClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAppClose.FlatAppearance.BorderSize = 0;
            this.btnAppClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAppClose.Location = new System.Drawing.Point(285, 12);
            this.btnAppClose.Margin = new System.Windows.Forms.Padding(0);
            this.btnAppClose.Name = "btnAppClose";
            this.btnAppClose.Size = new System.Drawing.Size(23, 23);
            this.btnAppClose.TabIndex = 6;
            this.btnAppClose.UseVisualStyleBackColor = true;
            this.btnAppClose.Click += new System.EventHandler(this.btnAppClose_Click);
            // 
            // btnAppMinimize
            // 
            this.btnAppMinimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAppMinimize.FlatAppearance.BorderSize = 0;
            this.btnAppMinimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAppMinimize.Location = new System.Drawing.Point(246, 12);
            this.btnAppMinimize.Margin = new System.Windows.Forms.Padding(0);
            this.btnAppMinimize.Name = "btnAppMinimize";
            this.btnAppMinimize.Size = new System.Drawing.Size(33, 23);
            this.btnAppMinimize.TabIndex = 5;
            this.btnAppMinimize.UseVisualStyleBackColor = true;
            this.btnAppMinimize.Click += new System.EventHandler(this.btnAppMinimize_Click);
            // 
            // lblAppTitle
            // 
            this.lblAppTitle.AutoSize = true;
            this.lblAppTitle.Location = new System.Drawing.Point(181, 18);
            this.lblAppTitle.Name = "lblAppTitle";
            this.lblAppTitle.Size = new System.Drawing.Size(35, 13);
            this.lblAppTitle.TabIndex = 7;
            this.lblAppTitle.Text = "label3";
            // 
            // toolTip1
            // 
            this.toolTip1.BackColor = System.Drawing.Color.DimGray;
            this.toolTip1.ForeColor = System.Drawing.Color.White;
            // 
            // btnAppMaximize
            // 
            this.btnAppMaximize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAppMaximize.FlatAppearance.BorderSize = 0;
            this.btnAppMaximize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAppMaximize.Location = new System.Drawing.Point(213, 31);
            this.btnAppMaximize.Margin = new System.Windows.Forms.Padding(0);
            this.btnAppMaximize.Name = "btnAppMaximize";
            this.btnAppMaximize.Size = new System.Drawing.Size(33, 23);
            this.btnAppMaximize.TabIndex = 5;
            this.btnAppMaximize.UseVisualStyleBackColor = true;
            this.btnAppMaximize.Click += new System.EventHandler(this.btnAppMaximize_Click);
            // 
            // tmrResetCheck
            // 
            this.tmrResetCheck.Interval = 300;
            this.tmrResetCheck.Tick += new System.EventHandler(this.tmrResetCheck_Tick);
            // 
            // Home
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(613, 371);
            this.Controls.Add(this.lblAppTitle);
            this.Controls.Add(this.btnAppClose);
            this.Controls.Add(this.btnAppMaximize);
            this.Controls.Add(this.btnAppMinimize);
            this.Controls.Add(this.pnlLeftMenu);
            this.Controls.Add(this.pnlSettingsContent);
            this.Controls.Add(this.pnlDevicesContent);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Home";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "CalmeVex Gateway Application";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Home_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.pnlLeftMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgUser)).EndInit();
            this.pnlLogo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.pnlDevicesContent.ResumeLayout(false);
            this.pnlDeviceListHeader.ResumeLayout(false);
            this.pnlDeviceListHeader.PerformLayout();
            this.pnlDeviceSearch.ResumeLayout(false);
            this.pnlDeviceSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchHighlight)).EndInit();
            this.pnlSettingsContent.ResumeLayout(false);
            this.pnlSettingsContent.PerformLayout();
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.pnlSettingsHeader.ResumeLayout(false);
            this.pnlSettingsHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
