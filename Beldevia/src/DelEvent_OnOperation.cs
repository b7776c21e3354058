/*
 * Declares the delegate signature for handlers that take a sender and OperationEventArgs.
 */
namespace Beldevia {
	public delegate void Event_OnOperationEventHandler(object sender, OperationEventArgs e);
}
