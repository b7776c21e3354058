/*
 * Callback signatures for parsed IMAP server responses; handlers tied to a mailbox also receive
 * its name as inMailbox, and each response is passed by ref, so a handler can modify or replace
 * the caller's variable.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public delegate void Response_ProcessCapabilityHandler( ref CapabilityResponse inResponse );
	public delegate void Response_ProcessExistsHandler( string inMailbox, ref NumberResponse inResponse );
	public delegate void Response_ProcessExpungeHandler( string inMailbox, ref NumberResponse inResponse );
	public delegate void Response_ProcessFetchHandler( string inMailbox, ref FetchResponse inResponse );
	public delegate void Response_ProcessFlagsHandler( string inMailbox, ref FlagsResponse inResponse );
	public delegate void Response_ProcessListHandler( ref ListResponse inResponse );
	public delegate void Response_ProcessLsubHandler( ref ListResponse inResponse );
	public delegate void Response_ProcessMailboxStatusHandler( ref MailboxStatusResponse inResponse );
	public delegate void Response_ProcessRecentHandler( string inMailbox, ref NumberResponse inResponse );
	public delegate void Response_ProcessSearchHandler( string inMailbox, ref SearchResponse inResponse );
	/// <summary>
	/// The status handler is the only one that also gets the issuing command, likewise by ref.
	/// </summary>
	public delegate void Response_ProcessStatusHandler( ref ImapCommandData inCommand, ref StatusResponse inResponse );
}
