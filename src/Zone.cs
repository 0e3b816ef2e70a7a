/*
 * Groups the CoAP lights, beacons, sensors and blind motors of one zone, together with the
 * gateways they hang off, and drives them as a unit. Devices are registered through the add
 * methods, which also subscribe the zone to each new gateway's sensor events. Those events and a 2
 * s timer both feed the per-type averaging methods, which publish results through
 * onNewZoneSensorAverage. Occupancy readings restart two one-shot timers: while readings keep
 * arriving the lights and red beacon stay on, and when a timer lapses the lights fade out and the
 * beacon returns to green. The zGlobal fields cache the last values sent, so the setters can skip
 * repeats, and Terminate is what stops the timers.
 */
using log4net;
using BelbeZo.Devices;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;

namespace BelbeZo 
{
    public class Zone 
    {
        /// <summary>
        /// Holds both lights and beacons; deviceType "Light" or "Beacon" decides which setters
        /// address an entry.
        /// </summary>
        public List<Devices.CoapActuator> CoapLights { get; set; }
        public List<CoapSensor> CoapSensors { get; set; }
        public List<CoapMotor> CoapMotors { get; set; }
        /// <summary>
        /// Unique by IPv4Address (see addGateway); each gateway here has
        /// zoneSensorValuesReceivedEventHandler subscribed to its sensor events.
        /// </summary>
        public List<gateway> zoneGateways = new List<gateway>();

        private Home parent;
        private ZoneManager zoneManager;
        private GatewayManager gatewayManager;      
        
        private int id;
        /// <summary>
        /// Shared by every Zone; the constructor pre-increments it, so the first zone gets id 1 and
        /// the second gets id 2.
        /// </summary>
        private static int index;
        /// <summary>
        /// Counts positive occupancy readings since the last light timeout, which resets it to 0.
        /// </summary>
        private double occupancyCounter;
        private bool zoneOccupied;
        /// <summary>
        /// Light intensity that pirTriggered applies when presence is detected; set to 30 in
        /// _common.
        /// </summary>
        private int defaultCool;
        /// <summary>
        /// Green 5 is the idle beacon level restored by the beacon timeout; red 5 is the level
        /// shown while the zone is occupied.
        /// </summary>
        private int defaultGreen = 5;
        private int defaultRed = 5;
        public string name { get; set; }
        public string type { get; set; }

        /// <summary>
        /// These keep their previous value on a pass in which no gateway reports a nonzero reading.
        /// totalPower is a sum, the others are averages.
        /// </summary>
        private double averageAmbientLight;
        private double averageColorTemp;
        private double averageAirQuality;
        private double averageTemperature;
        private double totalPower;
        private double averageHumidity;
        private int zBlindsPosition { get; set; }

        public bool zOccupancyEnabled { get; set; }
        public bool zEnergyHarvestingEnabled { get; set; }

        public int zLightFadeIn { get; set; }
        public int zLightFadeOut { get; set; }
        public int zLightTimeout { get; set; }
        public int zBeaconFadeIn { get; set; }
        public int zBeaconFadeOut { get; set; }
        public int zBeaconTimeout { get; set; }
        /// <summary>
        /// Last values sent to the zone's devices. The beacon setters return early when the request
        /// equals the cached value, so changing a field here without sending it turns the next
        /// matching request into a no-op.
        /// </summary>
        public int zGlobalRed { get; set; }
        public int zGlobalGreen { get; set; }
        public int zGlobalBlue { get; set; }
        public int zGlobalWhite { get; set; }
        public int zGlobalWarm { get; set; }
        public int zGlobalCool { get; set; }
        public int zGlobalColorTemp { get; set; }
        public int zGlobalIntensity { get; set; }
        public int zGlobalCh1 { get; set; }

        public event NewSensorAverageCalculated onNewZoneSensorAverage;

        private Thread zoneThread;
        private bool threadStarted;
        private System.Timers.Timer zLightTimeoutTimer;
        private System.Timers.Timer zBeaconTimeoutTimer;
        private System.Timers.Timer zSensorsAveragesTimer;

