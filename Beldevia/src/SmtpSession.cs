/*
 * Wraps a native SMTP session pointer, left null by the protected constructor, and hands it to
 * NativeMethods.BeldeviaObjectRelease when Dispose runs.
 */
using System;
using System.Runtime.InteropServices;

namespace Beldevia {
	public class SmtpSession : IDisposable {
		protected unsafe BeldeviaOpaqueSmtpSession* mObject;
		
		protected unsafe SmtpSession() {
			mObject=null;
		}
		
	#region Disposable
	
		private unsafe void ReleaseObject(){
			Beldevia.NativeMethods.BeldeviaObjectRelease(mObject);
		}
		
		/// <summary>
		/// The pointer is released only when disposing is true, so a call with false does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if(disposing) {
				Beldevia.NativeMethods.BeldeviaObjectRelease(mObject);
			}
		}
		
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	
	#endregion
	}
}
