using System;

namespace Beldevia
{
	///---------------------------------------------------------------------------
	/// Class:		Pop3Session
	///
	/// Description:
	///		Wrapper class for the native Pop3 session object.
	///
	///---------------------------------------------------------------------------
	public class Pop3Session : IDisposable
	{
		//
		// Protected Data Members
		//
		unsafe protected	BeldeviaOpaquePop3Session	*mObject;

		unsafe protected Pop3Session()
		{
			// No native session is attached at first; mObject stays null until set elsewhere.
			mObject			= null;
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
			// Releases the native session; calling it as well as Dispose releases the object
			// twice.
			NativeMethods.BeldeviaObjectRelease( mObject );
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
				// Only explicit disposal releases the session; mObject is left set afterwards, so
				// Dispose should be called once.
				NativeMethods.BeldeviaObjectRelease( mObject );
			}
		}

		unsafe public void Dispose()
		{
			// Perform tasks for disposing of managed and unmanaged resources.
			Dispose( true );
			// Prevents finalization after the native session has already been released.
			GC.SuppressFinalize( this );
		}
	}
}
