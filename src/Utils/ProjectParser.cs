/*
 * Reads a project JSON document with Newtonsoft's JObject and extracts spaces, fixtures and
 * sensors by building numbered JSON paths under the Prirotec root and probing them with
 * SelectToken. Counts come from walking numbered keys or array indexes from the start until the
 * first missing entry, so only an unbroken run starting at 1 (or index 0) is seen.
 * getProjectSpaces builds on getSpaceCount, getFixtureCount and getSensorCount, and the detail
 * lookups build on getFloorCount. Every public method parses the JSON string again, and the
 * methods share no state beyond the fixed scan limits.
 */
using BelbeZo.Devices;
using System;
using Newtonsoft.Json.Linq;

namespace BelbeZo.Utils
{


    internal static class ProjectParser

    {
        /// <summary>
        /// Upper bound on the spaces probed by getSpaceCount and getProjectSpaces, and also on the
        /// floors probed by getFloorCount.
        /// </summary>
        static int maxZones = 250;  //maximum zones in the system
        /// <summary>
        /// Number of fixture positions probed on each floor by getProjectFixtureDetails.
        /// </summary>
        static int maxFixtures = 2500;
        /// <summary>
        /// Number of sensor positions probed on each floor by getProjectSensorDetails.
        /// </summary>
        static int maxSensors = 12500;
        /// <summary>
        /// Counts the entries of the space's activeFixtures array by probing index 0, 1, 2 and so
        /// on until SelectToken finds nothing; an array of three names gives 3. An explicit null
        /// element also ends the count.
        /// </summary>
        public static int getFixtureCount(string proj_json, string space) //space = "user_space_1" 
        {
            int fixtureCount = 0;
            string json = null;
            string fixJsonToken = ".activeFixtures[0]";
            // If the project has no user_space_1, getSpaceCount is 0 and the method returns 0
            // without looking up the given space at all.
            fixtureCount = ProjectParser.getSpaceCount(proj_json);
            if (fixtureCount == 0)

            {

                return 0;

            }
            // The variable held the space count; it is reset here so it can serve as the running
            // index and result.
            fixtureCount = 0;
            JObject jo = JObject.Parse(proj_json);
            do
            {
                json = (string)jo.SelectToken("Prirotec.controllers.controller_1.spaces." + space + fixJsonToken);
                if (json == null)

                    break;

                fixtureCount++;

                // The next probe uses the count as its index, so after element 0 is found the
                // count is 1 and index 1 is tried next.
                fixJsonToken = ".activeFixtures[" + fixtureCount.ToString() + "]";

            } while (json != null);

            return fixtureCount; 

        }

        /// <summary>
        /// Uses the same probing as getFixtureCount, applied to the space's activeSensors array.
        /// </summary>
        public static int getSensorCount(string proj_json, string space) //space = "user_space_1" 
        {
            int sensorCount = 0;
            string json = null;
            string sensJsonToken = ".activeSensors[0]";
            sensorCount = ProjectParser.getSpaceCount(proj_json);
            if (sensorCount == 0)

            {

                return 0;

            }
            sensorCount = 0;
            JObject jo = JObject.Parse(proj_json);
            do
            {
                json = (string)jo.SelectToken("Prirotec.controllers.controller_1.spaces." + space + sensJsonToken);
                if (json == null)

                    break;

                sensorCount++;

                sensJsonToken = ".activeSensors[" + sensorCount.ToString() + "]";

            } while (json != null);

            return sensorCount;

        }

