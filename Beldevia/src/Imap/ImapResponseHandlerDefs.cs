using Beldevia.Imap;

namespace Beldevia.Imap
{
	/// <summary>
	/// Callbacks for parsed server replies; each takes the response by ref, so a handler can change
	/// or replace what the caller then holds.
	/// </summary>
	public delegate void Response_ProcessCapabilityHandler( ref CapabilityResponse p0 );
	public delegate void Response_ProcessExistsHandler( string p0, ref NumberResponse p1 );
	public delegate void Response_ProcessExpungeHandler( string p0, ref NumberResponse p1 );
	public delegate void Response_ProcessFetchHandler( string p0, ref FetchResponse p1 );
	public delegate void Response_ProcessFlagsHandler( string p0, ref FlagsResponse p1 );
	public delegate void Response_ProcessListHandler( ref ListResponse p0 );
	public delegate void Response_ProcessLsubHandler( ref ListResponse p0 );
	public delegate void Response_ProcessMailboxStatusHandler( ref MailboxStatusResponse p0 );
	public delegate void Response_ProcessRecentHandler( string p0, ref NumberResponse p1 );
	public delegate void Response_ProcessSearchHandler( string p0, ref SearchResponse p1 );
	/// <summary>
	/// The status handler also gets the command data by ref, so a handler can change the command as
	/// well as the reply.
	/// </summary>
	public delegate void Response_ProcessStatusHandler( ref ImapCommandData p0, ref StatusResponse p1 );
}
