/*
 * Holds one POP3 message's UID, number, size and time lag, either copied from a native record by
 * the internal constructor or set through the properties.
 */
namespace Beldevia.Pop3
{
	public class MessageInfo
	{
		private string	mMessageUID;
		private uint 		mMessageNumber;
		private uint 		mMessageSize;
		private uint 		mMessageTimeLag;
		
		/// <summary>
		/// Copies every field into managed storage, so the object no longer depends on the native
		/// record; the UID pointer must be non-null and null-terminated.
		/// </summary>
		internal unsafe MessageInfo( BeldeviaMessageInfo * inMessageInfo )
		{
			mMessageUID = new string( inMessageInfo->mMessageUID );
			mMessageNumber = inMessageInfo->mMessageNumber;
			mMessageSize = inMessageInfo->mMessageSize;
			mMessageTimeLag = inMessageInfo->mMessageTimeLag;
		}

		/// <summary>
		/// UID stays null here until a caller sets it.
		/// </summary>
		public MessageInfo()
		{
			mMessageNumber = 0;
			mMessageSize = 0;
			mMessageTimeLag = 0;
		}
		
		public string UID
		{
			get
			{
				return mMessageUID;
			}
			
			set
			{
				mMessageUID = value;
			}
		}
		
		public uint Number
		{
			get
			{
				return mMessageNumber;
			}
			
			set
			{
				mMessageNumber = value;
			}
		}
		
		public uint Size
		{
			get
			{
				return mMessageSize;
			}
			
			set
			{
				mMessageSize = value;
			}
		}
		
		public uint TimeLag
		{
			get
			{
				return mMessageTimeLag;
			}
			
			set
			{
				mMessageTimeLag = value;
			}
		}
	}
}
