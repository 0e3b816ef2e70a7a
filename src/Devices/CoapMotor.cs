/*
 * Controls a motorised shade node on a gateway in two ways. Position moves (Ki, Open, Close,
 * GoToPosition, Stop) are text payloads put to the motor's CoAP url, and all but Stop record the
 * requested position in intensity. Naming, grouping, winking and intermediate-position requests go
 * instead as slash-separated commands through the parent gateway's insertCommand, addressed by the
 * node number parsed from hexadecimal. Groups maps group id to priority; UpdateToGroup reads it,
 * but no method of this class adds to it. SetName completes a rename started by AddLabel when a
 * popup was given.
 */
using BelbeZo.Dispatcher;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BelbeZo.Devices
{
    public class CoapMotor : CoapActuator
    {
        public MotorNamePopup MotorNamePopup;
        // group id, priority
        public Dictionary<int, int> Groups { get; set; }

        /// <summary>
        /// Groups is created in both constructors, so UpdateToGroup can enumerate it without a null
        /// check.
        /// </summary>
        public CoapMotor()
        {
            Groups = new Dictionary<int, int>();
        }

        public CoapMotor(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {
            Groups = new Dictionary<int, int>();
        }

        public override void Intensity(int val, int at)
        {
            name.ToUpper();
            string value = ",10,uuid," + uuid + ",n," + name + ",u,NA,cl," + _class
                + ",m,0,a,100,ca,10" +
                ",type,percent,vs,sdn.move.to,vi," + kelvin + ",at,500,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = val;
        }

        /// <summary>
        /// Primary function for position motor
        /// </summary>
        /// <param name="k">0%(closed) to 100%(open) position value</param>
        /// <param name="i">intensity value</param>
        /// <param name="at">attime</param>
        public override void Ki(int k, int i, int at)
        {
            name.ToUpper();
            // The position is kept in kelvin and sent after vi; the at argument is not sent, and
            // the payload always carries 500.
            kelvin = k;
            intensity = i;

            string value = ",10,uuid," + uuid + ",n," + name + ",u,NA,cl," + _class
                + ",m,0,a,100,ca,10" +
                ",type,percent,vs,sdn.move.to,vi," + kelvin + ",at,500,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        internal void Open()
        {
            name.ToUpper();
            // Intensity records the position moved to: 100 percent on Open, 0 on Close.
            string value = ",10,uuid," + uuid + ",vs,sdn.move.up,vi,100,type,percent,n," + name + ",u,NA,cl," + _class +
                ",m,0,a,100,ca,10,limit,12758,percent,100,pulse,2000,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = 100;
        }

        internal void Close()
        {
            name.ToUpper();
            string value = ",10,uuid," + uuid + ",vs,sdn.move.down,vi,0,type,percent,n," + name + ",u,NA,cl," + _class +
                ",m,0,a,100,ca,10,limit,12758,percent,0,pulse,2000,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = 0;
        }

        /// <summary>
        /// The percentage appears twice in the payload, after vi and after percent, and is stored
        /// in intensity unchecked: 40 sends vi,40 and percent,40.
        /// </summary>
        internal void GoToPosition(int positionPercentage)
        {
            string value = ",10,uuid," + uuid +
                ",vs,sdn.move.to,vi," + positionPercentage + ",type,percent,n," + name + ",u,NA,cl," + _class +
                ",m,0,a,100,ca,10,limit,12758,percent," + positionPercentage + ",pulse,2000,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = positionPercentage;
        }

        /// <summary>
        /// This class's own flag, separate from the base one, so base and motor toggling never
        /// share state.
        /// </summary>
        bool toggle = false;

        public override void Toggle()
        {
            int val = 0;

            if (toggle)
            {
                toggle = false;
            }
            else
            {
                toggle = true;
                val = 100;
            }

            // The position and the recorded intensity alternate between 100 (open) and 0 (closed).
            Ki(val, val, 0);
        }


        #region Combine with Move command
        /// <summary>
        /// vi and percent are left empty in the payload. intensity is not changed, so it keeps the
        /// last requested position.
        /// </summary>
        internal void Stop()
        {
            string value = ",10,uuid," + uuid
                + ",vs,sdn.move.stop,vi,,type,percent,n," + name + ",u,NA,cl," + _class +
                ",m,0,a,100,ca,10,limit,12758,percent,,pulse,2000,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }
        #endregion Combine with Move command


        /// <summary>
        /// NodeAddress is read as hexadecimal and sent in decimal: "1A" gives "motor/wink/26". An
        /// address that is not hex is logged and nothing is sent.
        /// </summary>
        internal void Wink()
        {

            int nodeNumber;
            if (!int.TryParse(NodeAddress, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            string command = "motor/wink/" + nodeNumber;
            var gateway = GetParentGateway();
            gateway.insertCommand(command, null);
        }
        /// <summary>
        /// The popup is stored before the address is checked, so a later SetName still reports to
        /// it. Node "0F" with label "Kitchen" gives "motor/set/label/15/Kitchen". A parse failure
        /// goes to the console, not the log.
        /// </summary>
        internal void AddLabel(string labelText, MotorNamePopup namePopup = null)
        {
            this.MotorNamePopup = namePopup;

            int nodeNumber;
            if (!int.TryParse(NodeAddress, NumberStyles.HexNumber, null, out nodeNumber))
            {
                System.Console.WriteLine("Failed to parse node address.");
                return;
            }

            string command = "motor/set/label/" + nodeNumber + "/" + labelText;
            var gateway = GetParentGateway();
            gateway.insertCommand(command, null);
        }

        /// <summary>
        /// Takes the name the motor now reports and, when AddLabel was given a popup, passes it
        /// there to confirm the rename.
        /// </summary>
        internal void SetName(string motorName)
        {
            name = motorName;

            if (MotorNamePopup != null)
                MotorNamePopup.checkMotorNameSaved(name);
        }

        /// <summary>
        /// Sends "motorgroup/remove/&lt;node&gt;/&lt;group&gt;"; Groups itself is left unchanged.
        /// </summary>
        internal void RemoveFromGroup(int groupID)
        {
            var gateway = GetParentGateway();

            int nodeNumber;
            if (!int.TryParse(NodeAddress, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            string command = "motorgroup/remove/" + nodeNumber + "/" + groupID;
            gateway.insertCommand(command, null);
        }

        internal void UpdateToGroup(int groupID, int priority)
        {
            var gateway = GetParentGateway();

            // Check if the motor is already assigned to the group
            // if yes, first remove it from the group
            // and then add it to the group as per new priority

            foreach (int grpID in Groups.Keys)
            {
                if (groupID == grpID)
                {
                    // Removal and its pause happen only when Groups already lists this id. The
                    // pause spaces the remove from the add that follows, and the break ends the
                    // loop.
                    RemoveFromGroup(groupID);
                    // Give a break of 200ms 
                    System.Threading.Thread.Sleep(200);
                    break;
                }
            }

            int nodeNumber;
            if (!int.TryParse(NodeAddress, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            // Node "1A", group 2 and priority 1 give "motorgroup/add/26/2/1".
            string command = "motorgroup/add/" + nodeNumber + "/" + groupID + "/" + priority;
            gateway.insertCommand(command, null);
        }

        /// <summary>
        /// Any value Convert.ToInt32 accepts becomes the recorded position; others make it throw.
        /// </summary>
        internal override void SetPresentValue<T>(T value)
        {
            intensity = Convert.ToInt32(value);
        }

        public MotorNamePopup motorNamePopup { get; set; }

        /// <summary>
        /// Unlike the methods above, these four take the motor id in hexadecimal as an argument
        /// instead of reading NodeAddress. Each sends
        /// "motor/&lt;action&gt;/ip/&lt;node&gt;/&lt;position&gt;" with the position unchanged, so
        /// "0F" and 2 give "motor/get/ip/15/2".
        /// </summary>
        internal void GetIPValues(string motor_id_in_hex, int IntermediatePosition)
        {
            int nodeNumber;

            if (!int.TryParse(motor_id_in_hex, System.Globalization.NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            var gateway = GetParentGateway();

            string command = "motor/get/ip/" + nodeNumber + "/" + IntermediatePosition;
            gateway.insertCommand(command, null);
        }


        internal void IPSettingstoMotorPosition(string motor_id_in_hex, int IntermediatePosition)
        {

            int nodeNumber;

            if (!int.TryParse(motor_id_in_hex, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            var gateway = GetParentGateway();

            string command = "motor/set/ip/" + nodeNumber + "/" + IntermediatePosition;
            gateway.insertCommand(command, null);
        }

        internal void SendMotortoIP(string motor_id_in_hex, int IntermediatePosition)
        {
            int nodeNumber;
            if (!int.TryParse(motor_id_in_hex, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            var gateway = GetParentGateway();

            string command = "motor/goto/ip/" + nodeNumber + "/" + IntermediatePosition;
            gateway.insertCommand(command, null);
        }

        internal void ResetIP(string motor_id_in_hex, int IntermediatePosition)
        {
            int nodeNumber;
            if (!int.TryParse(motor_id_in_hex, NumberStyles.HexNumber, null, out nodeNumber))
            {
                SingletonBase<Log>.Instance.Logger.Error("Failed to parse name. Provide correct hexadecimal format name");
                return;
            }

            var gateway = GetParentGateway();

            string command = "motor/reset/ip/" + nodeNumber + "/" + IntermediatePosition;
            gateway.insertCommand(command, null);
        }

    }
}
