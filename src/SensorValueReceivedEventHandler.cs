/*
 * Declares the handler delegate type that takes the same SensorEventArgs as
 * NewSensorValueEventHandler.
 */
namespace BelbeZo
{
    public delegate void SensorValueReceivedEventHandler(object sender, SensorEventArgs e);
}
