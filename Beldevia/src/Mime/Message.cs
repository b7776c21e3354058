using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace Beldevia.Mime
{
	///----------------------------------------------------------------------------
	/// Class:		Message
	///
	/// Description:
	///		Wrapper for a MIME message: its header fields, contact lists and body.
	///
	///----------------------------------------------------------------------------
	public class Message : BaseObject
	{
		// Header names by EnumMessageFieldType value.
		private static readonly string[] sFieldNames = {
			null, "From", "To", "Cc", "Sender", "Reply-To", "Bcc", "Subject", "MIME-Version", "X-Priority" };

		public Message( byte[] inData ) : this( inData, 0 )
		{
		}

		/// <summary>
		/// Parses a message, or a header block alone.
		/// </summary>
		public unsafe Message( byte[] inData, uint inOptions ) : base( NativeMethods.Add( Parse( inData ) ) )
		{
		}

		/// <summary>
		/// A new message whose body is inPart.
		/// </summary>
		public unsafe Message( MessagePart inPart, uint inOptions )
			: base( NativeMethods.Add( new MimeMessage { Body = inPart.Entity } ) )
		{
		}

		/// <summary>
		/// Shares the message of inMessage.
		/// </summary>
		public unsafe Message( Message inMessage ) : base( NativeMethods.AddReference( inMessage.mObject ) )
		{
		}

		private static MimeMessage Parse( byte[] inData )
		{
			try
			{
				return MimeMessage.Load( new MemoryStream( inData ) );
			}
			catch ( FormatException )
			{
				throw new Exception( (int)ResultCodes.IncorrectParameter );
			}
		}

		internal unsafe MimeMessage Mime
		{
			get { return NativeMethods.Get<MimeMessage>( mObject ); }
		}

		private static string FieldName( string inName, uint inField )
		{
			if ( inName != null )
				return inName;
			if ( inField == 0 || inField >= sFieldNames.Length )
				throw new Exception( (int)ResultCodes.NoSuchField );
			return sFieldNames[inField];
		}

		/// <summary>
		/// The decoded text of the header named inName, or of the inField one when inName is
		/// null; null when the message has none.
		/// </summary>
		public string GetField( string inName, uint inField )
		{
			return Mime.Headers[FieldName( inName, inField )];
		}

		public void SetField( string inName, string inValue, uint inField )
		{
			string theName = FieldName( inName, inField );
			if ( inValue == null )
				Mime.Headers.Remove( theName );
			else
				Mime.Headers[theName] = inValue;
		}

		private InternetAddressList AddressList( uint inField )
		{
			switch ( inField )
			{
				case 1: return Mime.From;
				case 2: return Mime.To;
				case 3: return Mime.Cc;
				case 5: return Mime.ReplyTo;
				case 6: return Mime.Bcc;
				default: throw new Exception( (int)ResultCodes.NoSuchField );
			}
		}

		/// <summary>
		/// Sets a contact field, From (1) to Bcc (6); the Sender field takes the first contact.
		/// </summary>
		public unsafe void SetContactList( ContactList inList, uint inField )
		{
			List<InternetAddress> theContacts = NativeMethods.Get<List<InternetAddress>>( inList.Handle );
			if ( inField == (uint)EnumMessageFieldType.Sender )
			{
				Mime.Sender = theContacts.Count > 0 ? theContacts[0] as MailboxAddress : null;
				return;
			}
			InternetAddressList theList = AddressList( inField );
			theList.Clear();
			theList.AddRange( theContacts );
		}

		/// <summary>
		/// A new list with the contacts of a field, From (1) to Bcc (6).
		/// </summary>
		public unsafe ContactList CopyContactList( uint inField )
		{
			List<InternetAddress> theContacts = new List<InternetAddress>();
			if ( inField == (uint)EnumMessageFieldType.Sender )
			{
				if ( Mime.Sender != null )
					theContacts.Add( Mime.Sender );
			}
			else
				theContacts.AddRange( AddressList( inField ) );
			return new ContactList( (BeldeviaOpaqueContactList*)NativeMethods.Add( theContacts ) );
		}

		/// <summary>
		/// The whole message with CRLF line ends. outHeaderLength counts the header block with
		/// the empty line that ends it; outHeaderOffset is 0.
		/// </summary>
		public void GetData( ref byte[] outData, ref uint outHeaderLength, ref uint outHeaderOffset, uint inOptions )
		{
			FormatOptions theOptions = FormatOptions.Default.Clone();
			theOptions.NewLineFormat = NewLineFormat.Dos;
			using ( MemoryStream theStream = new MemoryStream() )
			{
				Mime.WriteTo( theOptions, theStream );
				outData = theStream.ToArray();
			}
			outHeaderOffset = 0;
			outHeaderLength = (uint)outData.Length;
			for ( int i = 0; i + 3 < outData.Length; i++ )
			{
				if ( outData[i] == '\r' && outData[i + 1] == '\n' && outData[i + 2] == '\r' && outData[i + 3] == '\n' )
				{
					outHeaderLength = (uint)( i + 4 );
					break;
				}
			}
		}

		public unsafe MessagePart GetRootPart( uint inOptions )
		{
			if ( Mime.Body == null )
				throw new Exception( (int)ResultCodes.NoSuchField );
			return new MessagePart( (BeldeviaOpaqueMessagePart*)NativeMethods.Add( Mime.Body ) );
		}
	}
}
