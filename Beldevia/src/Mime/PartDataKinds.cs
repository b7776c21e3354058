/*
 * Holds managed copies of message-part content of several kinds and converts them to and from the
 * native BeldeviaPartData record. Each internal constructor checks mDataType, copies the native
 * bytes or string, or wraps sub-part handles, into managed fields, and disposes the base when the
 * check or copy fails. GetCData fills a caller's record from the managed copy, allocating a fresh
 * native buffer on each call, freeing the one from the previous call, and keeping it in a field
 * until the next call or disposal. Most kinds pass themselves to a matching enumerator callback,
 * while composite parts walk their children between start and end callbacks.
 */
using System;
using System.Runtime.InteropServices; 

namespace Beldevia.Mime
{
    /// <summary>
    /// Plain text kept as raw bytes plus a character-set index; no decoding happens in this class.
    /// </summary>
    public class PlainTextPartData : PartData
    {
        unsafe private sbyte *mTextPtr;
        private byte[] mText;
        /// <summary>
        /// Carried unchanged between the native charSetIndex and the CharacterSet property.
        /// </summary>
        private UInt32 mCharacterSet;
        public PlainTextPartData()
        {
        }
        /// <summary>
        /// Accepts only records tagged Binary; any other tag throws INTERNAL_ERROR before anything
        /// is copied.
        /// </summary>
        unsafe internal PlainTextPartData(BeldeviaPartData *inPartData) : 
            base(inPartData)
        {
            bool success = false;
            try
            {
                    
                if (inPartData->mDataType != (int)PartDataType.Binary)
                    throw new Exception((int)ERRORCODE.INTERNAL_ERROR);

                // A native length of 0 gives an empty array; a negative length makes the
                // allocation throw, which the finally block below turns into disposing the base.
                mText = new byte[inPartData->length];

                IntPtr start = new IntPtr(inPartData->bytes);
                System.Runtime.InteropServices.Marshal.Copy(start, mText, 0, inPartData->length);

                mCharacterSet = inPartData->charSetIndex;
        	    success = true; 
            }
            finally
            {
		        // success is still false if any step above threw, so the base is disposed before
		        // the exception leaves the constructor.
		        if (!success)
			        base.Dispose(true);
            }
        }
        unsafe private void ReleaseResources()
        {
            // Releases only the buffer made by the last GetCData call. The native memory read
            // in the constructor is not owned by this object.
            NativeMethods.BeldeviaDeallocateBeldeviaPartData(mTextPtr);
        }

        public byte [] Text
        {
            get { return mText; }
            set { mText = value; }
        }
        public uint CharacterSet
        {
            get { return mCharacterSet; }
            set { mCharacterSet = value; }
        }

        /// <summary>
        /// Fills s in this order: base fields, the type tag, then a fresh native copy of mText with
        /// its length and character set. Text must be set first; after the default constructor it
        /// is null and mText.Length throws. s-&gt;bytes stays valid only until the next GetCData
        /// call or disposal, because both free this buffer.
        /// </summary>
        internal override unsafe BeldeviaPartData* GetCData(BeldeviaPartData *s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.Binary;
            // On the first call mTextPtr still holds its default null; later calls hand back the
            // buffer from the previous call before replacing it.
            NativeMethods.BeldeviaDeallocateBeldeviaPartData(mTextPtr);
            void* buff = NativeMethods.BeldeviaMalloc((uint)mText.Length);
            mTextPtr = (sbyte*)buff;
            IntPtr start = new IntPtr(buff);
            System.Runtime.InteropServices.Marshal.Copy(mText, 0, start, mText.Length);
            
            s->bytes = (char*)(mTextPtr);
            // The length is a byte count; for example a 5-byte Text gives a 5-byte buffer and
            // length 5, with no terminator added.
            s->length = mText.Length;
            s->charSetIndex = mCharacterSet;

            return s;
        }
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
            inEnumerator.OnPlainTextPartInternal(part, this);
        }

