namespace Beldevia.Mime
{
	///----------------------------------------------------------------------------
	/// Class:		MessagePartEnumerator
	///
	/// Description:
	///		Use this class to request an enumeration of the parts on this message.
	///
	///----------------------------------------------------------------------------
	public abstract class MessagePartEnumerator : System.IDisposable
	{
		// Protected Data Members
		protected Message mMessage;
		
		//
		// Pure Virtual Member Functions
		//
		// Any class that subclasses this class MUST define these methods
		//
		protected abstract void OnContacts( ContactList inContactList, uint inOptions );
		protected abstract void OnSubject( string inSubject );
		protected abstract void OnPlainTextPart( MessagePart inPart, PlainTextPartData inPartData );
		protected abstract void OnUnicodePlainTextPart( MessagePart inPart, UnicodeTextPartData inPartData );
		protected abstract void OnHtmlTextPart( MessagePart inPart, HtmlTextPartData inPartData );
		protected abstract void OnDataPart( MessagePart inPart, DataPartData inPartData );
		protected abstract void OnCompositePartStart( MessagePart inPart, CompositePartData inPartData );
		protected abstract void OnCompositePartEnd( MessagePart inPart, CompositePartData inPartData );

		///---------------------------------------------------------------------------
		/// Function:	MessagePartEnumerator
		///
		/// Description:
		///		Creates an enumerator object attached to the message whose parts
		///		are to be examined.
		///
		///---------------------------------------------------------------------------
		public MessagePartEnumerator( Message inMessage )
		{
			// Wraps the caller's message in a new Message, so the enumerator holds its own wrapper
			// rather than the one passed in.
			mMessage	= new Message( inMessage );
		}

		///---------------------------------------------------------------------------
		/// Function:	Copy Constructor
		///
		/// Description:
		///		Copy constructor; copies nothing.
		///
		///---------------------------------------------------------------------------
		protected MessagePartEnumerator( ref MessagePartEnumerator s )
		{
		}
		
		///---------------------------------------------------------------------------
		/// Function:	Empty Constructor
		///
		/// Description:
		///		Empty constructor; leaves the message unset.
		///
		///---------------------------------------------------------------------------
		protected MessagePartEnumerator()
		{
		}

