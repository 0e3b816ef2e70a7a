/*
 * Part of the Home form that places the sort dropdown next to its arrow button, polls gateway
 * reset progress until every gateway reports completion, sizes content panels and scroll bars for
 * the Devices and Settings screens, and releases the form's components. The reset timer writes
 * CompletedCount, which GetCurrentUpdateStatus reads to build its progress text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using CsvHelper;

namespace BelbeZo
{
    public partial class Home : Form
    {

        public void btnSortArrow_Click(System.Object sender, System.EventArgs e)
        {
            // Any sender that is not a CustomDropdownArrow gives null here, and the next line then
            // throws.
            CustomDropdownArrow btn = sender as CustomDropdownArrow;

            pnSortDropDownlList.lblText = btn.lblText;

            // The button's location is relative to its parent, so it is converted to screen and
            // then to form-client coordinates, which accounts for nested containers.
            Point p = btn.FindForm().PointToClient(btn.Parent.PointToScreen(btn.Location));


            // tmp is where the panel's bottom edge would sit if placed below the button; for
            // example 500 + 30 + 200 = 730 on a 700-high form puts the panel above, at Y 300.
            int tmp = p.Y + btn.Height + pnSortDropDownlList.Height;
            if (this.Height > tmp)
            {
                pnSortDropDownlList.Location = new Point(p.X - btn.Left, p.Y + btn.Height);
            }
            else
            {
                pnSortDropDownlList.Location = new Point(p.X - btn.Left, p.Y - pnSortDropDownlList.Height);
            }

            // Each click toggles the panel; BringToFront makes it draw over sibling controls when
            // shown.
            if (pnSortDropDownlList.Visible)
            {
                pnSortDropDownlList.Visible = false;
            }
            else
            {
                pnSortDropDownlList.Visible = true;
                pnSortDropDownlList.BringToFront();
            }

        }

        /// <summary>
        /// A gateway counts as finished only when isRestCommandSend equals 1. With an empty list
        /// allCompleted stays true, so the timer stops at once and the count is 0.
        /// </summary>
        private void tmrResetCheck_Tick(object sender, EventArgs e)
        {
            var allCompleted = true;
            var completedCount = 0;
            List<gateway> GatewayList = GwManager.getGatewayList();

            // Every finished gateway is counted, wherever it stands in the list.
            foreach (var gw in GatewayList)
            {
                if (gw.isRestCommandSend != 1)
                {
                    allCompleted = false;
                    continue;
                }

                completedCount++;
            }

            if (allCompleted)
            {
                tmrResetCheck.Enabled = false;
                loadingPopup.Close();

                // Setting the flags to -1 moves every gateway off the finished value, so a later
                // check does not count them as already done.
                foreach (var gw in GatewayList)
                {
                    gw.isRestCommandSend = -1;
                }
            }

            CompletedCount = completedCount;
        }

        public string GetCurrentUpdateStatus()
        {
            // With two of five gateways finished this gives "Updating Gateways 2 of 5".
            return "Updating Gateways " + CompletedCount + " of " + GwManager.getGatewayList().Count;
        }

        private void setScroll()
        {
            int contentWidth = this.Width - LEFT_MENU_WIDTH;
            // On Devices, bScroll chooses the threshold: below 950 wide with bScroll off, the
            // minimum scroll size is 900 wide; below 1350 with bScroll on, content is fixed at
            // 1160 wide inside a 1350 scroll area. Otherwise content fills the width and
            // auto-scroll ends off.
            if (currentScreen == SCREEN.Devices)
            {
                int contentHeight = this.Height - 40;
                if (this.Width < 950 & !bScroll)
                {
                    //Set the size and turn scroll on
                    this.AutoScrollMinSize = new Size(900, contentHeight);
                    this.AutoScroll = true;
                    this.AutoScroll = false;
                    this.VerticalScroll.Enabled = false;
                    this.VerticalScroll.Visible = false;
                    this.AutoScroll = true;
                }
                else if (this.Width < 1350 & bScroll)
                {
                    pnlDevicesContent.Size = new Size(1160, contentHeight);
                    this.AutoScrollMinSize = new Size(1350, contentHeight);
                    this.AutoScroll = false;
                    this.VerticalScroll.Enabled = false;
                    this.VerticalScroll.Visible = false;
                    this.AutoScroll = true;
                }
                else {
                    pnlDevicesContent.Size = new Size(contentWidth, contentHeight);
                    this.AutoScroll = true;
                    this.VerticalScroll.Enabled = false;
                    this.VerticalScroll.Visible = false;
                    this.AutoScroll = false;
                }
            }
            else if (currentScreen == SCREEN.Settings)
            {
                // Settings keeps a 1140 by 710 minimum; for example a 600-high form clamps height
                // to 710 and shows the vertical bar, while the width is clamped only when the
                // width left after the menu is below 1140.
                int contentHeight = this.Height;
                const int min_content_width = 1140;
                const int min_content_height = 710;
                if (this.Width < min_content_width || this.Height < min_content_height)
                {
                    this.AutoScroll = false;
                    if (contentWidth < min_content_width)
                        contentWidth = min_content_width;

                    if (contentHeight < min_content_height)
                    {
                        contentHeight = min_content_height;
                        this.VerticalScroll.Enabled = true;
                        this.VerticalScroll.Visible = true;
                    } else {
                        this.AutoScrollMinSize = new Size(0, 0);
                        this.VerticalScroll.Enabled = false;
                        this.VerticalScroll.Visible = false;
                    }

                    pnlSettingsContent.Size = new Size(contentWidth, contentHeight);
                    this.AutoScrollMinSize = new Size(contentWidth, contentHeight);

                    this.AutoScroll = true;          
                } else {
                    pnlSettingsContent.Size = new Size(contentWidth, contentHeight);
                    this.AutoScroll = false;
                    this.VerticalScroll.Enabled = false;
                    this.VerticalScroll.Visible = false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container only on an explicit dispose, before the base Form
            // cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
