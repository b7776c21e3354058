/*
 * Converts between MimeKit entities kept in the handle table and the flat BeldeviaPartData record
 * used at the native boundary. Construction fills a record through PartData.GetCData, and
 * CreateEntity builds a text, HTML, raw, file or multipart entity from it. It then applies the
 * content type, disposition, Content-Id and transfer encoding and stores the entity under a new
 * handle. GetData goes the other way: it fills a fresh record with native buffers and new handles
 * and wraps it in the matching PartData subclass. Every buffer listed during that call is freed
 * before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MimeKit;

namespace Beldevia.Mime
{
	///----------------------------------------------------------------------------
	/// Class:		MessagePart
	///
	/// Description:
	///		Wrapper for one MIME entity of a message: text, HTML, data or a multipart.
	///
	///----------------------------------------------------------------------------
	public class MessagePart : BaseObject
	{
		// Charset names by EnumMessageCharset value, 0 to 36.
		private static readonly string[] sCharsets = {
			"us-ascii", "koi8-r", "koi8-u", "iso-8859-1", "iso-8859-2", "iso-8859-3", "iso-8859-4",
			"iso-8859-5", "iso-8859-6", "iso-8859-7", "iso-8859-8", "iso-8859-9", "iso-8859-10",
			"iso-8859-11", "iso-8859-13", "iso-8859-14", "iso-8859-15", "iso-8859-16",
			"windows-1250", "windows-1251", "windows-1252", "windows-1253", "windows-1254",
			"windows-1255", "windows-1256", "windows-1257", "windows-1258", "iso-2022-jp",
			"iso-2022-jp-2", "iso-2022-jp-1", "iso-2022-jp-3", "iso-2022-cn", "iso-2022-cn-ext",
			"iso-2022-kr", "utf-8", "macintosh", "big5" };

		internal unsafe MessagePart( BeldeviaOpaqueMessagePart* inPart ) : base( inPart )
		{
		}

		/// <summary>
		/// Shares the part of inPart.
		/// </summary>
		public unsafe MessagePart( MessagePart inPart ) : base( NativeMethods.AddReference( inPart.mObject ) )
		{
		}

		/// <summary>
		/// Builds a part from its data; a composite part takes its sub parts as children.
		/// </summary>
		public unsafe MessagePart( PartData inData, uint inOptions ) : base( null )
		{
			// GetCData fills the stack record theData and returns its address. CreateEntity reads
			// it before the constructor ends, and the built entity gets a new handle with one
			// reference.
			BeldeviaPartData theData = new BeldeviaPartData();
			mObject = NativeMethods.Add( CreateEntity( inData.GetCData( &theData ) ) );
		}

		internal unsafe BeldeviaOpaqueMessagePart* GetObject()
		{
			return (BeldeviaOpaqueMessagePart*)mObject;
		}

		internal unsafe MimeEntity Entity
		{
			get { return NativeMethods.Get<MimeEntity>( mObject ); }
		}

		/// <summary>
		/// Copies length bytes from the native bytes pointer. With length 0 no copy is made, so a
		/// null pointer with zero length gives an empty array.
		/// </summary>
		private static unsafe byte[] Bytes( BeldeviaPartData* inData )
		{
			byte[] theBytes = new byte[inData->length];
			if ( theBytes.Length > 0 )
				Marshal.Copy( new IntPtr( inData->bytes ), theBytes, 0, theBytes.Length );
			return theBytes;
		}

		/// <summary>
		/// A case builds the body from the record's data type. The steps after the switch then
		/// overwrite content type, disposition and Content-Id when their fields are set, and choose
		/// the transfer encoding for leaf parts. An unknown data type throws IncorrectParameter.
		/// </summary>
		private static unsafe MimeEntity CreateEntity( BeldeviaPartData* inData )
		{
			MimeEntity theEntity;
			switch ( (PartDataType)inData->mDataType )
			{
				case PartDataType.Binary:
					TextPart thePlain = new TextPart( "plain" );
					thePlain.Content = new MimeContent( new MemoryStream( Bytes( inData ) ) );
					// UTF_16 is checked before the table lookup. Any other index at or past the 37
					// names leaves the charset as TextPart set it.
					if ( inData->charSetIndex == (uint)EnumMessageCharset.UTF_16 )
						thePlain.ContentType.Charset = "utf-16";
					else if ( inData->charSetIndex < sCharsets.Length )
						thePlain.ContentType.Charset = sCharsets[inData->charSetIndex];
					theEntity = thePlain;
					break;
				// length counts UTF-16 chars, not bytes. The text is re-encoded as UTF-8.
				case PartDataType.UnicodePlainText:
					TextPart theText = new TextPart( "plain" );
					theText.SetText( "utf-8", new string( inData->unicode, 0, inData->length ) );
					theEntity = theText;
					break;
				case PartDataType.HtmlText:
					TextPart theHtml = new TextPart( "html" );
					// HTML bytes are always read as UTF-8, whatever charset the record names.
					theHtml.SetText( "utf-8", System.Text.Encoding.UTF8.GetString( Bytes( inData ) ) );
					theEntity = theHtml;
					break;
				case PartDataType.BasePart:
					theEntity = new MimePart { Content = new MimeContent( new MemoryStream( Bytes( inData ) ) ) };
					break;
				case PartDataType.FilePart:
					try
					{
						// The whole file is read into memory now, so later changes to it don't
						// reach the part. Both missing-file cases map to FileNotFound and any
						// other IOException to FileIO. Exceptions outside IOException pass through
						// unchanged.
						byte[] theFile = File.ReadAllBytes( new string( inData->filepath ) );
						theEntity = new MimePart { Content = new MimeContent( new MemoryStream( theFile ) ) };
					}
					catch ( FileNotFoundException ) { throw new Exception( (int)ResultCodes.FileNotFound ); }
					catch ( DirectoryNotFoundException ) { throw new Exception( (int)ResultCodes.FileNotFound ); }
					catch ( IOException ) { throw new Exception( (int)ResultCodes.FileIO ); }
					break;
				case PartDataType.CompositePart:
					Multipart theMultipart = new Multipart();
					// Children come by handle and are added as the same entity objects, so a
					// change made through the child's own handle shows in this multipart too. A
					// missing handle throws INTERNAL_ERROR, and a handle that holds no entity
					// throws IncorrectParameter.
					for ( int i = 0; i < inData->numParts; i++ )
						theMultipart.Add( NativeMethods.Get<MimeEntity>( inData->parts[i] ) );
					theEntity = theMultipart;
					break;
				default:
					throw new Exception( (int)ResultCodes.IncorrectParameter );
			}

			// The value is split at '/': "text/plain" gives media type "text" and subtype "plain".
			// With no slash, only the media type changes. From "a/b/c" the subtype is "b".
			// Parameters replace same-named ones, such as the charset the Binary case set.
			if ( inData->mContentTypeEncoded != null )
			{
				ContentFieldData theType = NativeMethods.Get<ContentFieldData>( inData->mContentTypeEncoded );
				if ( theType.Value != null )
				{
					string[] theNames = theType.Value.Split( '/' );
					theEntity.ContentType.MediaType = theNames[0];
					if ( theNames.Length > 1 )
						theEntity.ContentType.MediaSubtype = theNames[1];
				}
				foreach ( Parameter theParameter in theType.Parameters )
					theEntity.ContentType.Parameters[theParameter.Name] = theParameter.Value;
			}
			if ( inData->mContentDispositionEncoded != null )
			{
				ContentFieldData theDisposition = NativeMethods.Get<ContentFieldData>( inData->mContentDispositionEncoded );
				// A field with no value becomes an attachment disposition.
				theEntity.ContentDisposition = new ContentDisposition( theDisposition.Value ?? ContentDisposition.Attachment );
				foreach ( Parameter theParameter in theDisposition.Parameters )
					theEntity.ContentDisposition.Parameters[theParameter.Name] = theParameter.Value;
			}
			if ( inData->mContentIDEncoded != null )
				theEntity.ContentId = new string( inData->mContentIDEncoded );

			// TextPart is a MimePart, so text parts get an encoding here; multiparts are skipped.
			// For any other code, Prepare lets MimeKit pick an encoding that fits in 7-bit lines.
			MimePart theLeaf = theEntity as MimePart;
			if ( theLeaf != null )
			{
				switch ( (EnumMessageEncoding)inData->mEncoding )
				{
					case EnumMessageEncoding.EncodingBase64: theLeaf.ContentTransferEncoding = ContentEncoding.Base64; break;
					case EnumMessageEncoding.EncodingQuotedPrintable: theLeaf.ContentTransferEncoding = ContentEncoding.QuotedPrintable; break;
					case EnumMessageEncoding.Encoding7bit: theLeaf.ContentTransferEncoding = ContentEncoding.SevenBit; break;
					default: theLeaf.Prepare( EncodingConstraint.SevenBit ); break;
				}
			}
			return theEntity;
		}

		/// <summary>
		/// A null part (a multipart or attached message) gives EncodingUnknown, as do 8bit, binary
		/// and every other encoding outside the three listed.
		/// </summary>
		private static uint EncodingOf( MimePart inPart )
		{
			switch ( inPart == null ? ContentEncoding.Default : inPart.ContentTransferEncoding )
			{
				case ContentEncoding.Base64: return (uint)EnumMessageEncoding.EncodingBase64;
				case ContentEncoding.QuotedPrintable: return (uint)EnumMessageEncoding.EncodingQuotedPrintable;
				case ContentEncoding.SevenBit: return (uint)EnumMessageEncoding.Encoding7bit;
				default: return (uint)EnumMessageEncoding.EncodingUnknown;
			}
		}

		public void GetData( ref PartData outData )
		{
			GetData( ref outData, 0 );
		}

		/// <summary>
		/// Text/plain gives UnicodeTextPartData, text/html HtmlTextPartData, a multipart
		/// CompositePartData and anything else DataPartData with the decoded bytes.
		/// </summary>
		public unsafe void GetData( ref PartData outData, uint inOptions )
		{
			// Shared fields are filled first, then one branch picks the data type. The PartData
			// wrapper is built from the record's address while its buffers are still allocated.
			MimeEntity theEntity = Entity;
			BeldeviaPartData theData = new BeldeviaPartData();
			List<IntPtr> theBuffers = new List<IntPtr>();
			try
			{
				theData.mEncoding = EncodingOf( theEntity as MimePart );
				// Ansi gives null when the entity has no Content-Id. The null goes into theBuffers
				// and is skipped when freed.
				theData.mContentIDEncoded = NativeMethods.Ansi( theEntity.ContentId );
				theBuffers.Add( (IntPtr)theData.mContentIDEncoded );
				// The content-type and disposition fields are table handles made by
				// ContentFieldData.Add. They are not native buffers, so they are not listed for
				// freeing.
				theData.mContentTypeEncoded = (BeldeviaOpaqueContentField*)ContentFieldData.Add( theEntity.ContentType.MimeType, theEntity.ContentType.Parameters );
				if ( theEntity.ContentDisposition != null )
					theData.mContentDispositionEncoded = (BeldeviaOpaqueContentField*)ContentFieldData.Add( theEntity.ContentDisposition.Disposition, theEntity.ContentDisposition.Parameters );

				Multipart theMultipart = theEntity as Multipart;
				TextPart theText = theEntity as TextPart;
				if ( theMultipart != null )
				{
					theData.mDataType = (int)PartDataType.CompositePart;
					theData.numParts = theMultipart.Count;
					// One pointer slot per child, each holding a new handle with its own reference
					// to the child entity. Two children give a 2 × sizeof(void*) block.
					theData.parts = (BeldeviaOpaqueMessagePart**)NativeMethods.BeldeviaMalloc( (uint)( theMultipart.Count * sizeof( void* ) ) );
					theBuffers.Add( (IntPtr)theData.parts );
					for ( int i = 0; i < theMultipart.Count; i++ )
						theData.parts[i] = (BeldeviaOpaqueMessagePart*)NativeMethods.Add( theMultipart[i] );
					outData = new CompositePartData( &theData );
				}
				else if ( theText != null && theText.IsPlain )
				{
					// length is in UTF-16 chars, matching what the constructor's UnicodePlainText
					// case reads back.
					string theString = theText.Text;
					theData.mDataType = (int)PartDataType.UnicodePlainText;
					theData.unicode = (char*)Marshal.StringToHGlobalUni( theString );
					theBuffers.Add( (IntPtr)theData.unicode );
					theData.length = theString.Length;
					outData = new UnicodeTextPartData( &theData );
				}
				else
				{
					byte[] theBytes;
					// HTML is re-encoded as UTF-8 from its decoded text. Every other leaf takes
					// its transfer-decoded bytes.
					if ( theText != null && theText.IsHtml )
					{
						theData.mDataType = (int)PartDataType.HtmlText;
						theBytes = System.Text.Encoding.UTF8.GetBytes( theText.Text );
					}
					else
					{
						theData.mDataType = (int)PartDataType.BasePart;
						theBytes = Decoded( theEntity );
					}
					theData.bytes = (char*)NativeMethods.Copy( theBytes, theBuffers );
					theData.length = theBytes.Length;
					if ( theData.mDataType == (int)PartDataType.HtmlText )
						outData = new HtmlTextPartData( &theData );
					else
						outData = new DataPartData( &theData );
				}
			}
			finally
			{
				// Runs on success and when a step throws, so no native buffer listed in theBuffers
				// outlives the call.
				NativeMethods.Free( theBuffers );
			}
		}

		/// <summary>
		/// The decoded content of a leaf part; an attached message gives its whole text.
		/// </summary>
		private static byte[] Decoded( MimeEntity inEntity )
		{
			// An entity with no content, or an attached message with no message, gives an empty
			// array. So does any entity that is neither kind.
			using ( MemoryStream theStream = new MemoryStream() )
			{
				MimePart thePart = inEntity as MimePart;
				MimeKit.MessagePart theMessage = inEntity as MimeKit.MessagePart;
				if ( thePart != null && thePart.Content != null )
					thePart.Content.DecodeTo( theStream );
				else if ( theMessage != null && theMessage.Message != null )
					theMessage.Message.WriteTo( theStream );
				return theStream.ToArray();
			}
		}

		/// <summary>
		/// Disposes the data and clears the caller's reference. A null reference is accepted, so
		/// calling twice does nothing more.
		/// </summary>
		public void ReleaseData( ref PartData ioData )
		{
			if ( ioData != null )
				ioData.Dispose();
			ioData = null;
		}

		/// <summary>
		/// Adds the parts as children of this multipart, in array order.
		/// </summary>
		public void AddSubParts( MessagePart[] inParts, uint inOptions )
		{
			// Only a multipart takes children. New parts go after the existing ones and share
			// their entities, not copies.
			Multipart theMultipart = Entity as Multipart;
			if ( theMultipart == null )
				throw new Exception( (int)ResultCodes.IncorrectParameter );
			foreach ( MessagePart thePart in inParts )
				theMultipart.Add( thePart.Entity );
		}
	}
}
