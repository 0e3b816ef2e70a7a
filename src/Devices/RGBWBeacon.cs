using System;
using System.Text;
using BelbeZo.Utils;

namespace BelbeZo.Devices
{
    /// <summary>
    /// Beacon with red, green, blue and white channels, all set in one command together with
    /// the intensity and fade time.
    /// </summary>
    internal class RGBWBeacon : CoapActuator
    {
        public RGBWBeacon()
        {

        }

        public RGBWBeacon(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        public override void Color(int red, int green, int blue, int white, int _intensity, int at)
        {
            // Comma payload with uuid, name, unit rgbw, class, the four channels in r, g, b and w,
            // the intensity in pi and the fade time in at.
            string value = ",13,uuid," + uuid + ",n," + name + ",u,rgbw,cl," + _class + ",m,0,a,100,ca,10,r,"
                + red + ",g," + green + ",b," + blue + ",w," + white + ",pi," + _intensity + ",at," + at + ",";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            this.intensity = _intensity;
        }

        internal override void SetPresentValue<T>(T value)
        {
            intensity = Convert.ToInt32(value);
        }
    }
}
