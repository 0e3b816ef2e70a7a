/*
 * Declares the handler delegate type that receives a sender and DispnserEventArgs.
 */
namespace BelbeZo
{
    public delegate void DispenserEventReceivedHandler(object sender, DispnserEventArgs e);
}
