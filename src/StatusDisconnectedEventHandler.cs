/*
 * Declares a handler delegate with plain System.EventArgs, so no event data is passed.
 */
using System;

namespace BelbeZo
{
    public delegate void StatusDisconnectedEventHandler(object sender, EventArgs e);
}
