using System;
using System.Text;
using BelbeZo.Utils;

namespace BelbeZo.Devices
{
    /// <summary>
    /// Single-channel dimmable fixture: only the intensity is sent, in pi, with the caller's at.
    /// </summary>
    class MonoLight : CoapActuator
    {
        public MonoLight()
        {

        }

        public MonoLight(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        public override void Intensity(int val, int at)
        {
            // Comma payload with uuid, name, unit I, class, the intensity in pi and the fade time
            // in at.
            string value = ",9,uuid," + uuid + ",n," + name + ",u,I,cl," + _class + ",m,0,a,100,ca,10,pi,"
                + val + ",at," + at + ",";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = val;
        }

        internal override void SetPresentValue<T>(T value)
        {
            intensity = Convert.ToInt32(value);
        }
    }
}