        /// <summary>
        /// With disposing true the base is disposed even if ReleaseResources throws; with false
        /// only the base runs and the native buffer is left alone.
        /// </summary>
        protected override void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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

    /// <summary>
    /// HTML kept as raw bytes, following the same shape as the plain-text kind but tagged HtmlText
    /// and with no character set.
    /// </summary>
    public class HtmlTextPartData : PartData
    {
        unsafe private sbyte *mHtmlPtr;
        private byte[] mHtml;

        public HtmlTextPartData()
        {
        }
        unsafe internal HtmlTextPartData(BeldeviaPartData *inPartData) : 
            base(inPartData)
        {
            bool success = false;
            try
            {
                // Only HtmlText records are accepted; any other tag throws INTERNAL_ERROR and the
                // finally block disposes the base.
                if (inPartData->mDataType != (int)PartDataType.HtmlText)
                    throw new Exception((int)ERRORCODE.INTERNAL_ERROR);

                mHtml = new byte[inPartData->length];
                // Copies length bytes from the native buffer, so the managed array no longer
                // depends on it.
                System.Runtime.InteropServices.Marshal.Copy(new IntPtr(inPartData->bytes), mHtml, 0, inPartData->length);
                success = true; 
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        unsafe private void  ReleaseResources()
        {
            NativeMethods.BeldeviaDeallocateBeldeviaPartData(mHtmlPtr);
        }
        public byte[] Html
        {
            get { return mHtml; }
            set { mHtml = value; }
        }
        /// <summary>
        /// Html must be set before this call. The buffer from the previous call is freed before a
        /// new one of mHtml.Length bytes is allocated and filled, so each object holds at most one
        /// such buffer.
        /// </summary>
        internal unsafe override BeldeviaPartData* GetCData(BeldeviaPartData * s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.HtmlText;

            NativeMethods.BeldeviaDeallocateBeldeviaPartData(mHtmlPtr);
            void* buff = NativeMethods.BeldeviaMalloc((uint)mHtml.Length);
            mHtmlPtr = (sbyte*)buff;
            IntPtr start = new IntPtr(buff);
            System.Runtime.InteropServices.Marshal.Copy(mHtml, 0, start, mHtml.Length);

            s->bytes = (char*)(mHtmlPtr);
            s->length = mHtml.Length;

            return s;
        }
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
            inEnumerator.OnHtmlTextPartInternal(part, this);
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

    /// <summary>
    /// Keeps text as a managed string; the native side sees UTF-16 characters through the unicode
    /// field.
    /// </summary>
    public class UnicodeTextPartData : PartData
    {
        private string mText;
        unsafe private IntPtr mTextPtr;
        public UnicodeTextPartData()
        {
        }
        unsafe internal UnicodeTextPartData(BeldeviaPartData* inPartData) : 
            base(inPartData)
        {
            bool success = false;
            try
            {
                if (inPartData->mDataType != (int)PartDataType.UnicodePlainText)
                    throw new Exception((int)ERRORCODE.INTERNAL_ERROR);
                // length counts characters, not bytes: a length of 3 reads 3 UTF-16 units, which
                // is 6 bytes.
                mText = new string(inPartData->unicode, 0, inPartData->length);
	            success = true; 
            }
            finally
            {
		        if (!success)
			        base.Dispose(true);
            }
        }

        /// <summary>
        /// IntPtr.Zero means GetCData has not run yet, so there is nothing to free.
        /// </summary>
        unsafe private void  ReleaseResources()
        {
            if (mTextPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(mTextPtr);
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }
        unsafe internal override BeldeviaPartData* GetCData(BeldeviaPartData * s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.UnicodePlainText;
            if (mTextPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(mTextPtr);
            // StringToHGlobalUni allocates a null-terminated UTF-16 copy, so "abc" takes 8 bytes,
            // while s->length below is set to 3 without the terminator. Text must be set first,
            // because mText.Length throws on null.
            char * text = (char *)Marshal.StringToHGlobalUni(mText).ToPointer();
            mTextPtr = new IntPtr(text);
            s->unicode = text;
            s->length = mText.Length;
            return s;
        }
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
            inEnumerator.OnUnicodePlainTextPartInternal(part, this);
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

    /// <summary>
    /// Copies raw data from native memory on construction, and builds a native copy that is owned
    /// by this object.
    /// </summary>
    public class DataPartData : PartData
    {
        private byte[] mData;
        unsafe private sbyte *mDataPtr;

        public DataPartData()
        {
        }

        unsafe internal DataPartData(BeldeviaPartData* inPartData) : 
            base(inPartData)
        {
            bool success = false;
            try
            {
                // Only records tagged BasePart are accepted; any other tag throws INTERNAL_ERROR.
                if (inPartData->mDataType != (int)PartDataType.BasePart)
                    throw new Exception((int)ERRORCODE.INTERNAL_ERROR);

                mData = new byte[inPartData->length];
                IntPtr start = new IntPtr(inPartData->bytes);
                System.Runtime.InteropServices.Marshal.Copy(start, mData, 0, inPartData->length);

    	        success = true; 
            }
            finally
            {
		        if (!success)
			        base.Dispose(true);
            }
        }

        public byte[] Data
        {
            get { return mData; }
            set { mData = value; }
        }

        /// <summary>
        /// Data must be set first. The previous native copy is freed before a new buffer of
        /// mData.Length bytes is allocated, filled and pointed to by s-&gt;bytes.
        /// </summary>
        unsafe internal override BeldeviaPartData* GetCData(BeldeviaPartData * s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.BasePart;
            NativeMethods.BeldeviaDeallocateBeldeviaPartData(mDataPtr);
            mDataPtr = (sbyte*)NativeMethods.BeldeviaMalloc((uint)mData.Length);
            System.Runtime.InteropServices.Marshal.Copy(mData, 0, new IntPtr(mDataPtr), mData.Length);
            s->bytes = (char*)mDataPtr;
            s->length = mData.Length;
            return s;
        }
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
                inEnumerator.OnDataPartInternal(part, this);
        }
        /// <summary>
        /// Frees the buffer directly and sets mDataPtr to null, so a second Dispose(true) passes
        /// null instead of the freed pointer; the base receives the same disposing flag in both
        /// cases.
        /// </summary>
        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                NativeMethods.BeldeviaDeallocateBeldeviaPartData(mDataPtr);
                mDataPtr = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Refers to content by file path only; no file is read here.
    /// </summary>
    public class FilePartData : PartData
    {
        private String mFilePath;
        unsafe private IntPtr mFilePathPtr;
        public FilePartData()
        {
        }
        unsafe internal FilePartData(BeldeviaPartData* inPartData) : 
            base(inPartData)
        {
            bool success = false;
            try
            {
                if (inPartData->mDataType != (int)PartDataType.FilePart)
                    throw new Exception((int)ERRORCODE.INTERNAL_ERROR);
                // Reads the native path up to its first null character.
                mFilePath = new string(inPartData->filepath);
            	success = true; 
            }
            finally
            {
		        if (!success)
			        base.Dispose(true);
            }
        }

        unsafe private void  ReleaseResources()
        {
            if (mFilePathPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(mFilePathPtr);
        }

        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }
        /// <summary>
        /// Fills only the type tag and filepath; no length is written for this kind. The path goes
        /// out as a null-terminated UTF-16 copy that is freed on the next call or on disposal.
        /// </summary>
        unsafe internal override BeldeviaPartData* GetCData(BeldeviaPartData * s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.FilePart;
            if (mFilePathPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(mFilePathPtr);
            char * text = (char *)Marshal.StringToHGlobalUni(mFilePath).ToPointer();
            mFilePathPtr = new IntPtr(text);
            s->filepath = text;
            return s;
        }
        /// <summary>
        /// File parts throw INTERNAL_ERROR here, so no enumerator callback ever receives one.
        /// </summary>
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
            throw new Exception((int)ERRORCODE.INTERNAL_ERROR);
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

    public class CompositePartData : PartData
    {
        /// <summary>
        /// Child wrappers built in the constructor or set through SubParts; GetCData and
        /// ProcessWithEnumerator read from this array.
        /// </summary>
        private MessagePart[] mMsgs;
        /// <summary>
        /// Native array of child handles built by GetCData and handed to the record through
        /// s-&gt;parts.
        /// </summary>
        unsafe private BeldeviaOpaqueMessagePart** mSubParts;

        public CompositePartData()
        {
        }
        /// <summary>
        /// Each sub part handle is taken over by a new MessagePart.
        /// </summary>
        unsafe internal CompositePartData(BeldeviaPartData *inPartData) : 
            base(inPartData)
        {
            // A wrong tag disposes the base and throws INTERNAL_ERROR before any sub-part is
            // wrapped.
            if (inPartData->mDataType != (int)PartDataType.CompositePart)
            {
                base.Dispose(true);
                throw new Exception((int)ERRORCODE.INTERNAL_ERROR);
            }
            // numParts sets the array size, so 0 gives a composite with no children.
            mMsgs = new MessagePart[inPartData->numParts];
            for (int i = 0; i < mMsgs.Length; i++)
                mMsgs[i] = new MessagePart(inPartData->parts[i]);
        }

        unsafe private void  ReleaseResources()
        {
                NativeMethods.BeldeviaDeallocateBeldeviaPartData(mSubParts);
        }

        public MessagePart[] SubParts
        {
            get { return mMsgs; }
            set {  mMsgs = value; }
        }

        unsafe internal override BeldeviaPartData* GetCData(BeldeviaPartData * s)
        {
            base.GetCData(s);
            s->mDataType = (int)PartDataType.CompositePart;

            // When SubParts is null, nothing about parts is written to s and the pointer array
            // from an earlier call stays in place.
            if (mMsgs != null)
            {
                NativeMethods.BeldeviaDeallocateBeldeviaPartData(mSubParts);
                s->numParts = mMsgs.Length;

                uint size;
                // For example, 3 parts on a 64-bit process give 3 × 8 = 24 bytes.
                uint count = (uint)mMsgs.Length;
                // Each slot is counted at the size of a pointer. Beyond uint.MaxValue / that size
                // entries, the size is clamped to uint.MaxValue so the multiplication cannot wrap.
                if (count > uint.MaxValue / (uint)sizeof(void*))
                    size = uint.MaxValue;
                else
                    size = count * (uint)sizeof(void*);

                mSubParts = (BeldeviaOpaqueMessagePart**)NativeMethods.BeldeviaMalloc(size);
                for (int i = 0; i < mMsgs.Length; i++)
                {
                    // Each slot receives the pointer the child's GetObject returns; the children
                    // themselves are not copied.
                    mSubParts[i] = ((BeldeviaOpaqueMessagePart*)mMsgs[i].GetObject());
                }
                s->parts = mSubParts;
            }

            return s;
        }
        /// <summary>
        /// Calls the start callback, then wraps each child in a new MessagePart and processes it
        /// through the enumerator, then calls the end callback. A composite with two children
        /// therefore yields start, everything for the first child, everything for the second, then
        /// end. SubParts must not be null here, because the foreach throws on a null array.
        /// </summary>
        unsafe internal override void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator)
        {
            inEnumerator.OnCompositePartStartInternal(part, this);
            foreach (MessagePart thePart in mMsgs)
            {
                MessagePart subPart = new MessagePart(thePart);
                inEnumerator.ProcessMessagePartInternal(subPart);
            }
            inEnumerator.OnCompositePartEndInternal(part, this);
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
