/*
 * Wraps a native content-field handle: a single value such as "multipart/mixed" or "attachment"
 * plus an indexed list of name/value parameters. A new field is made by handing a ContentFieldData
 * holding the value to NativeMethods.Add and using the returned value as the handle in mObject.
 * Every getter calls a native function on that handle, turns a null return into an OUT_OF_MEMORY
 * exception, and copies the characters into a managed string. Overloads without options pass 0,
 * and disposal runs ReleaseResources before always reaching the base class.
 */
using System;
using System.Runtime.InteropServices;
namespace Beldevia.Mime
{
    public partial class ContentField : ContentFieldBase
    {
        unsafe internal ContentField(BeldeviaOpaqueContentField *inContentField)
            : base(inContentField)
        {
        }
        /// <summary>
        /// The uint is cast straight to the handle pointer, so only handle values that fit in 32
        /// bits can be passed this way.
        /// </summary>
        unsafe internal ContentField(uint inContentField)
            : base((BeldeviaOpaqueContentField*)inContentField)
        {
        }
        /// <summary>
        /// A field with the given value, such as "multipart/mixed" or "attachment", or null.
        /// </summary>
        unsafe public ContentField(String inValue, uint inOptions)
            : base((BeldeviaOpaqueContentField*)NativeMethods.Add(new ContentFieldData { Value = inValue }))
        {
        }
        public ContentField(String inValue) : this(inValue, 0)
        {
        }
        private void ReleaseResources()
        {
        }

        public void AddParameter(String inParamName, String inParamValue)
        {
            // Passes options 0 to the three-argument AddParameter overload.
            AddParameter(inParamName, inParamValue, 0);
        }
        /// <summary>
        /// Reads the field's main value with options 0; a null native result throws instead of
        /// returning null or an empty string.
        /// </summary>
        public string GetValue()
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetValue((BeldeviaOpaqueContentField*)mObject, 0);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                // new string(char*) stops at the first null character and copies the text, so the
                // native buffer is not referenced after this line.
                return new string(text);
            }
        }
        public string GetValue(uint inOptions)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetValue((BeldeviaOpaqueContentField*)mObject, inOptions);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        /// <summary>
        /// Passes options 0 to the one-argument GetParameterCount overload.
        /// </summary>
        public uint GetParameterCount()
        {
            return GetParameterCount(0);
        }
        /// <summary>
        /// Returns the name of the parameter at inIndex; the index is passed to the native call
        /// unchecked here.
        /// </summary>
        public string GetParameterName(uint inIndex)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetParameterName(
                    (BeldeviaOpaqueContentField*)mObject, inIndex, 0);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        public string GetParameterName(uint inIndex, uint inOptions)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetParameterName(
                    (BeldeviaOpaqueContentField*)mObject, inIndex, inOptions);
                // A null result, whatever the index, surfaces as OUT_OF_MEMORY rather than an
                // index error.
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        /// <summary>
        /// Returns the value of the parameter at inIndex, passed to the native call unchecked here,
        /// with options 0.
        /// </summary>
        public string GetParameterValue(uint inIndex)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetParameterValue((BeldeviaOpaqueContentField*)mObject, inIndex, 0);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        public string GetParameterValue(uint inIndex, uint inOptions)
        {
            unsafe
            {
                char* text = NativeMethods.BeldeviaContentFieldGetParameterValue((BeldeviaOpaqueContentField*)mObject, inIndex, inOptions);
                if (text == null)
                    throw new Exception((int)ERRORCODE.OUT_OF_MEMORY);
                return new string(text);
            }
        }
        /// <summary>
        /// Forwards to the base class, exposing its byte-array storage keyed by inKey as a public
        /// method on this type.
        /// </summary>
        public void SetUserData(uint inKey, byte[] inData)
        {
            base.SetUserData(inKey, inData);
        }
        public void GetUserData(uint inKey, ref byte[] outData)
        {
            base.GetUserData(inKey, ref outData);
        }
        /// <summary>
        /// With disposing true the base is disposed even if ReleaseResources throws; with false
        /// only the base runs.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