        /// <summary>
        /// Must run after name is set, since the thread name is built from it. The averaging timer
        /// is started last because its callback uses the device lists and both timeout timers
        /// created above.
        /// </summary>
        private void _common() {
            threadStarted = true;          
            zoneThread = new Thread(new ThreadStart(zoneTask));
            if (zoneThread != null) {zoneThread.Name = name  + "Thread"; }

            zOccupancyEnabled = false;
            occupancyCounter = 0;
            zoneOccupied = false;
            zEnergyHarvestingEnabled = false;

            zLightFadeIn = zBeaconFadeIn = 10;
            zLightFadeOut = zBeaconFadeOut = 15;
            // The timers read these intervals only when created, so changing them later needs
            // updateTimeOuts.
            zBeaconTimeout = zLightTimeout = 10000; //ms.    
            defaultCool = 30;

            CoapLights = new List<CoapActuator>();
            CoapSensors = new List<CoapSensor>();
            CoapMotors = new List<CoapMotor>();
            
            // The timer is created stopped. pirTriggered starts it on each occupancy reading.
            // AutoReset is off, so it fires once per start, a timeout after the last reading.
            zLightTimeoutTimer = new System.Timers.Timer(zLightTimeout);
            zLightTimeoutTimer.AutoReset = false;
            zLightTimeoutTimer.Elapsed += lightTimeoutElapsed;
            
            zBeaconTimeoutTimer = new System.Timers.Timer(zBeaconTimeout);
            zBeaconTimeoutTimer.AutoReset = false;
            zBeaconTimeoutTimer.Elapsed += beaconTimeoutElapsed;
            
            // AutoReset keeps its default of true, so this fires every 2000 ms on a thread-pool
            // thread until Terminate stops it.
            zSensorsAveragesTimer = new System.Timers.Timer(2000);
            zSensorsAveragesTimer.Elapsed += zSensorsAveragesTimerTask;
            zSensorsAveragesTimer.Start();
        }
        public Zone(string zoneName, string zoneType, ZoneManager zm, GatewayManager gm, Home f) {
            zoneManager = zm;
            parent = f;
            name = zoneName;
            type = zoneType;
            gatewayManager = gm;
            
            id = ++index;
            _common();
        }

        private void lightTimeoutElapsed(Object source, ElapsedEventArgs e)
        {
            // PIR timed out. Beacon becomes dimmer and lights turns off (minimal) after zLigtTimeout 
            occupancyCounter = 0;
            zoneOccupied = false;
            string msg = "BEACON PIR TIMED OUT";
            SingletonBase<Log>.Instance.Logger.Error(msg);
            parent.debug_message(msg + "\n");

            // Integer arithmetic: with zLightFadeOut 15, 15 * 292237 = 4383555, and 4383555 /
            // 20479 truncates to 214. The same formula is used for the other fades below.
            SetIntensity(0, zLightFadeOut * 292237 / 20479);
        }

        /// <summary>
        /// Runs on a timer thread once zBeaconTimeout ms pass with no positive occupancy reading.
        /// </summary>
        private void beaconTimeoutElapsed(Object source, ElapsedEventArgs e)
        {
            string timestamp = Utilities.GetTimestamp(DateTime.Now);
            string msg = "Zone " + name + "  BEACON PIR TIMED OUT @ " + timestamp;
            SingletonBase<Log>.Instance.Logger.Error(msg);
           
            parent.debug_message(msg + "\n");

            zoneOccupied = false;

            // Following pirTriggered, red is 5 here, so it fades to 0; after 800 ms green rises to
            // 5. The pause keeps the two fades apart and holds this timer thread for that time.
            if(zGlobalRed != 0){ 
                setRedBeacon(0, zBeaconFadeOut * 292237 / 20479);
            }

            Thread.Sleep(800);

            if (zGlobalGreen != defaultGreen){
                setGreenBeacon(defaultGreen, zBeaconFadeOut * 292237 / 20479);
            }
        }

