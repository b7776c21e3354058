using System;

namespace Beldevia
{
	///---------------------------------------------------------------------------
	/// Class:		MessageInfoList
	///
	/// Description:
	///		Wrapper object for the Pop3 message info list object.
	///
	///---------------------------------------------------------------------------
	public class MessageInfoList : IDisposable
	{
		//
		// Protected Data Members
		//
		unsafe protected	BeldeviaOpaquePop3MessageInfoList	*mObject;

		//
		// Protected Member Functions
		//
		unsafe protected MessageInfoList()
		{
			// Starts with no native object; a subclass or the native side must set mObject before
			// GetObject or Dispose is useful.
			mObject					= null;
		}

		///---------------------------------------------------------------------------
		/// Function:	ReleaseObject
		///
		/// Description:
		///		Releases the wrapped native object.
		///
		///---------------------------------------------------------------------------
		private unsafe void ReleaseObject()
		{
			// Releases mObject; it must not run along with Dispose on the same
			// object, or the native object is released twice.
			NativeMethods.BeldeviaObjectRelease( mObject );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	GetObject
		///
		/// Description:
		///		internal method for retrieving this object created in the C++ side.
		///
		///---------------------------------------------------------------------------
		unsafe internal BeldeviaOpaquePop3MessageInfoList * GetObject()
		{
			// Hands out the raw native pointer without adding a reference; it is only valid until
			// this wrapper is disposed.
			return( mObject );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	Dispose
		///
		/// Description:
		///		Perform object specific disposal tasks.
		///
		///---------------------------------------------------------------------------
		unsafe protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Releases only when disposing is true; mObject is cleared afterwards, so a second
				// Dispose releases nothing.
				NativeMethods.BeldeviaObjectRelease( mObject );
				mObject = null;
			}
		}

		unsafe public void Dispose()
		{
			// Perform tasks for disposing of managed and unmanaged resources.
			Dispose( true );
			// Stops a finalizer from running after the native object has been released.
			GC.SuppressFinalize( this );
		}
	}
}
