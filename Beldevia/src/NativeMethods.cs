/*
 * Keeps a process-wide table from handle numbers to managed objects, plus the native-memory
 * helpers the MIME wrappers use. Add stores an object under the next number with one reference,
 * and AddReference and BeldeviaObjectRelease raise and lower that count. At zero the entry leaves
 * the table. Get looks up an entry and checks its type. The char* getters share one buffer, so
 * each call frees the text the previous one returned.
 */
namespace Beldevia
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using MimeKit;

	/// <summary>
	/// The native layer. An opaque pointer is a handle: a small number indexing a table of managed
	/// objects, cast to the pointer type and never dereferenced. Each entry counts its references
	/// and keeps its user data. A function that returns char* returns text that stays valid until
	/// the next such call.
	/// </summary>
	internal static unsafe class NativeMethods
	{
		/// <summary>
		/// One table slot: the object, its reference count and byte arrays stored per key.
		/// </summary>
		private sealed class Entry
		{
			public object Target;
			public int References = 1;
			public Dictionary<uint, byte[]> UserData = new Dictionary<uint, byte[]>();
		}

		private static readonly Dictionary<uint, Entry> sEntries = new Dictionary<uint, Entry>();
		/// <summary>
		/// Starts at 1, so the null pointer never names an entry. Numbers are never handed out
		/// twice.
		/// </summary>
		private static uint sNextHandle = 1;
		private static IntPtr sText = IntPtr.Zero;

		/// <summary>
		/// Each call gets a new handle, even for an object already in the table, so two handles can
		/// share one target.
		/// </summary>
		internal static void* Add(object inTarget)
		{
			lock (sEntries)
			{
				uint handle = sNextHandle++;
				sEntries[handle] = new Entry { Target = inTarget };
				return (void*)handle;
			}
		}

		/// <summary>
		/// An unknown handle throws INTERNAL_ERROR through GetEntry. The same handle is returned.
		/// </summary>
		internal static void* AddReference(void* inHandle)
		{
			lock (sEntries)
			{
				GetEntry(inHandle).References++;
				return inHandle;
			}
		}

		private static Entry GetEntry(void* inHandle)
		{
			Entry entry;
			lock (sEntries)
			{
				if (!sEntries.TryGetValue((uint)inHandle, out entry))
					throw new Exception((int)ERRORCODE.INTERNAL_ERROR);
			}
			return entry;
		}

		/// <summary>
		/// A missing handle throws INTERNAL_ERROR, and an object of another type throws
		/// IncorrectParameter.
		/// </summary>
		internal static T Get<T>(void* inHandle) where T : class
		{
			T target = GetEntry(inHandle).Target as T;
			if (target == null)
				throw new Exception((int)ResultCodes.IncorrectParameter);
			return target;
		}

		/// <summary>
		/// Null and unknown handles are ignored. The entry is dropped only when its count reaches
		/// zero.
		/// </summary>
		public static void BeldeviaObjectRelease(void* inHandle)
		{
			if (inHandle == null)
				return;
			lock (sEntries)
			{
				Entry entry;
				if (sEntries.TryGetValue((uint)inHandle, out entry) && --entry.References == 0)
					sEntries.Remove((uint)inHandle);
			}
		}

		/// <summary>
		/// The array is cloned on store, so later changes by the caller don't reach the entry. The
		/// same key replaces the old value.
		/// </summary>
		internal static void SetUserData(void* inHandle, uint inKey, byte[] inData)
		{
			Entry entry = GetEntry(inHandle);
			lock (entry.UserData)
				entry.UserData[inKey] = (byte[])inData.Clone();
		}

		/// <summary>
		/// A missing key leaves outData as it was. A found value is handed out as a clone.
		/// </summary>
		internal static void GetUserData(void* inHandle, uint inKey, ref byte[] outData)
		{
			Entry entry = GetEntry(inHandle);
			byte[] data;
			lock (entry.UserData)
			{
				if (entry.UserData.TryGetValue(inKey, out data))
					outData = (byte[])data.Clone();
			}
		}

		/// <summary>
		/// Allocation failure is turned into OUT_OF_MEMORY.
		/// </summary>
		public static void* BeldeviaMalloc(uint inSize)
		{
			try
			{
				return Marshal.AllocHGlobal((IntPtr)inSize).ToPointer();
			}
			catch (OutOfMemoryException)
			{
				throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
			}
		}

		public static void BeldeviaFree(void* inMemory)
		{
			if (inMemory != null)
				Marshal.FreeHGlobal((IntPtr)inMemory);
		}

		public static void BeldeviaDeallocateBeldeviaPartData(void* inMemory)
		{
			BeldeviaFree(inMemory);
		}

		/// <summary>
		/// A native copy of inData, recorded in ioBuffers for Free.
		/// </summary>
		internal static void* Copy(byte[] inData, List<IntPtr> ioBuffers)
		{
			void* data = BeldeviaMalloc((uint)inData.Length);
			ioBuffers.Add((IntPtr)data);
			Marshal.Copy(inData, 0, (IntPtr)data, inData.Length);
			return data;
		}

		/// <summary>
		/// Null entries are skipped by BeldeviaFree.
		/// </summary>
		internal static void Free(List<IntPtr> inBuffers)
		{
			foreach (IntPtr buffer in inBuffers)
				BeldeviaFree((void*)buffer);
		}

		/// <summary>
		/// Copies inString into the shared result buffer; null stays null.
		/// </summary>
		private static char* Text(string inString)
		{
			// The sEntries lock also guards sText, so two callers cannot free the same buffer.
			lock (sEntries)
			{
				if (sText != IntPtr.Zero)
					Marshal.FreeHGlobal(sText);
				sText = inString == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(inString);
				return (char*)sText;
			}
		}

		public static char* BeldeviaStringListGetString(void* inList, uint inIndex, uint inOptions)
		{
			List<string> list = Get<List<string>>(inList);
			// An index past the end gives null without touching the shared buffer.
			return inIndex < list.Count ? Text(list[(int)inIndex]) : null;
		}

		private static InternetAddress GetContact(BeldeviaOpaqueContactList* inList, uint inIndex)
		{
			List<InternetAddress> list = Get<List<InternetAddress>>(inList);
			return inIndex < list.Count ? list[(int)inIndex] : null;
		}

		public static char* BeldeviaContactListGetContactName(BeldeviaOpaqueContactList* inList, uint inIndex, uint inOptions)
		{
			InternetAddress contact = GetContact(inList, inIndex);
			// A contact with no name gives "", not null. Null means the index was out of range.
			return contact == null ? null : Text(contact.Name ?? "");
		}

		public static char* BeldeviaContactListGetContactAddress(BeldeviaOpaqueContactList* inList, uint inIndex, uint inOptions)
		{
			InternetAddress contact = GetContact(inList, inIndex);
			MailboxAddress mailbox = contact as MailboxAddress;
			// Any contact that is not a MailboxAddress gives an empty address.
			return contact == null ? null : Text(mailbox != null ? mailbox.Address : "");
		}

		public static char* BeldeviaContentFieldGetValue(BeldeviaOpaqueContentField* inField, uint inOptions)
		{
			return Text(Get<Mime.ContentFieldData>(inField).Value ?? "");
		}

		private static Parameter GetParameter(BeldeviaOpaqueContentField* inField, uint inIndex)
		{
			ParameterList parameters = Get<Mime.ContentFieldData>(inField).Parameters;
			// Like the contact getters, an out-of-range index gives null to the caller.
			return inIndex < parameters.Count ? parameters[(int)inIndex] : null;
		}

		public static char* BeldeviaContentFieldGetParameterName(BeldeviaOpaqueContentField* inField, uint inIndex, uint inOptions)
		{
			Parameter parameter = GetParameter(inField, inIndex);
			return parameter == null ? null : Text(parameter.Name);
		}

		public static char* BeldeviaContentFieldGetParameterValue(BeldeviaOpaqueContentField* inField, uint inIndex, uint inOptions)
		{
			Parameter parameter = GetParameter(inField, inIndex);
			return parameter == null ? null : Text(parameter.Value);
		}

		/// <summary>
		/// A zero-terminated copy of inString in the platform's 8-bit encoding, read back with
		/// new string(sbyte*); the caller frees it with BeldeviaFree. Null stays null.
		/// </summary>
		internal static sbyte* Ansi(string inString)
		{
			return inString == null ? null : (sbyte*)Marshal.StringToHGlobalAnsi(inString);
		}
	}
}
