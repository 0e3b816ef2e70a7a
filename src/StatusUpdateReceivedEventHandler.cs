/*
 * Declares the handler delegate type that receives a sender and StatusEventArgs.
 */
namespace BelbeZo
{
    public delegate void StatusUpdateReceivedEventHandler(object sender, StatusEventArgs e);
}