		///---------------------------------------------------------------------------
		/// Function:	Process HeaderFields
		///
		/// Description:
		///		Enumerates the header fields in a message.  By default, only processes
		///		the address lists and subject field.
		///
		///---------------------------------------------------------------------------
		protected virtual void ProcessHeaderFields( )
		{
			// Each address-list header field gets its own OnContacts call, even when the field
			// holds nothing usable.
			ProcessContacts( (uint)EnumMessageFieldType.From );
			ProcessContacts( (uint)EnumMessageFieldType.To );
			ProcessContacts( (uint)EnumMessageFieldType.CC );
			ProcessContacts( (uint)EnumMessageFieldType.Sender );
			ProcessContacts( (uint)EnumMessageFieldType.ReplyTo );
			ProcessContacts( (uint)EnumMessageFieldType.BCC );
			
			string theSubject;
			
			// OnSubject is skipped when GetField returns null.
			theSubject = mMessage.GetField( null, (uint)EnumMessageFieldType.Subject );
			
			if ( theSubject != null )
				OnSubject( theSubject );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	ProcessContacts
		///
		/// Description:
		///		Given an option for a field containing a contact list, this method
		///		reads the associated header value into a local contact list
		///		object and calls the OnContacts method.  If for some reason
		///		it cannot retrieve the contact list, it adds one entry to the
		///		list with the address "noone@nowhere" and the raw header
		///		value of that field as the real name.
		///
		///---------------------------------------------------------------------------
		protected virtual void ProcessContacts( uint inOptions )
		{
			ContactList theList = new ContactList();
			
			try {
				// On success this replaces the empty list made above, which is released. On failure
				// the empty list is kept and gets one fallback entry, so OnContacts still sees the field.
				ContactList theCopy = mMessage.CopyContactList( inOptions );
				theList.Dispose( );
				theList = theCopy;
			}
			catch( Exception )
			{
				string theEmail			= "noone@nowhere";
				// The raw header text becomes the real name of the fallback entry, so a field that
				// cannot be parsed as addresses is still passed on.
				string theRealName	= mMessage.GetField( null, inOptions );
				
				theList.AddContact( theRealName, theEmail, 0 );
			}
			
			if ( theList != null )
				OnContacts( theList, inOptions );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	ProcessMessageParts
		///
		/// Description:
		///		This method enumerates over parts in the attached message.  It calls
		///		pre- and post-process methods to allow subclasses to perform special
		///		processing.
		///
		///---------------------------------------------------------------------------
		protected virtual void ProcessMessageParts( )
		{
			PreProcessMessageParts( );
			
			// Enumeration starts at the root part; nested parts are reached when the part data
			// calls back through ProcessMessagePartInternal.
			MessagePart	theRoot = new MessagePart( mMessage.GetRootPart( 0 ) );
			
			ProcessMessagePart( theRoot );
			
			PostProcessMessageParts( );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	PreProcessMessageParts
		///
		/// Description:
		///		This is an empty function that subclasses can use if they wish to
		///		perform some action prior to part enumeration.
		///
		///---------------------------------------------------------------------------
		protected virtual void PreProcessMessageParts( )
		{
		}

		///---------------------------------------------------------------------------
		/// Function:	PostProcessMessageParts
		///
		/// Description:
		///		This is an empty function that subclasses can use if they wish to
		///		perform some action after part enumeration.
		///
		///---------------------------------------------------------------------------
		protected virtual void PostProcessMessageParts( )
		{
		}
		
		///---------------------------------------------------------------------------
		/// Function:	ProcessMessagePart
		///
		/// Description:
		///		Determines the type of message part, reads the part's data, and calls
		///		the corresponding OnXXnnnn method for that part type.
		///
		///---------------------------------------------------------------------------
		protected virtual void ProcessMessagePart( MessagePart inPart )
		{
			PartData	theData = null;
			
			try {
				// Any exception while reading or dispatching a part is swallowed, so one bad part
				// ends only its own branch and the walk of its siblings goes on.
				inPart.GetData( ref theData, 0 );
				
				// The part data picks which OnXXX callback runs, through the internal forwarding
				// methods below.
				theData.ProcessWithEnumerator( inPart, this );
			}
			catch ( Exception ) {}
		}

		private void DefaultCtor()
		{
		}

		///---------------------------------------------------------------------------
		/// Function:	Enumerate
		///
		/// Description:
		///		Public interface to part enumeration.
		///
		///---------------------------------------------------------------------------
		public void Enumerate( )
		{
			// Headers are always reported before any part callback fires.
			ProcessHeaderFields( );
			ProcessMessageParts( );
		}
		
		/// <summary>
		/// These internal forwarders let part data classes in this assembly reach the protected
		/// abstract callbacks.
		/// </summary>
		internal void OnPlainTextPartInternal( MessagePart inPart, PlainTextPartData inPartData )
		{
			OnPlainTextPart( inPart, inPartData );
		}

		internal void OnUnicodePlainTextPartInternal( MessagePart inPart, UnicodeTextPartData inPartData )
		{
			OnUnicodePlainTextPart( inPart, inPartData );
		}

		internal void OnHtmlTextPartInternal( MessagePart inPart, HtmlTextPartData inPartData )
		{
			OnHtmlTextPart( inPart, inPartData );
		}

		internal void OnDataPartInternal( MessagePart inPart, DataPartData inPartData )
		{
			OnDataPart( inPart, inPartData );
		}

		internal void OnCompositePartStartInternal( MessagePart inPart, CompositePartData inPartData )
		{
			OnCompositePartStart( inPart, inPartData );
		}

		internal void OnCompositePartEndInternal( MessagePart inPart, CompositePartData inPartData )
		{
			OnCompositePartEnd( inPart, inPartData );
		}
		
		internal void ProcessMessagePartInternal( MessagePart inPart )
		{
			ProcessMessagePart( inPart );
		}

		///---------------------------------------------------------------------------
		/// Function:	Dispose
		///
		/// Description:
		///		Perform object specific disposal tasks.
		///
		///---------------------------------------------------------------------------
		protected virtual void Dispose( bool disposing )
		{
			if ( disposing && mMessage != null )
				mMessage.Dispose( );
		}

		public void Dispose()
		{
			// Perform tasks for disposing of managed and unmanaged resources.
			Dispose( true );
			// Dispose(bool) releases the message wrapper; subclasses that own more must override it.
			System.GC.SuppressFinalize( this );
		}
	}
}
