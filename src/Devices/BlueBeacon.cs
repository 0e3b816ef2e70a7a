/*
 * Drives a beacon node whose name selects its colour channel. Intensity upper-cases the name and
 * hands the level to the matching CoapActuator setter, each of which puts its own fixed text
 * payload to the node's url. The level is recorded in intensity even when the name matches no case
 * and nothing is sent.
 */
using System;
using System.Net.Sockets;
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
    internal class BlueBeacon : CoapActuator
    {
        public BlueBeacon()
        {

        }

        public BlueBeacon(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            CoapDispatch _coapDispatcher,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        public override void Intensity(int val, int at)
        {

            // Matching goes through this upper-cased copy, so a node named "Red" or "red" takes
            // the RED case.
            string nodeName = name.ToUpper();

            switch (nodeName)
            {
                case "RED":
                    {
                        setRedBeacon(val, 0);
                        break;
                    }
                case "GREEN":
                    {
                        setGreenBeacon(val, 0);
                        break;
                    }
                case "BLUE":
                    {
                        setBlueBeacon(val, 0);
                        break;
                    }
                case "WHITE":
                    {
                        setWhiteBeacon(val, 0);
                        break;
                    }
                case "COOL":
                    {
                        // Cool and warm get 0, 250 and 0 as extra arguments; only setWarm uses one
                        // of them, the last, which it sends after at.
                        setCool(val, 0, 250, 0);
                        break;
                    }
                case "WARM":
                    {
                        setWarm(val, 0, 250, 0);
                        break;
                    }
                case "INTNS":
                    {
                        setChannel1(val, 0);
                        break;
                    }

            }

            this.intensity = val;
        }

        internal override void SetPresentValue<T>(T value)
        {
        }
    }
}
