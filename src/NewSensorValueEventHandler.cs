/*
 * Declares the handler delegate type that receives a sender and SensorEventArgs.
 */
namespace BelbeZo
{
    public delegate void NewSensorValueEventHandler(object sender, SensorEventArgs e);
}
