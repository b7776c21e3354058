namespace Beldevia.Imap
{
	using System;
	using System.Runtime.InteropServices;
	using Beldevia.Mime;

	/// <summary>
	/// Represents an attribute of the message to retrieve
	/// </summary>
	public unsafe class FetchMessageAttribute : IDisposable
	{
		private string mSection;
		private string mPartial;
		private uint mSelector;
		private IntPtr mSectionPtr;
		private IntPtr mPartialPtr;

		/// <summary>
		/// Initializes FetchMessageAttribute with the specified attribute
		/// </summary>
		/// <param name="inAttribute">The attribute</param>
		/// <remarks>If you want to fetch a message body section, use SetFetchBodySection overload instead</remarks>
		public FetchMessageAttribute(uint inAttribute)
		{
			mSection = null;
			mPartial = null;
			mSelector = inAttribute;
			mSectionPtr = IntPtr.Zero;
			mPartialPtr = IntPtr.Zero;
		}

		/// <summary>
		/// FetchMessageAttribute new instance constructor
		/// </summary>
		public FetchMessageAttribute()
		{
			mSection = null;
			mPartial = null;
			mSelector = 0;
			mSectionPtr = IntPtr.Zero;
			mPartialPtr = IntPtr.Zero;
		}
		/// <summary>
		/// Releases the FetchMessageAttribute object.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ClearCData();
			}
			else
			{
				// The private Finalize also calls ClearCData, so both paths free the same native
				// strings. Because ClearCData resets each pointer to zero, a second call is
				// harmless.
				Finalize();
			}
		}
		/// <summary>
		/// Releases all resources used by FetchMessageAttribute.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Internal FetchMessageAttribute object finalizer.
		/// </summary>
		private void Finalize()
		{
			ClearCData();
		}
		/// <summary>
		/// Sets the attribute to retrieve
		/// </summary>
		/// <param name="inAttribute">The attribute</param>
		public void SetFetchAttribute(uint inAttribute)
		{
			mSelector = inAttribute;
		}

		/// <summary>
		/// Selects a body section to retrieve
		/// </summary>
		/// <param name="inSection">The section to retrieve</param>
		/// <param name="inPartial">Parts to retrieve (ex: "0.1024")</param>
		/// <remarks>To select entire section pass "" as the inPartial parameter. Pass NULL inSection value to retrieve
		/// entire message. The inPartial parameter is ignored when NULL inSection value is used.</remarks>
		public void SetFetchBodySection(string inSection, string inPartial)
		{
			mSection = inSection;
			mPartial = inPartial;
			// Selector 10 marks a body-section fetch; SetFetchBodyPeek uses 11, and only the
			// selector differs between the two.
			mSelector = 10;
		}
		
		/// <summary>
		/// Selects a body section to retrieve
		/// </summary>
		/// <param name="inSection">The section to retrieve</param>
		/// <param name="inPartial">Parts to retrieve (ex: "0.1024")</param>
		/// <remarks>To select entire section pass "" as the inPartial parameter. Pass NULL inSection value to retrieve
		/// entire message. The inPartial parameter is ignored when NULL inSection value is used.</remarks>
		public void SetFetchBodyPeek(string inSection, string inPartial)
		{
			mSection = inSection;
			mPartial = inPartial;
			mSelector = 11;
		}
		/// <summary>
		/// Fills outAttribute for the session; its strings stay valid until the next call or
		/// Dispose.
		/// </summary>
		internal void GetCData(BeldeviaFetchMessageAttribute* outAttribute)
		{
			ClearCData();
			mSectionPtr = (IntPtr)NativeMethods.Ansi(mSection);
			mPartialPtr = (IntPtr)NativeMethods.Ansi(mPartial);
			outAttribute->selector = mSelector;
			outAttribute->section = (sbyte*)mSectionPtr;
			outAttribute->partial = (sbyte*)mPartialPtr;
		}
		private void ClearCData()
		{
			if (mSectionPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(mSectionPtr);
			}
			// The pointer is reset even when it was already zero, so a later Dispose or finalizer
			// pass never frees the same block twice.
			mSectionPtr = IntPtr.Zero;
			if (mPartialPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(mPartialPtr);
			}
			mPartialPtr = IntPtr.Zero;
		}
		
	}
	/// <summary>
	/// Represents parameters for message retrieval
	/// </summary>
	public unsafe class FetchMessageData : IDisposable
	{
		private uint mSelector;
		private FetchMessageAttribute[] mAttributes;
		private string mString;		
		private BeldeviaFetchMessageAttribute* mAttr;
		private IntPtr mStringPtr;
		/// <summary>
		/// Initializes FetchMessageData with the specified fetch string
		/// </summary>
		/// <param name="inString">The fetch string</param>
		public FetchMessageData(string inString)
		{
			// Selector 4 means the raw fetch string is used, and selector 3 means the attribute
			// array is used. Other values come straight from the caller as FMD_* options.
			mSelector = 4;
			mAttributes = null;
			mString = inString;
			mAttr = null;
			mStringPtr = IntPtr.Zero;
		}
		/// <summary>
		/// Initializes FetchMessageData with the specified fetch attribute(s)
		/// </summary>
		/// <param name="inAttributes">An array of attributes</param>
		public FetchMessageData(FetchMessageAttribute[] inAttributes)
		{
			mSelector = 3;
			mAttributes = inAttributes;
			mString = null;
			mAttr = null;
			mStringPtr = IntPtr.Zero;
		}

		/// <summary>
		/// Initializes FetchMessageData with the specified fetch option
		/// </summary>
		/// <param name="inOption">The option</param>
		public FetchMessageData(uint inOption)
		{
			mSelector = inOption;
			mAttributes = null;
			mString = null;
			mAttr = null;
			mStringPtr = IntPtr.Zero;
		}
		/// <summary>
		/// Releases the FetchMessageData object.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ClearCData();
			}
			else
			{
				Finalize();
			}
		}
		/// <summary>
		/// Releases all resources used by FetchMessageData.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Internal FetchMessageData object finalizer.
		/// </summary>
		private void Finalize()
		{
			ClearCData();
		}

		/// <summary>
		/// Sets the fetch option
		/// </summary>
		/// <param name="inOption">A FMD_* constant specifying an option</param>
		public void SetFetchMacro(uint inOption)
		{
			// Clearing the array and the string makes the macro the only source of fetch data.
			// SetFetchAttributes and SetFetchString likewise clear whichever member they do not
			// use.
			mSelector = inOption;
			mAttributes = null;
			mString = null;
		}
		
		/// <summary>
		/// Sets the attribute(s) to retrieve
		/// </summary>
		/// <param name="inAttributes">An array of attributes</param>
		public void SetFetchAttributes(FetchMessageAttribute[] inAttributes)
		{
			mSelector = 3;
			mAttributes = inAttributes;
			mString = null;
		}
		
		/// <summary>
		/// Sets the fetch string
		/// </summary>
		/// <param name="inString">The fetch string</param>
		public void SetFetchString(string inString)
		{
			mSelector = 4;
			mAttributes = null;
			mString = inString;
		}
		/// <summary>
		/// Converts the data for the session: the selector (3 for the attributes, 4 for the fetch
		/// string, else an EnumImapDataFetchOptions macro), the attributes and the string, valid
		/// until the next call or Dispose.
		/// </summary>
		internal uint GetCData(out BeldeviaFetchMessageAttribute* outAttributes, out int outCount, out sbyte* outString)
		{
			ClearCData();
			outCount = mAttributes == null ? 0 : mAttributes.Length;
			if (outCount > 0)
			{
				mAttr = (BeldeviaFetchMessageAttribute*)NativeMethods.BeldeviaMalloc((uint)(outCount * sizeof(BeldeviaFetchMessageAttribute)));
				for (int i = 0; i < outCount; i++)
				{
					mAttributes[i].GetCData(mAttr + i);
				}
			}
			mStringPtr = (IntPtr)NativeMethods.Ansi(mString);
			outAttributes = mAttr;
			outString = (sbyte*)mStringPtr;
			return mSelector;
		}
		/// <summary>
		/// This frees the native copies of the fetch string and the attribute block. Since the
		/// fields are reset afterwards, ClearCData can run again from either Dispose or the
		/// finalizer without a double free.
		/// </summary>
		private void ClearCData()
		{
			if (mStringPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(mStringPtr);
			}			
			mStringPtr = IntPtr.Zero;

			// mAttr is passed to the native release even when it is null, so the native function
			// receives a null pointer in that case.
			FreeFetchMessageAttribute(mAttr);
			mAttr = null;
		}
		
		private static void FreeFetchMessageAttribute(BeldeviaFetchMessageAttribute* inAttribute)
		{
			NativeMethods.BeldeviaFree(inAttribute);
		}
	}
	/// <summary>
	/// Provides data for IMAP commands
	/// </summary>
	public class ImapCommandData : IDisposable
	{
		private string mSourceMailboxName;
		private string mDestMailboxName;
		private Message[] mAppendedMessages;

		internal ImapCommandData(string inSourceMailboxName, string inDestMailboxName, Message[] inAppendedMessages)
		{
			mSourceMailboxName = inSourceMailboxName;
			mDestMailboxName = inDestMailboxName;
			mAppendedMessages = inAppendedMessages;
		}
		/// <summary>
		/// Releases the ImapCommandData object.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// No resources are released on the disposing path; this class only holds managed
			// references.
			if (!disposing)
			{
				Finalize();
			}
		}
		/// <summary>
		/// Releases all resources used by ImapCommandData.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Internal ImapCommandData object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
		/// <summary>
		/// Gets the source mailbox name
		/// </summary>
		/// <remarks>This value is valid only when providing data for COPY, MOVE and RENAME commands</remarks>
		public string SourceMailboxName
		{
			get { return mSourceMailboxName; }
		}
		/// <summary>
		/// Gets the destination mailbox name
		/// </summary>
		/// <remarks>This value is valid only when providing data for COPY, MOVE, RENAME and APPEND commands</remarks>
		public string DestMailboxName
		{
			get { return mDestMailboxName; }
		}
		/// <summary>
		/// Gets an array of appended messages
		/// </summary>
		/// <remarks>This value is valid only when providing data for APPEND command. If the APPEND command appends a
		/// single message, a one-element array is returned (AppendedMessages.Length == 1)</remarks>
		public Message[] AppendedMessages
		{
			get { return mAppendedMessages; }
		}
	}
	/// <summary>
	/// Provides access to UID PLUS RFC-described IMAP extensions
	/// </summary>
	public class UidPlus
	{
		private uint mUidValidity;
		private ImapSequenceSet mSourceSequenceSet;
		private ImapSequenceSet mDestSequenceSet;
		
		/// <summary>
		/// Gets the value of UidValidity of Destination mailbox where messages were moved or copied
		/// </summary>
		public uint UidValidity
		{
			get { return mUidValidity; }
		}
		
		/// <summary>
		/// Gets the list of UIDs in the selected mailbox that correspond to moved (copied) messages
		/// </summary>
		public ImapSequenceSet SourceSequenceSet
		{
			get { return mSourceSequenceSet; }
		}
		
		/// <summary>
		/// Gets the corresponding list of UIDs of messages in the destination mailbox
		/// </summary>
		public ImapSequenceSet DestSequenceSet
		{
			get { return mDestSequenceSet; }
		}
		internal unsafe UidPlus(BeldeviaUidPlus* inUidPlus)
		{
			// The native record holds three 32-bit ints: the UIDVALIDITY value,
			// the source set handle and the destination set handle. For example, {7, 0, 0} gives
			// UidValidity 7 and both sets null.
			mUidValidity = (uint)inUidPlus->uidValidity;
			mSourceSequenceSet = null;
			mDestSequenceSet = null;

			uint sourceSetHandle = (uint)inUidPlus->sourceSet;
			// A zero handle means the server reported no set, so the property stays null instead
			// of wrapping an invalid handle.
			if (sourceSetHandle != 0)
			{
				mSourceSequenceSet = new ImapSequenceSet(sourceSetHandle);
			}
			
			uint destSetHandle = (uint)inUidPlus->destSet;
			if (destSetHandle != 0)
			{
				mDestSequenceSet = new ImapSequenceSet(destSetHandle);
			}
		}
	}
	/// <summary>
	/// Provides access to flags set on a message
	/// </summary>
	public class Flags
	{
		private uint mFlags;
		private StringList mCustomFlags;

		internal unsafe Flags(BeldeviaFlags* inFlags)
		{
			mFlags = 0;
			mCustomFlags = null;
			// The native flags record holds a 32-bit standard flag bitmask followed by a handle to
			// a custom flag list.
			mFlags = (uint)inFlags->flags;
			uint customFlagsHandle = (uint)inFlags->customFlags;
			// When the handle is zero, CustomFlags stays null, so callers must check for null
			// before they enumerate it.
			if (customFlagsHandle != 0)
			{
				mCustomFlags = new StringList(customFlagsHandle);
			}
		}
		
		/// <summary>
		/// Flags new instance constructor
		/// </summary>
		/// <param name="inStandardFlags">Standard flags bitmask</param>
		/// <param name="inCustomFlags">A list of custom flags</param>
		public Flags(uint inStandardFlags, StringList inCustomFlags)
		{
			mFlags = inStandardFlags;
			// The list passed in is stored directly, so later changes to it show through
			// CustomFlags.
			mCustomFlags = inCustomFlags;
		}
		
		/// <summary>
		/// Flags new instance constructor
		/// </summary>
		/// <param name="inStandardFlags">Standard flags bitmask</param>
		public Flags(uint inStandardFlags)
		{
			mFlags = inStandardFlags;
			mCustomFlags = null;
		}
		
		/// <summary>
		/// Gets or sets the bitmask of standard flags set on a message
		/// </summary>
		/// <remarks>The flags are specified as \F bitmask constant values; default value
		/// is zero which indicates that no flags are set
		/// </remarks>
		public uint StandardFlags
		{
			get { return mFlags; }
			set { mFlags = value; }
		}
		
		/// <summary>
		/// Gets or sets the list of custom flags set on a message
		/// </summary>
		public StringList CustomFlags
		{
			get { return mCustomFlags; }
			set { mCustomFlags = value; }
		}
	}
}
