/*
 * Declares the delegate signature for handlers that take a sender and DataEventArgs.
 */
namespace Beldevia {
	public delegate void Event_OnDataEventHandler(object sender, DataEventArgs e);
}
