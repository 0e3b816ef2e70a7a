/*
 * Flattens online gateways and their CoAP lights, motors and sensors into rows and writes them to
 * a CSV file on a background thread. Store builds the row list on the caller's thread and hands it
 * to Enque, which signals the base class worker. That worker dequeues each list and passes it to
 * Process, which rewrites the file. Init must be called first to start that worker. The file is
 * replaced on each write, so it holds only the latest snapshot.
 */
using CsvHelper;
using BelbeZo.LogManager;
using BelbeZo.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace BelbeZo.GatewayPersistence
{
    /// <summary>
    /// Each queued item is one whole snapshot list, not a single row.
    /// </summary>
    internal class GatewayPersistenceManager : SingletonQueueBase<GatewayPersistenceManager, List<BelbeZo.Models.GatewayDetailsModel>>
    {
        private GatewayPersistenceManager()
        {
            ThreadName = "GatewayPersistenceThread";
        }

        /// <summary>
        /// A null list throws here. Offline gateways and all their devices are left out of the
        /// snapshot.
        /// </summary>
        internal void Store(List<gateway> gateways)
        {
            List<BelbeZo.Models.GatewayDetailsModel> details = new List<Models.GatewayDetailsModel>();

            // An empty input enqueues nothing, so the previous file stays as it is. A non-empty
            // list with no online gateway still enqueues an empty list, which writes a header-only
            // file.
            if (gateways.Count == 0)
            {
                return;
            }

            foreach (gateway gateway in gateways)
            {
                if (gateway.endpointStatus == BelbeZo.Utils.GatewayStatus.Online)
                {
                    // One row for the gateway itself, followed by one row for each of its lights,
                    // motors and sensors.
                    details.Add(new GatewayDetailsModel
                    {
                        IPAdress = gateway.IPv4Address,
                        Label = gateway.GatewayLabel,
                        Type = gateway.Class.ToString(),
                        Protocol = gateway.Protocol,
                        FirmwareVersion = gateway.Version,
                        MacAddress = gateway.MACAddress,
                        ServerIPAddress = gateway.transcendServer
                    });

                    foreach (BelbeZo.Devices.CoapActuator actuator in gateway.CoapLights)
                    {
                        details.Add(new GatewayDetailsModel
                        {
                            Type = actuator._class,
                            Label = actuator.name,
                            FirmwareVersion = actuator.Version,
                            SerialNumber = String.Format("\t{0}", actuator.SerialNumber),
                            Protocol = actuator.HardwareVersion,
                            NodeAddress = String.Format("\t{0}", actuator.NodeAddress)
                        });
                    }

                    foreach (BelbeZo.Devices.CoapMotor actuator in gateway.CoapMotors)
                    {
                        details.Add(new GatewayDetailsModel
                        {
                            Type = actuator._class,
                            Label = actuator.name,
                            FirmwareVersion = actuator.Version,
                            SerialNumber = String.Format("\t{0}", actuator.SerialNumber),
                            Protocol = actuator.HardwareVersion,
                            NodeAddress = String.Format("\t{0}", actuator.NodeAddress),
                            Groups = this.GetGroupinString(actuator.Groups.Keys)
                        });
                    }

                    foreach (BelbeZo.Devices.CoapSensor sensor in gateway.CoapSensors)
                    {
                        details.Add(new GatewayDetailsModel
                        {
                            Type = sensor.Class,
                            Label = sensor.Name,
                            FirmwareVersion = sensor.Version,
                            SerialNumber = String.Format("\t{0}", sensor.SerialNumber),
                            Protocol = sensor.HardwareVersion,
                            NodeAddress = String.Format("\t{0}", sensor.Name)
                        });
                    }
                }
            }

            Enque(details);
        }

        /// <summary>
        /// Joins the group keys with commas. For example, keys 3 and 7 give "3,7," before trimming
        /// and "3,7" after. No keys give an empty string.
        /// </summary>
        private string GetGroupinString(Dictionary<int, int>.KeyCollection keyCollection)
        {
            string groups = string.Empty;

            foreach (int group in keyCollection)
            {
                groups += group.ToString();
                groups += ",";
            }

            groups = groups.TrimEnd(',');

            return groups;
        }

        /// <summary>
        /// Write failures are caught here, so the base worker never sees them. They go to the
        /// console and to the log instead.
        /// </summary>
        protected override void Process(List<GatewayDetailsModel> queueItem)
        {
            try
            {
                string filepath = GetFilePath();

                // StreamWriter with a path creates or truncates the file, replacing the earlier
                // snapshot.
                using (StreamWriter writer = new StreamWriter(filepath))
                using (CsvWriter csv = new CsvWriter(writer))
                {
                    // The header comes from the model type's members, so the file has a header
                    // even when the list is empty.
                    csv.WriteHeader<BelbeZo.Models.GatewayDetailsModel>();
                    csv.NextRecord();
                    foreach (BelbeZo.Models.GatewayDetailsModel detail in queueItem)
                    {
                        csv.WriteRecord(detail);
                        csv.NextRecord();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e + "GatewayPersistenceManager:Process, Error occured while storing Gateway model data.");
                Log.Instance.Logger.Error(e.Message, e);
            }
        }

        private static string GetFilePath()
        {
            // Files go in a BelbeZo folder under shared application data, created if missing.
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BelbeZo";

            if (!Directory.Exists(appDataFolderPath))
            {
                Directory.CreateDirectory(appDataFolderPath);
            }

            // Every write goes to the same fixed file name.
            return appDataFolderPath + @"\GatewayDetails.csv";
        }
    }
}
