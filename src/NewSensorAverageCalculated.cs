/*
 * Declares the handler delegate type that receives a sender and SensorAveEventArgs.
 */
namespace BelbeZo
{
	public delegate void NewSensorAverageCalculated(object sender, SensorAveEventArgs e);

}