        /// <summary>
        /// Polls every reading type on each tick, so averages and occupancy are refreshed even when
        /// no gateway event arrives. Because the timer does not wait for a previous callback, a
        /// slow pass (pirTriggered can sleep about 1.75 s) may overlap the next one.
        /// </summary>
        private void zSensorsAveragesTimerTask(Object source, ElapsedEventArgs e) {
            pwrTriggered();
            alTriggered();
            aqTriggered();
            ctTriggered();
            pirTriggered();
            pwrTriggered();
            tempTriggered();
            humTriggered();
        }

        /// <summary>
        /// Replaces both one-shot timers so new zLightTimeout and zBeaconTimeout values take
        /// effect. The replacements start stopped, so any pending timeout is dropped and the next
        /// positive occupancy reading starts the new ones; the averaging timer is not touched.
        /// </summary>
        public void updateTimeOuts() {

            zLightTimeoutTimer.Stop();
            zBeaconTimeoutTimer.Stop();
            zLightTimeoutTimer.Close();
            zBeaconTimeoutTimer.Close();

            zLightTimeoutTimer = new System.Timers.Timer(zLightTimeout);
            zLightTimeoutTimer.AutoReset = false;
            zLightTimeoutTimer.Elapsed += lightTimeoutElapsed;

            zBeaconTimeoutTimer = new System.Timers.Timer(zBeaconTimeout);
            zBeaconTimeoutTimer.AutoReset = false;
            zBeaconTimeoutTimer.Elapsed += beaconTimeoutElapsed;
        }

        /// <summary>
        /// Loops while threadStarted, sleeping 2 s per pass; Terminate clears the flag.
        /// </summary>
        private void zoneTask() {
            while (threadStarted)
            {
                if (zOccupancyEnabled)
                {
                    
                }
                if (zEnergyHarvestingEnabled)
                {
                    
                }
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Replaces the object that receives debug messages from the timeout handlers and the PIR
        /// event case.
        /// </summary>
        public void setForm(Home f) {
            parent = f;
        }

        /// <summary>
        /// Counts non-beacon entries whose parent gateway is Online. Every count method below
        /// likewise leaves out devices behind gateways that are not Online.
        /// </summary>
        public int getLightCount() {
            int res = 0;

            foreach (CoapActuator item in CoapLights)
            {
                gateway g = item.GetParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.deviceType != "Beacon")
                {
                    res++;
                }
            }

            return res;
        }

        /// <summary>
        /// Only entries whose deviceType is exactly "motor" are counted; the comparison is case
        /// sensitive.
        /// </summary>
        public int getMotorCount() {
            int res = 0;

            foreach (CoapMotor item in CoapMotors)
            {
                gateway g = item.GetParentGateway();
                if (g.endpointStatus != GatewayStatus.Online)
                {
                    continue;
                }

                if (item.deviceType == "motor")
                {
                    res++;
                }                
            }

            return res;
        }

        public int getBeaconsCount() {
            int res = 0;

            foreach (CoapActuator item in CoapLights)
            {
                gateway g = item.GetParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if(item.deviceType == "Beacon")
                {
                    res++;
                }
            }

            return res;
        }

        /// <summary>
        /// Counts sensors of every type, subject only to the gateway being Online.
        /// </summary>
        public int getSensorCount() {
            int res = 0;

            foreach (CoapSensor item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }
                res++;
            }

            return res;
        }

