/*
 * Declares the delegate signature for handlers that take a sender and ServerErrorEventArgs.
 */
namespace Beldevia {
	public delegate void Event_OnServerErrorEventHandler(object sender, ServerErrorEventArgs e);
}