        /// <summary>
        /// Looks up one fixture by its key, such as fixture-1-2_5, by scanning floors 1 to
        /// floorCount and fixture numbers 1 to maxFixtures on each floor. It returns the first
        /// entry whose built key equals fixString and which has a name, or null if there is none or
        /// the project has no floor_1.
        /// </summary>
        public static BelbeZoFixture getProjectFixtureDetails(string proj_json, string fixString)
        {
            int floorNumber = 0;
            int floorCount = 0;
            BelbeZoFixture modFixture;
            int fcounter, fixCounter;
            string fixStr, fix_name;
            char[] charSeparators = new char[] { ':' };
            floorCount = ProjectParser.getFloorCount(proj_json);

            if (floorCount == 0)

            {

                return null;

            }
            JObject jo = JObject.Parse(proj_json);
            // A single object is reused for the whole scan: name is overwritten on every probe,
            // and the other fields are filled only for the matching entry before it is returned.
            modFixture = new BelbeZoFixture();
            for (fcounter = 0; fcounter < floorCount; fcounter++)
            { 
                floorNumber = fcounter + 1;

                for (int tempcounter = 0; tempcounter < maxFixtures; tempcounter++)
                {
                    fixCounter = tempcounter + 1;
                    // For floor 2 and counter 5 this builds floors.floor_2.fixtures.fixture-1-2_5
                    // under building_1, the only building the path ever names.
                    fixStr = "Prirotec.buildings.building_1.floors.floor_" + floorNumber.ToString() + ".fixtures.fixture-1-" + floorNumber.ToString() + "_" + fixCounter.ToString();
                    fix_name = "fixture-1-" + floorNumber.ToString() + "_" + fixCounter.ToString();
                    modFixture.name = (string)jo.SelectToken(fixStr + ".name");
                    // A matching key whose entry has no name is passed over; no later position
                    // builds the same key, so the scan then ends in null.
                    if (modFixture.name != null && fix_name == fixString)
                    {
                        modFixture.controller = (string)jo.SelectToken(fixStr + ".controller");
                        modFixture.protocol = (string)jo.SelectToken(fixStr + ".protocol");
                        modFixture.type = (string)jo.SelectToken(fixStr + ".type");
                        modFixture.role = (string)jo.SelectToken(fixStr + ".role");
                        modFixture.space = (string)jo.SelectToken(fixStr + ".space");
                        string ip_address = (string)jo.SelectToken(fixStr + ".address");
                        // An address without ":port" gives a null port, and a missing address null for both.
                        string[] ipSplit = ip_address?.Split(charSeparators) ?? new string[1];
                        modFixture.address = ipSplit[0];
                        modFixture.port = ipSplit.Length > 1 ? ipSplit[1] : null;
                        modFixture.colorSpace = (string)jo.SelectToken(fixStr + ".colorSpace");
                        modFixture.gridX = (string)jo.SelectToken(fixStr + ".gridX");
                        modFixture.gridY = (string)jo.SelectToken(fixStr + ".gridY");
                        return modFixture;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Uses the same scan as getProjectFixtureDetails, but over each floor's sensors, with keys
        /// like sensor-1-3_12 and up to maxSensors per floor; fixString holds the sensor key here.
        /// </summary>
        public static BelbeZoSensor getProjectSensorDetails(string proj_json, string fixString)
        {
            int floorNumber = 0;
            int floorCount = 0;

            BelbeZoSensor modSensor;
            int fcounter, fixCounter;
            string fixStr, fix_name;
            char[] charSeparators = new char[] { ':' };
            floorCount = ProjectParser.getFloorCount(proj_json);

            if (floorCount == 0)

            {

                return null;

            }
            JObject jo = JObject.Parse(proj_json);
            modSensor = new BelbeZoSensor();
            for (fcounter = 0; fcounter < floorCount; fcounter++)
            {
                floorNumber = fcounter + 1;

                for (int tempcounter = 0; tempcounter < maxSensors; tempcounter++)
                {
                    fixCounter = tempcounter + 1;
                    fixStr = "Prirotec.buildings.building_1.floors.floor_" + floorNumber.ToString() + ".sensors.sensor-1-" + floorNumber.ToString() + "_" + fixCounter.ToString();
                    fix_name = "sensor-1-" + floorNumber.ToString() + "_" + fixCounter.ToString();
                    modSensor.name = (string)jo.SelectToken(fixStr + ".name");
                    // The name is read before the key is compared, so every position on every
                    // floor is looked up until a match is found.
                    if (modSensor.name != null && fix_name == fixString)
                    {
                        modSensor.controller = (string)jo.SelectToken(fixStr + ".controller");
                        modSensor.protocol = (string)jo.SelectToken(fixStr + ".protocol");
                        modSensor.type = (string)jo.SelectToken(fixStr + ".type");
                        modSensor.role = (string)jo.SelectToken(fixStr + ".role");
                        modSensor.space = (string)jo.SelectToken(fixStr + ".space");
                        string ip_address = (string)jo.SelectToken(fixStr + ".address");
                        // An address without ":port" gives a null port, and a missing address null for both.
                        string[] ipSplit = ip_address?.Split(charSeparators) ?? new string[1];
                        modSensor.address = ipSplit[0];
                        modSensor.port = ipSplit.Length > 1 ? ipSplit[1] : null;
                        modSensor.colorSpace = (string)jo.SelectToken(fixStr + ".colorSpace");
                        modSensor.gridX = (string)jo.SelectToken(fixStr + ".gridX");
                        modSensor.gridY = (string)jo.SelectToken(fixStr + ".gridY");
                        return modSensor;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one Space for each entry in the unbroken run of user_space_N entries, filling
        /// name, layer, defaultBrightness, type and the lists of active fixture and sensor keys.
        /// Returns null when user_space_1 is absent.
        /// </summary>
        public static Space[] getProjectSpaces(string proj_json)
        {
            int i;
            Space[] modSpace;
            int space_count = 0;
            int active_fixture_count = 0;
            int active_sensor_count = 0;
            string spaceToken = "Prirotec.controllers.controller_1.spaces.user_space_";
            space_count = getSpaceCount(proj_json);
            if (space_count == 0)

            {

                return null;

            }
            // The array is sized from getSpaceCount, which stops at the same first missing name as
            // the loop below, so index i always stays inside the array.
            modSpace = new Space[space_count];
            JObject jo = JObject.Parse(proj_json);

            for (i = 0; i < maxZones; i++)
            {
                int zoneCount = i + 1;
                string space_name = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".name");
                if (space_name == null)
               
                    break;
                // Each of these count calls parses the document again and checks the space count
                // before it walks the array.
                active_fixture_count = getFixtureCount(proj_json, "user_space_" + zoneCount.ToString());
                active_sensor_count = getSensorCount(proj_json, "user_space_" + zoneCount.ToString());
                modSpace[i] = new Space();

                modSpace[i].name = space_name;
                modSpace[i].layer = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".layer");
                modSpace[i].defaultBrightness = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".defaultBrightness");
                modSpace[i].type = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".type");

                //fixture parse
                if (active_fixture_count != 0)
                {
                    // When a space has no active fixtures, this method does not assign
                    // activeFixtures; the same holds for activeSensors below.
                    modSpace[i].activeFixtures = new string[active_fixture_count];
                    for(int j=0; j < active_fixture_count; j++)
                    {
                        modSpace[i].activeFixtures[j] = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".activeFixtures[" + (j).ToString() + "]");
                        Console.WriteLine(modSpace[i].activeFixtures[j]);                  
                    }
                }
                //sensor parse
                if (active_sensor_count != 0)
                {
                    modSpace[i].activeSensors = new string[active_sensor_count];
                    for (int j = 0; j < active_sensor_count; j++)
                    {
                        modSpace[i].activeSensors[j] = (string)jo.SelectToken(spaceToken + zoneCount.ToString() + ".activeSensors[" + (j).ToString() + "]");
                        Console.WriteLine(modSpace[i].activeSensors[j]);
                    }
                }
            }

            return modSpace;

        }

        /// <summary>
        /// Counts user_space_1, user_space_2 and so on under controller_1 until the first missing
        /// name, printing each name to the console. A gap ends the count, so spaces 1, 2 and 4 give
        /// 2.
        /// </summary>
        public static int getSpaceCount(string proj_json)
        {
            int i;
            JObject jo = JObject.Parse(proj_json);
            for (i = 1; i <= maxZones; i++)

            {

                string space_name = (string)jo.SelectToken("Prirotec.controllers.controller_1.spaces.user_space_" + i.ToString() + ".name");
                if (space_name == null)

                    break;

                Console.WriteLine("space_name{0}: {1}", i, space_name);

            }
            // The loop leaves i one past the last name found: a break at i=3 returns 2, and with
            // all 250 names present i ends at 251 and 250 is returned.
            return i - 1;
        }


        /// <summary>
        /// Counts floor_1, floor_2 and so on of building_1 in the same way. The floor count is
        /// capped by maxZones rather than by a limit of its own.
        /// </summary>
        public static int getFloorCount(string proj_json)
        {
            int i;
            JObject jo = JObject.Parse(proj_json);
            for (i = 1; i <= maxZones; i++)

            {

                string floor_name = (string)jo.SelectToken("Prirotec.buildings.building_1.floors.floor_" + i.ToString() + ".name");

                if (floor_name == null)
                {
                    break;

                }

            }
            return i - 1;
        }
    }
}
