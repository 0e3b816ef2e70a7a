/*
 * Declares an internal contract of five commands, three taking an integer egress or index.
 */
namespace BelbeZo.Interfaces
{
	interface IActuator
	{
		void BlinkWarn(int egress);

		void BlinkRelinquish(int egress);

		void Kelvin(int k, int at);

		void Ki(int k, int i, int at);

		void Toggle();
	}
}
