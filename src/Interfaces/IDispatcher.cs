/*
 * Declares an internal contract whose single send method takes a message.
 */
using BelbeZo.Utils;

namespace BelbeZo.Interfaces
{
	interface IDispatcher
	{
		void send(message cmd);
	}
}
