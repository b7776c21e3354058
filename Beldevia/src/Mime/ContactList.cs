/*
 * Wraps a native contact-list handle and reads names and addresses by index through native calls
 * on the handle kept in the base field mObject. Each string getter follows the same path: call the
 * native getter with the index and options, throw an out-of-memory error code when it returns
 * null, and copy the returned characters into a managed string. Overloads without an options
 * argument pass 0. Disposal runs ReleaseResources and then always reaches the base class.
 */
using System;
using System.Runtime.InteropServices;
namespace Beldevia.Mime
{
    public partial class ContactList : ContactListBase
    {
        unsafe internal ContactList(BeldeviaOpaqueContactList *inContact) : base(inContact)
        {
        }
        /// <summary>
        /// The uint is cast straight to the handle pointer, so only handle values that fit in 32
        /// bits can be passed through this constructor.
        /// </summary>
        unsafe internal ContactList(uint inContact) : base((BeldeviaOpaqueContactList*)inContact)
        {
        }
        /// <summary>
        /// The handle is the value NativeMethods.Add returns for a new, empty list of MimeKit
        /// InternetAddress objects, cast to the opaque pointer type.
        /// </summary>
        unsafe public ContactList()
            : base((BeldeviaOpaqueContactList*)NativeMethods.Add(new System.Collections.Generic.List<MimeKit.InternetAddress>()))
        {
        }
        public void AddContact(String inName, String inAddress)
        {
            AddContact(inName, inAddress, 0);
        }
        public string GetName(uint inIndex)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContactListGetContactName((BeldeviaOpaqueContactList*)mObject, inIndex, 0);
                // Any null result from the native getter is reported with the OUT_OF_MEMORY code;
                // no other cause is told apart here.
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                // new string(char*) copies characters up to the first null character, so the
                // managed string does not depend on the native buffer afterwards.
                return new string(text);
            }
        }
        public string GetName(uint inIndex, uint inOptions)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContactListGetContactName((BeldeviaOpaqueContactList*)mObject, inIndex, inOptions);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }

        /// <summary>
        /// Passes options 0 to the one-argument GetCount overload.
        /// </summary>
        public uint GetCount()
        {
            return GetCount(0);
        }
        public string GetAddress(uint inIndex)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContactListGetContactAddress((BeldeviaOpaqueContactList*)mObject, inIndex, 0);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        public string GetAddress(uint inIndex, uint inOptions)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContactListGetContactAddress((BeldeviaOpaqueContactList*)mObject, inIndex, inOptions);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }

        private void ReleaseResources()
        {
        }
        public void SetUserData(uint inKey, byte[] inData)
        {
            base.SetUserData(inKey, inData);
        }
        public void GetUserData(uint inKey, ref byte[] outData)
        {
            base.GetUserData(inKey, ref outData);
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true the base is disposed even if ReleaseResources throws; with false
            // only the base runs, so no other managed object is touched.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
