/*
 * Event payload type that carries no data beyond what EventArgs provides.
 */
using System;

namespace BelbeZo
{
    public class DispnserEventArgs : EventArgs
    {
        public DispnserEventArgs()
        {
        }
    }
}
