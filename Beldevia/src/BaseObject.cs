using System;
using System.Collections;
using System.Collections.Generic;
using MimeKit;

namespace Beldevia
{
	/// <summary>
	/// Base of the wrappers over a handle in the native table: it owns one reference to the
	/// handle, keeps user data with it and releases it on disposal or finalization.
	/// </summary>
	public class BaseObject : IDisposable
	{
		protected unsafe void* mObject;

		internal unsafe BaseObject(void* inObject)
		{
			mObject = inObject;
		}

		~BaseObject()
		{
			Dispose(false);
		}

		internal unsafe void* Handle
		{
			get { return mObject; }
		}

		protected unsafe void AddString(string inString, uint inOptions)
		{
			NativeMethods.Get<List<string>>(mObject).Add(inString);
		}

		/// <summary>
		/// The number of items of the list behind the handle.
		/// </summary>
		protected unsafe uint GetCount(uint inOptions)
		{
			return (uint)NativeMethods.Get<ICollection>(mObject).Count;
		}

		public unsafe void SetUserData(uint inKey, byte[] inData)
		{
			NativeMethods.SetUserData(mObject, inKey, inData);
		}

		/// <summary>
		/// Leaves outData as it was when nothing is stored under inKey.
		/// </summary>
		public unsafe void GetUserData(uint inKey, ref byte[] outData)
		{
			NativeMethods.GetUserData(mObject, inKey, ref outData);
		}

		protected virtual unsafe void Dispose(bool disposing)
		{
			NativeMethods.BeldeviaObjectRelease(mObject);
			mObject = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

namespace Beldevia.Mime
{
	/// <summary>
	/// The object behind a content field handle: a value such as "multipart/mixed" or
	/// "attachment", which may be null, and its parameters.
	/// </summary>
	internal sealed class ContentFieldData
	{
		public string Value;
		public readonly ParameterList Parameters = new ParameterList();

		internal static unsafe void* Add(string inValue, ParameterList inParameters)
		{
			ContentFieldData field = new ContentFieldData { Value = inValue };
			foreach (Parameter parameter in inParameters)
				field.Parameters.Add(parameter.Name, parameter.Value);
			return NativeMethods.Add(field);
		}
	}

	/// <summary>
	/// Base of ContactList; the object behind its handle is a list of MimeKit addresses.
	/// </summary>
	public class ContactListBase : BaseObject
	{
		internal unsafe ContactListBase(BeldeviaOpaqueContactList* inList) : base(inList)
		{
		}

		/// <summary>
		/// With a null address the name is read as a whole address as a person types it, such as
		/// "Ann &lt;ann@example.org&gt;" or "ann@example.org".
		/// </summary>
		public unsafe void AddContact(string inName, string inAddress, uint inOptions)
		{
			List<InternetAddress> list = NativeMethods.Get<List<InternetAddress>>(mObject);
			InternetAddressList parsed;
			try
			{
				if (inAddress != null)
					list.Add(new MailboxAddress(inName, inAddress));
				else if (inName != null && InternetAddressList.TryParse(inName, out parsed) && parsed.Count > 0)
					list.AddRange(parsed);
				else
					throw new Exception((int)ResultCodes.AddrInvalid);
			}
			catch (ParseException)
			{
				throw new Exception((int)ResultCodes.AddrInvalid);
			}
		}
	}

	/// <summary>
	/// Base of ContentField; the object behind its handle is a ContentFieldData.
	/// </summary>
	public class ContentFieldBase : BaseObject
	{
		internal unsafe ContentFieldBase(BeldeviaOpaqueContentField* inField) : base(inField)
		{
		}

		internal unsafe ContentFieldData Data
		{
			get { return NativeMethods.Get<ContentFieldData>(mObject); }
		}

		public void AddParameter(string inName, string inValue, uint inOptions)
		{
			Data.Parameters.Add(inName, inValue);
		}

		public uint GetParameterCount(uint inOptions)
		{
			return (uint)Data.Parameters.Count;
		}

		/// <summary>
		/// Null when the field has no parameter of that name.
		/// </summary>
		public string FindParameterValue(string inName, uint inOptions)
		{
			string value;
			return Data.Parameters.TryGetValue(inName, out value) ? value : null;
		}
	}
}
