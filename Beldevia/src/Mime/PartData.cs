/*
 * Converts the header fields every MIME part has between managed fields and a native
 * BeldeviaPartData struct. The unsafe constructor copies a native struct in, and GetCData writes
 * the fields back out. GetCData also allocates an unmanaged ANSI copy of the content ID that this
 * object owns. That copy is freed on the next GetCData call or on Dispose, so a filled struct must
 * not be used after either.
 */
using System;
using System.Runtime.InteropServices;

namespace Beldevia.Mime
{
	public abstract class PartData : IDisposable
	{
		private string mContentID;
		private ContentField mContentType;
		private ContentField mContentDisposition;
		private uint mEncoding;

		/// <summary>
		/// Zero means no buffer is held, so ReleaseContentID has nothing to free.
		/// </summary>
		internal IntPtr mContentIDPtr = IntPtr.Zero;

		internal unsafe PartData(BeldeviaPartData* inPartData)
		{
			mContentID = null;
			mContentType = null;
			mContentDisposition = null;
			mEncoding = inPartData->mEncoding;

			uint anEncoded;

			if (inPartData->mContentIDEncoded != null)
				this.mContentID = new string(inPartData->mContentIDEncoded);

			// A zero handle means the native part has no content type, so the field stays null.
			anEncoded = (uint)inPartData->mContentTypeEncoded;
			if (anEncoded != 0)
				mContentType = new ContentField(anEncoded);

			anEncoded = (uint)inPartData->mContentDispositionEncoded;
			if (anEncoded != 0)
				mContentDisposition = new ContentField(anEncoded);
		}

		private void ReleaseContentID()
		{
			if (mContentIDPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(mContentIDPtr);
				// Resetting to Zero keeps a later GetCData or Dispose from freeing the same buffer
				// twice.
				mContentIDPtr = IntPtr.Zero;
			}
		}

		public PartData()
		{
			mEncoding = 4;
		}

		internal abstract void ProcessWithEnumerator(MessagePart part, MessagePartEnumerator inEnumerator);

		/// <summary>
		/// Fills the fields that every part has: the content ID, kept in mContentIDPtr until the
		/// next call or Dispose, the content type and disposition handles and the encoding.
		/// </summary>
		internal virtual unsafe BeldeviaPartData* GetCData(BeldeviaPartData* s)
		{
			// Freeing first means a null ContentID writes a null pointer rather than the previous
			// call's pointer.
			ReleaseContentID();
			if (mContentID != null)
				mContentIDPtr = (IntPtr)NativeMethods.Ansi(mContentID);
			s->mContentIDEncoded = (sbyte*)mContentIDPtr;
			s->mContentTypeEncoded = mContentType == null ? null : (BeldeviaOpaqueContentField*)mContentType.Handle;
			s->mContentDispositionEncoded = mContentDisposition == null ? null : (BeldeviaOpaqueContentField*)mContentDisposition.Handle;
			s->mEncoding = mEncoding;
			return s;
		}

		public string ContentID
		{
			get
			{
				return mContentID;
			}
			set
			{
				mContentID = value;
			}
		}

		public ContentField ContentType
		{
			get
			{
				return mContentType;
			}
			set
			{
				mContentType = value;
			}
		}

		public ContentField ContentDisposition
		{
			get
			{
				return mContentDisposition;
			}
			set
			{
				mContentDisposition = value;
			}
		}

		public uint Encoding
		{
			get
			{
				return mEncoding;
			}
			set
			{
				mEncoding = value;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseContentID();
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