        public int getALSSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.AmbientLight)
                {
                    res++;
                }
            }

            return res;
        }

        public int getTempSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.Temperature)
                {
                    res++;
                }                
            }

            return res;
        }

        public int getHumiditySensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.Humidity)
                {
                    res++;
                }
            }

            return res;
        }

        public int getPIRSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.Occupancy)
                {
                    res++;
                }
            }

            return res;
        }

        public int getCCTSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.ColorTemperature)
                {
                    res++;
                }
            }

            return res;
        }

        public int getPowerSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.Power)
                {
                    res++;
                }
            }

            return res;
        }

        /// <summary>
        /// Gives the same count as getHumiditySensorCount.
        /// </summary>
        public int getHumSensorCount() {
            int res = 0;

            foreach (var item in CoapSensors)
            {
                gateway g = item.getParentGateway();
                if (g.endpointStatus != GatewayStatus.Online) { continue; }

                if (item.sensorType == SensorType.Humidity)
                {
                    res++;
                }
            }

            return res;
        }

        /// <summary>
        /// Sums getPIR over every zone gateway, and any positive total counts as presence. When
        /// occupancy is disabled nothing happens, so the timeout timers are never started.
        /// </summary>
        private void pirTriggered()
        {
            if (!zOccupancyEnabled) { return; }

            double totalPIR = 0;
            foreach (gateway item in zoneGateways)
            {
                totalPIR += item.getPIR();
            }

            if (totalPIR > 0)
            {
                ++occupancyCounter;
                // Stop followed by Start restarts each one-shot countdown from its full interval.
                // Lights therefore stay on while readings keep arriving on each 2 s tick, and the
                // timeouts fire only after a full interval with none.
                zBeaconTimeoutTimer.Stop();
                zLightTimeoutTimer.Stop();
                zBeaconTimeoutTimer.Start();
                zLightTimeoutTimer.Start();

                // Trace from startup: green and red are both 0, so this is skipped, then lights go
                // to 30 and red to 5. After a beacon timeout green is 5, so the next detection
                // first fades green to 0, waits 800 ms, and, since red is now 0, turns the lights
                // and red on again.
                if (zGlobalGreen != 0)
                {
                    setGreenBeacon(0, zBeaconFadeOut);
                    Thread.Sleep(800);
                }

                // These sleeps hold the calling thread, whether the timer's or a gateway event's,
                // for up to about 1.75 s on a state change; on repeated detections only the 50 ms
                // pause runs.
                Thread.Sleep(50);
                if (zGlobalRed != defaultRed)
                {
                    SetIntensity(defaultCool, zLightFadeIn * 292237 / 20479);
                    Thread.Sleep(100);
                    setRedBeacon(defaultRed, zBeaconFadeOut * 292237 / 20479); 
                    Thread.Sleep(800);
                    Utils.Utilities.DEBUG_MSG(LogLevel.None, "LIGHT TURNED ON \n", true);
                }
                zoneOccupied = true;
            }
        }

        /// <summary>
        /// Sums power from gateways that report a nonzero value: readings 5, 0, 7 give 12. With no
        /// gateways or all zeros, totalPower is kept and no event is raised.
        /// </summary>
        private void pwrTriggered()
        {
            int n_gateways_reported = 0;
            double totpwr = 0;
            foreach (gateway item in zoneGateways)
            {
                double i = item.getPWR();
                if (i != 0)
                {
                    totpwr += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }

            totalPower = totpwr;

            if (onNewZoneSensorAverage != null) {
                onNewZoneSensorAverage(this, new SensorAveEventArgs(name, totalPower, "pw"));
            }
        }

        /// <summary>
        /// Averages nonzero readings only: 3000, 0, 4000 give 7000 / 2 = 3500, not 7000 / 3. A
        /// genuine reading of exactly 0 is treated as no report.
        /// </summary>
        private void ctTriggered()
        {
            int n_gateways_reported = 0;
            double colorTemp = 0;
            foreach (gateway item in zoneGateways)
            {
                double i = item.getCT();
                if (i != 0)
                {
                    colorTemp += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }
            colorTemp = colorTemp / n_gateways_reported;
            averageColorTemp = colorTemp;

            if (onNewZoneSensorAverage != null) { onNewZoneSensorAverage(this, new SensorAveEventArgs(name, averageColorTemp, "ct")); }
        }

        /// <summary>
        /// Same nonzero-only averaging as ctTriggered, published with the tag "aq".
        /// </summary>
        private void aqTriggered()
        {
            int n_gateways_reported = 0;
            double aqq = 0;
            foreach (gateway item in zoneGateways)
            {
                double i = item.getAQ();
                if (i != 0)
                {
                    aqq += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }
            aqq = aqq / n_gateways_reported;
            averageAirQuality = aqq;

            if (onNewZoneSensorAverage != null) { onNewZoneSensorAverage(this, new SensorAveEventArgs(name, averageAirQuality, "aq")); }
        }

        /// <summary>
        /// Same nonzero-only averaging, published with the tag "al".
        /// </summary>
        private void alTriggered()
        {
            int n_gateways_reported = 0;
            double alight = 0;
            foreach (gateway item in zoneGateways)
            {
                double i = item.getAL();
                if (i != 0)
                {
                    alight += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }
            alight = alight / n_gateways_reported;
            averageAmbientLight = alight;

            if (onNewZoneSensorAverage != null) { onNewZoneSensorAverage(this, new SensorAveEventArgs(name, averageAmbientLight, "al")); }
        }

        /// <summary>
        /// Same nonzero-only averaging, published with the tag "temp".
        /// </summary>
        private void tempTriggered()
        {
            int n_gateways_reported = 0;
            double temperature = 0;

            foreach (gateway item in zoneGateways)
            {
                double i = item.getTemp();
                if (i != 0)
                {
                    temperature += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }
            temperature /= n_gateways_reported;
            averageTemperature = temperature;

            if (onNewZoneSensorAverage != null) { onNewZoneSensorAverage(this, new SensorAveEventArgs(name, averageTemperature, "temp")); }
        }

        /// <summary>
        /// Same nonzero-only averaging, published with the tag "hum".
        /// </summary>
        private void humTriggered()
        {
            int n_gateways_reported = 0;
            double hum = 0;
            foreach (gateway item in zoneGateways)
            {
                double i = item.getHum();
                if (i != 0)
                {
                    hum += i;
                    n_gateways_reported++;
                }
            }

            if (n_gateways_reported == 0) { return; }
            hum = hum / n_gateways_reported;
            averageHumidity = hum;

            if (onNewZoneSensorAverage != null) { onNewZoneSensorAverage(this, new SensorAveEventArgs(name, averageHumidity, "hum")); }
        }

        /// <summary>
        /// Set by pirTriggered and cleared by either timeout handler.
        /// </summary>
        public bool IsZoneOccupied() {
            return zoneOccupied;
        }

        /// <summary>
        /// The casts truncate toward zero, so an average of 21.8 is returned as 21.
        /// </summary>
        public int getAverageAmbientLight() {
            return (int)averageAmbientLight;
        }

        public int getAverageColorTemp() {
            return (int)averageColorTemp;
        }

        public int getTotalPower()
        {           
            return (int)totalPower; 
        }

        public int getAverageAirQuality()
        {
            return (int)averageAirQuality;
        }

        /// <summary>
        /// Dispatches on the string form of e.type. Each case recomputes the zone-wide value for
        /// that kind from all gateways rather than using e.values, and unlisted types do nothing.
        /// Runs on whichever thread raises the gateway event.
        /// </summary>
        private void zoneSensorValuesReceivedEventHandler(object source, SensorEventArgs e)
        {
            string sensor_type = e.type.ToString();

            switch (sensor_type) {
                case "al":  // ambient light
                    alTriggered();
                    break;
                case "aq":  // air quality
                    aqTriggered();
                    break;
                case "ct":  // Color temperature
                    ctTriggered();
                    break;
                case "pr":
                    // e.values[0] appears only in the message; the occupancy decision comes from
                    // each gateway's getPIR.
                    parent.debug_message("ZONE RCVD PIR EVENT : " + e.values[0] + "\n");
                    pirTriggered();
                    break;
                case "pw":
                    pwrTriggered();
                    break;
                case "temp": // Temperature
                    tempTriggered();
                    break;
                case "hum": // Humidity
                    humTriggered();
                    break;
                case "sw": // light switch
                    int n = Convert.ToInt32(e.values[0]);
                    break;
                case "tm":  // test events. skip
                         
                    break;
            }
        }

        //COAP
        public void addGateway(gateway gw)
        {
            // A second gateway object with an IPv4Address already listed is neither stored nor
            // subscribed, so the handler is attached once per address.
            foreach (gateway g in zoneGateways)
            {
                if (g.IPv4Address == gw.IPv4Address)
                {
                    /* Already exists*/
                    return;
                }
            }
            gw.gwNewSensorValueReceivedFromMsgProcessor += zoneSensorValuesReceivedEventHandler;
            zoneGateways.Add(gw);
        }
        /// <summary>
        /// Deduplicated by url. A device already present returns before its gateway is registered,
        /// so it cannot re-add that gateway; addCoapLight and addCoapSensor follow the same
        /// pattern.
        /// </summary>
        public void addCoapMotor(CoapMotor _motor)
        {
            foreach (CoapMotor item in CoapMotors)
            {
                if (_motor.url == item.url)
                {
                    return;
                }
            }
            CoapMotors.Add(_motor);
            addGateway(_motor.GetParentGateway());
        }
        public void addCoapLight(CoapActuator _light)
        {
            foreach (CoapActuator item in CoapLights)
            {
                if (_light.url == item.url)
                {
                    return;
                }
            }
            CoapLights.Add(_light);
            addGateway(_light.GetParentGateway());
        }
        public void addCoapSensor(CoapSensor _sensor)
        {
            foreach (CoapSensor item in CoapSensors)
            {
                if (_sensor.url == item.url)
                {
                    return;
                }
            }
            CoapSensors.Add(_sensor);           
            addGateway(_sensor.getParentGateway());
        }

        // remove zone from zone list. 
        public void RemoveZone() {
            // Terminate runs first so no further timer ticks are scheduled. Each gateway is then
            // unsubscribed and removed from gatewayManager, and only CoapLights and zoneGateways
            // are cleared.
            Terminate();

            foreach(gateway g in zoneGateways)
            {
                g.gwNewSensorValueReceivedFromMsgProcessor -= zoneSensorValuesReceivedEventHandler;
                gatewayManager.removeGateway(g);
            }

            CoapLights.Clear();
            zoneGateways.Clear();
        }

        // remove gateway from zone's internal list.
        public void removeGateway(gateway g) {
            // Only drops the gateway from the list; the subscription made in addGateway stays in
            // place.
            zoneGateways.Remove(g);
        }

        /// <summary>
        /// Returns the live list, so caller changes affect this zone; getCoapLightList does the
        /// same.
        /// </summary>
        public List<gateway> getGatewayList() {
            return zoneGateways;
        }

        public List<CoapActuator> getCoapLightList() {
            return CoapLights;
        }

        public void addSensor(gateway g) {
        
        }

        public void removeSensor(gateway g) {
            
        }

        public void resetZone() {
            // Resets gateways one at a time with 200 ms between them, blocking the caller for 200
            // ms per gateway.
            foreach (gateway g in zoneGateways) {
                g.Reset();
                Thread.Sleep(200);
            }
        }

        public void pingZone() {
            foreach (gateway g in zoneGateways) {
                g.Ping();
            }
        }

        // set beacon intensities (0 to 255), last four color temperature for white.
        public void setZoneBeacons(int r, int g, int b, int w, int fadeTimeMs) {
            // Intensity is fixed at 255; setBeacons skips the call when r, g, b and w all match
            // the cache.
            setBeacons(r, g, b, w, 255, fadeTimeMs);
        }

        // intensity, cool and fade time.
        public void SetIntensity(int i, double ft) {

            // The cache is updated before sending. Only "Light" entries are addressed and ft is
            // truncated to int. A NullReferenceException from any device ends the loop, so later
            // lights are left unchanged, and it is only written to the console.
            zGlobalIntensity = i;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Light")
                    {
                        item.Intensity(i, (int)ft);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: null coap dispatcher" + e.ToString());
            }
        }

        public void SetColorTemperature(int ct, double ft)
        {
            // Same pattern as SetIntensity, sending Kelvin to "Light" entries only.
            zGlobalColorTemp = ct;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Light")
                    {
                        item.Kelvin(ct, (int)ft);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: null coap dispatcher" + e.ToString());
            }
        }
        // Channel 1 logarithmic
        public void setZoneChannel1(int intensity, int fadeTimeMs)
        {
            // Sent to every entry in CoapLights, beacons included, unlike SetIntensity.
            zGlobalCh1 = intensity;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    item.setChannel1(intensity, fadeTimeMs);
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void setBeacons(int r, int g, int b, int w, int intensity, int at)
        {
            // Skipped only when all four colour values match the cache. Each beacon receives the
            // colour with intensity 0xFF, whatever the intensity argument.
            if (r == zGlobalRed && g == zGlobalGreen && b == zGlobalBlue && w == zGlobalWhite)
            {
                return;
            }
            zGlobalRed = r;
            zGlobalGreen = g;
            zGlobalBlue = b;
            zGlobalWhite = w;
            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Beacon")
                    {
                        item.Color(r, g, b, w, 0xFF, at);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void setRedBeacon(int val, int fadeTimeMs)
        {
            // Sends full red with val as the intensity argument, so val sets brightness. Only
            // zGlobalRed is updated; the other cached colours are left alone. The green, blue and
            // white setters follow the same pattern.
            if (val == zGlobalRed) {return;}
            zGlobalRed = val;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Beacon")
                    {
                        item.Color(0xFF, 0, 0, 0, val, fadeTimeMs);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void setGreenBeacon(int val, int fadeTimeMs)
        {
            if (val == zGlobalGreen) { return; }
            zGlobalGreen = val;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Beacon")
                    {
                        item.Color(0, 0xFF, 0, 0, val, fadeTimeMs);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void setBlueBeacon(int val, int fadeTimeMs)
        {
            if (val == zGlobalBlue) {return;}
            zGlobalBlue = val;

            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Beacon")
                    {
                        item.Color(0, 0, 0xFF, 0, val, fadeTimeMs);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void setWhiteBeacon(int val, int fadeTimeMs)
        {
            if (val == zGlobalWhite) { return; }
            zGlobalWhite = val;
            try
            {
                foreach (CoapActuator item in CoapLights)
                {
                    if (item.deviceType == "Beacon")
                    {
                        item.Color(0, 0, 0, 0xFF, val, fadeTimeMs);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }
        }

        public void zoneOn(int fadeTimeMs)
        {
            // Full intensity 255 on every "Light" entry; zoneOff sends 0 the same way.
            SetIntensity(0xFF, fadeTimeMs);
        }

        public void zoneOff(int fadeTimeMs)
        {
            SetIntensity(0, fadeTimeMs);
        }

        public void processCommand(string cmd)
        {
           // Queues the same command on every zone gateway, passing null as the second argument.
           foreach (gateway item in zoneGateways)
           {
             item.insertCommand(cmd, null);
           }
        }

        /// <summary>
        /// Called for each zone by ZoneManager's background loop every 20 ms.
        /// </summary>
        public void processCommands()
        {
            
        }

        /// <summary>
        /// Aborts zoneThread and stops and closes the timers, the sensor averaging one included.
        /// </summary>
        public void Terminate()
        {
            // Clearing the flag lets zoneTask's loop end. Closed timers are not recreated here, so
            // the zone's occupancy and averaging logic stops for good.
            threadStarted = false;
            zoneThread.Abort();

            zLightTimeoutTimer.Stop();
            zBeaconTimeoutTimer.Stop();

            zLightTimeoutTimer.Close();
            zBeaconTimeoutTimer.Close();
            zSensorsAveragesTimer.Stop();
            zSensorsAveragesTimer.Close();
        }

        public void SetBlindsPosition(int pecentPosition)
        {
            // The value is cached and forwarded unchanged to every motor; no range check is made.
            zBlindsPosition = pecentPosition;

            try
            {
                foreach (var item in CoapMotors)
                {
                    item.GoToPosition(pecentPosition);
                }
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("Exception: null coap dispatcher" + e.ToString());
            }
        }
    }
}
