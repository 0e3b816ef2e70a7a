/*
 * Holds paired sensor readings as two doubles and defines a manager that polls a gateway from a
 * worker thread. The worker loop keeps calling gatewayManager.getCount for as long as the flag set
 * true in the constructor stays true.
 */
using System.Threading;

namespace BelbeZo
{
    public class sensor
    {
        private double value1;
        private double value2;
        public sensor()
        {
            value1 = 0;
            value2 = 0;
        }
        /// <summary>
        /// A single reading fills both values, so new sensor(3.5) returns 3.5 from getValue1 and
        /// getValue2.
        /// </summary>
        public sensor(double val)
        {
            value1 = val;
            value2 = val;
        }
        public sensor(double val1, double val2)
        {
            this.value1 = val1;
            this.value2 = val2;
        }
        public double getValue1() { return value1; }
        public double getValue2() { return value2; }

        /// <summary>
        /// Only value1 is reset; value2 keeps its last value.
        /// </summary>
        public void clearValue()
        {
            value1 = 0;
        }

        public void setValue1(double val)
        {
            value1 = val;
        }
        public void setValue2(double val)
        {
            value2 = val;
        }
    }

    class SensorsManager
    {
        /// <summary>
        /// Volatile, so a write from another thread is seen by the loop in sensorTask and ends it.
        /// </summary>
        private volatile bool sensorThreadStarted;
        private Thread sensorThread;
        private Home parent;
        private GatewayManager gatewayManager;

        public SensorsManager(Home f, GatewayManager gm)
        {
            sensorThreadStarted = true;
            sensorThread = new Thread(new ThreadStart(sensorTask));
            parent = f;
            gatewayManager = gm;
        }

        private void sensorTask()
        {
            while (sensorThreadStarted)
            {
                gatewayManager.getCount();
            }
        }
    }
}
