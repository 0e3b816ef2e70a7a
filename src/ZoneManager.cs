/*
 * Keeps the zones, unique by name, and answers queries across them: lookup by name, occupancy
 * percentage, total power and counts. A background thread started by startThread calls
 * processCommands on each zone every 20 ms until stopThreads or Terminate. A list-view click
 * handler selects the active zone from the clicked item's text.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelbeZo
{
    public class ZoneManager
    {
        /// <summary>
        /// Static, so it is shared by every ZoneManager; each constructor replaces it with a new
        /// empty set, dropping the zones of earlier instances.
        /// </summary>
        private static HashSet<Zone> ZoneSet;
        private Zone ActiveZone;
        private volatile bool threadStarted;
        private System.Threading.Thread zoneManagerThread;

        public ZoneManager() {
            ZoneSet = new HashSet<Zone>();
        }
        /// <summary>
        /// Rejects a zone whose name is already taken, returning false and leaving the set
        /// unchanged.
        /// </summary>
        public bool addZone(Zone z) {
            foreach (Zone item in ZoneSet)
            {
                if (z.name == item.name)
                {
                    return false;
                }
            }

            ZoneSet.Add(z);

            return true;
        }
        public void removeZone(Zone z) {
            // RemoveZone runs first, stopping the zone's timers and detaching its gateways, before
            // the zone leaves the set.
            z.RemoveZone();
            ZoneSet.Remove(z);
        }
        /// <summary>
        /// Returns a copy, so callers can change it freely; the order is the HashSet's enumeration
        /// order.
        /// </summary>
        public List<Zone> getZoneList() {
            List<Zone> zones = new List<Zone>();
            foreach (var item in ZoneSet)
            {
                zones.Add(item);
            }
            return zones;
        }
        public Zone getZoneByName(string name) {
            foreach (var item in ZoneSet)
            {
                if (item.name == name) { return item; }
            }
            return null;
        }
        /// <summary>
        /// Example: 1 of 4 zones occupied gives 1 / 4 * 100 = "25". With no zones 0 / 0 yields NaN,
        /// returned as "NaN".
        /// </summary>
        public string GetZoneOccupancyPercentage() {
            double occ = 0;
            double n = getCount();
            foreach (var item in ZoneSet)
            {
                if (item.IsZoneOccupied()) {occ++;}
            }
            occ /= n;
            occ *= 100;
            return occ.ToString();
        }
        /// <summary>
        /// Adds each zone's int-truncated power total.
        /// </summary>
        public string getTotalPower() {
            double p = 0;
            foreach (var item in ZoneSet)
            {
                p += item.getTotalPower();
            }
            return p.ToString();
        }
        public Zone getActiveZone() {
            return ActiveZone;
        }
        public int getCount() {
            return ZoneSet.Count;
        }
        /// <summary>
        /// Counts zones that are not occupied.
        /// </summary>
        public int getAvailableZonesCount() {
            int n = 0;
            foreach (Zone z in ZoneSet)
            {
                if (!z.IsZoneOccupied())
                {
                    n++;
                }
            }
            return n;
        }
        public int getInUseZonesCount() {
            return 0;
        }
        /// <summary>
        /// Matches by name and returns 0 when no zone has that name.
        /// </summary>
        public double getAverageAL(Zone z) {
            foreach (var item in ZoneSet)
            {
                if (item.name == z.name) {
                    return item.getAverageAmbientLight();
                }
            }
            return 0;
        }

        // removes and calls dispose of all zones.
        public void removeAll() {        
            // Calls only Terminate, so unlike removeZone the zones' gateways stay subscribed and
            // registered with the gateway manager.
            foreach (Zone z in ZoneSet)
            {
                z.Terminate();
            }
            ZoneSet.Clear();
        }

        #region Threads and event handlers.
        /// <summary>
        /// The thread is named just after it starts.
        /// </summary>
        public void startThread()
        {
            threadStarted = true;
            zoneManagerThread = new System.Threading.Thread(new System.Threading.ThreadStart(zoneManagerTask));
            if (zoneManagerThread != null)
            {
                zoneManagerThread.Start();
                zoneManagerThread.Name = "zoneManager";
            }
        }
        public void stopThreads()
        {
            // Acts only if the thread was started; waits 50 ms after the abort.
            if (threadStarted)
            {
                threadStarted = false;
                zoneManagerThread.Abort();
                System.Threading.Thread.Sleep(50);
            }
        }
        public void Terminate()
        {
            // Zones are terminated and cleared before the manager's own thread is aborted.
            removeAll();
            threadStarted = false;
            if (zoneManagerThread != null)
            {
                zoneManagerThread.Abort();
            }
        }
        /// <summary>
        /// The zone set is iterated without a lock. A change from another thread throws
        /// InvalidOperationException, which is logged, and the loop carries on. Every pass, with
        /// or without zones, ends with a 20 ms pause.
        /// </summary>
        private void zoneManagerTask() {
            while (threadStarted)
            {
                if (ZoneSet.Count != 0)
                {
                    try
                    {
                        foreach (Zone z in ZoneSet) {
                            z.processCommands();
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        Utils.Helpers.ERROR_MESSAGE("ZoneSet modified mid-flight: " + e.ToString());
                    }
                }
                System.Threading.Thread.Sleep(20);
            }
        }
        #endregion

        #region eventHandlers
        /// <summary>
        /// On a left click the first selected item's text is used as the zone name. If no zone has
        /// that name, ActiveZone keeps its previous value.
        /// </summary>
        public void listViewZones_MouseClickEventHandler(object sender, MouseEventArgs e)
        {
            ListView lview = sender as ListView;

            if (e.Button == MouseButtons.Left)
            {
                if (lview.SelectedIndices.Count > 0)
                {
                    int index = lview.SelectedIndices[0];
                    if (index >= 0)
                    {
                        string zoneName = lview.Items[index].Text;

                        Zone z = getZoneByName(zoneName);
                        if (z != null)
                        {
                            ActiveZone = z;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
