/*
 * Base for lights, beacons and motors behind a gateway. Each holds its CoAP url, identity and last
 * known intensity and colour temperature. It changes the device by putting a comma-separated ASCII
 * payload to that url through Helpers.DoPutRequest. Subclasses override Intensity, Ki, Toggle and
 * SetPresentValue. The base Toggle reaches the device only through the virtual Intensity, so it
 * follows whichever override is in place. The colour setters build fixed payloads that vary only
 * in level and fade time; the beacon ones pass the ContentType property where the others pass 0.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Windows.Forms;
using BelbeZo;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using Newtonsoft.Json.Linq;
using CoAP.Server.Resources;
using CoAP.Server;
using CoAP;
using PeterO.Cbor;
using BelbeZo.Dispatcher;

namespace BelbeZo.Devices
{
    public abstract class CoapActuator : Interfaces.IActuator
    {
        public enum Type
        {
            I,
            KI,
            R,
            G,
            B,
            W,
            RGBW
        }

        public gateway parentGateway = null;
        public string linkID { get; set; }
        public string _class { get; set; }
        public string url { get; set; }
        public string uuid { get; set; }
        public string Version { get; set; }
        public string multiplier { get; set; }
        public int intensity { get; set; }
        public int kelvin { get; set; }
        public int max { get; set; }
        public int min { get; set; }
        public int at { get; set; }
        public string name { get; set; }
        public Type type { get; set; }
        public string deviceType { get; set; }
        public string protocol { get; set; }
        public int ContentType { get; set; }
        public string SerialNumber { get; set; }
        public string HardwareVersion { get; set; }
        public string NodeAddress { get; set; }
        public string updatedname { get; set; }

        public int rssi = 0;
        public long rssiTmvl = 0;

        /// <summary>
        /// Default identity set by both constructors. The full constructor overwrites url, name,
        /// class, uuid and gateway right after, while kelvin keeps 2800 until a Kelvin or Ki call.
        /// </summary>
        private void common()
        {
            url = "coap://192.168.1.100:5683/prirotec/actuators/NAN";
            name = "NAN";
            uuid = "0000-00-000000000000";
            linkID = "xxxxxxx";
            _class = "";
            multiplier = "0";
            kelvin = 2800;
            parentGateway = null;

        }

        public CoapActuator()
        {
            common();
        }

        public virtual void Intensity(int i, int at)
        {
            Console.WriteLine("I AM A COAP LIGHT INTENSITY");
            Console.WriteLine("I AM A COAP LIGHT INTENSITY");
        }

        public CoapActuator(string _name, string deviceClass, string _uuid, string ipAddress, gateway _gateway, string uri)
        {
            common();
            NodeAddress = ExtractNodeID(uri);
            url = "coap://" + ipAddress + ":5683" + uri;
            name = _name;
            _class = deviceClass;
            uuid = _uuid;
            parentGateway = _gateway;
        }

        /// <summary>
        /// Takes the fourth '/'-separated part: "/prirotec/actuators/1A" splits into "",
        /// "prirotec", "actuators", "1A". A uri with fewer parts throws inside the try, is logged,
        /// and yields an empty string.
        /// </summary>
        string ExtractNodeID(string uri)
        {
            string[] items = uri.Split('/');
            try
            {
                return items[3].ToString();
            }

            catch (Exception ex)
            {
                SingletonBase<Log>.Instance.Logger.Error(ex.Message, ex);
                return string.Empty;
            }
        }

        public void BlinkWarn(int egress)
        {

        }
        public void BlinkRelinquish(int egress)
        {
        }

        /// <summary>
        /// Maps a 0-100 percentage to a temperature. 0 gives 2700 and 100 gives 5800; any other k
        /// gives k*3000/100+2700 in integer math, so 50 gives 4200 and 33 gives 3690. The stored
        /// intensity goes along after pi, so the level is resent unchanged.
        /// </summary>
        public void Kelvin(int k, int at)
        {
            name.ToUpper();

            if (k == 0)
            {
                k = 2700;
            }
            else if (k == 100)
            {
                k = 5800;
            }
            else
            {
                k = (k * 3000 / 100) + 2700;
            }
            kelvin = k;
            string value = ",10,uuid," + uuid + ",n," + name + ",u,K,cl," + _class + ",m,0,a,100,ca,10,pi," + intensity.ToString() + ",vi," + kelvin.ToString() + ",at,"+at.ToString()+",";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        /// <summary>
        /// Unlike Kelvin, k is sent as given. i goes out after pi without being stored in
        /// intensity; the overrides in subclasses store both.
        /// </summary>
        public virtual void Ki(int k, int i, int at)
        {
            name.ToUpper();

            kelvin = k;

            string value = ",10,uuid," + uuid + ",n," + name + ",u,K,cl," + _class + ",m,0,a,100,ca,10,pi,"+ i.ToString() + ",vi," + kelvin.ToString() + ",at,"+at.ToString()+",";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        public virtual void Color(int red, int green, int blue, int white, int _intensity, int at)
        {
        }

        /// <summary>
        /// Sends two PUTs in order to the same url: the cool payload first, then the warm one.
        /// </summary>
        public void setCoolWarm(int c, int w, double lw, double wd, double ft)
        {
            setCool(c, lw, wd, ft);
            setWarm(w, lw, wd, ft);
        }

        /// <summary>
        /// Sends c as the intensity of a 4000 K command; the rest of the payload is fixed, and lw,
        /// wd and ft are not used.
        /// </summary>
        public void setCool(int c, double lw, double wd, double ft)
        {
            string value = ",10,uuid,2001-17-5410ec01d6e4,n,d0.1_TrofferLight,u,K,cl,color,m,0,a,100,ca,10,pi," + c + ",vi,4000,at,500,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        /// <summary>
        /// w goes after pi and ft after at. lw and wd are not used, and everything else in the
        /// payload is fixed, including the name warm and the uuid.
        /// </summary>
        public void setWarm(int w, double lw, double wd, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,warm,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi," + w.ToString() + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        /// <summary>
        /// The four beacon setters and setChannel1 share one fixed payload that differs only in the
        /// name after n. val goes after pi and ft after at, and ContentType is passed to
        /// DoPutRequest.
        /// </summary>
        public void setRedBeacon(int val, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,red,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi,"
                    + val + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, ContentType);
        }


        public void setGreenBeacon(int val, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,green,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi,"
                    + val + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, ContentType);
        }


        public void setBlueBeacon(int val, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,blue,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi,"
                    + val + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, ContentType);
        }

        public void setWhiteBeacon(int val, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,white,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi,"
                    + val + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, ContentType);
        }

        public void setChannel1(int val, double ft)
        {
            string value = ",21,uuid,0000111401-11-5410ec01d6e4,n,intns,u,CW/WW,v23l,bv0,s,20l,t,1l,sv,Whatever,cl,color,m,1,a,100,ca,10,cn,gw,mn,MDL12345,mp,130,pp,100,pi,"
                    + val + ",op,0,ii,5,at," + ft.ToString() + ",ar,1,pd,0,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, ContentType);
        }

        /// <summary>
        /// On/off state of the base Toggle; CoapMotor keeps its own separate flag.
        /// </summary>
        bool toggle = false;

        public gateway GetParentGateway()
        {
            return parentGateway;
        }

        /// <summary>
        /// Default implementation is to toggle the state of the device between ON/OFF
        /// </summary>
        public virtual void Toggle()
        {
            // The first call sends 255, the next 0, and so on in turn.
            int val = 0;
            if (toggle)
            {
                toggle = false;
            }
            else
            {
                toggle = true;
                val = 255;
            }
            
            Intensity(val, 0);
        }

        public int GetRssi()
        {
            return rssi;
        }

        public long GetRssiTmvl()
        {
            return rssiTmvl;
        }

        internal void SetRssi(int rssiValue)
        {
            rssi = rssiValue;
        }

        internal void SetRssiTmvl(long rssiTmvlValue)
        {
            rssiTmvl = rssiTmvlValue;
        }

        /// <summary>
        /// Receives a device's reported state; each subclass decides what, if anything, to store.
        /// </summary>
        internal abstract void SetPresentValue<T>(T value);
    }
}
