/*
 * Declares the handler delegate type that receives a sender and GwEventArgs.
 */
namespace BelbeZo
{
    public delegate void ConnectionTimeoutEventHandler(object sender, GwEventArgs e);
}
