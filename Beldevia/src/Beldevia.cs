namespace Beldevia
{
	using System;
	using System.Runtime.InteropServices;
	using Beldevia.Imap;

	/// <summary>
	/// Provides data for operation events
	/// </summary>
	public class OperationEventArgs : EventArgs
	{
		private uint mOperationCode;
	
		/// <summary>
		/// Gets the operation code
		/// </summary>
		/// <remarks>Returns one of the OC_* constants defined in <see cref="AdvancedConstants"/></remarks>
		public uint OperationCode
		{
			get { return mOperationCode; }
		}

		/// <summary>
		/// The constructor is internal, so only this library creates these event arguments.
		/// </summary>
		internal OperationEventArgs(uint inOperationCode)
		{
			mOperationCode = inOperationCode;
		}
	}	
	/// <summary>
	/// Provides data for data events
	/// </summary>
	public class DataEventArgs : EventArgs
	{
		private uint mTransferedSize;
		private uint mTotalSize;
		
		/// <summary>
		/// Gets the transfered data size
		/// </summary>
		public uint TransferedSize
		{
			get { return mTransferedSize; }
		}

		/// <summary>
		/// Gets the total data size to be transferred
		/// </summary>
		public uint TotalSize
		{
			get { return mTotalSize; }
		}

		/// <summary>
		/// The two sizes are stored exactly as given, with no check that the transferred size stays
		/// at or below the total size.
		/// </summary>
		internal DataEventArgs(uint inTransferedSize, uint inTotalSize)
		{
			mTransferedSize = inTransferedSize;
			mTotalSize = inTotalSize;
		}
	}	
	/// <summary>
	/// Provides data for server error events
	/// </summary>
	public class ServerErrorEventArgs : EventArgs
	{
		private string mServerReply;
		private uint mReplyCode;

		/// <summary>
		/// Gets the server reply
		/// </summary>
		public string ServerReply
		{
			get { return mServerReply; }
		}
		/// <summary>
		/// Gets the reply code
		/// </summary>
		public uint ReplyCode
		{
			get { return mReplyCode; }
		}

		/// <summary>
		/// The reply text and its code are kept as a pair for the error event; the reply may be
		/// null if the caller passes null.
		/// </summary>
		internal ServerErrorEventArgs(string inServerReply, uint inReplyCode)
		{
			mServerReply = inServerReply;
			mReplyCode = inReplyCode;
		}
	}	
	/// <summary>
	/// Represents errors that occur during Mail.IT.NET exection
	/// </summary>
	public class Exception : System.Exception, IDisposable
	{
		/// <summary>
		/// Gets the Mail.It.NET execution error code
		/// </summary>
		public int ErrorCode
		{
			get { return mErrorCode; }
		}
		/// <summary>
		/// The code is fixed per subclass: -7 command failed, -50 call not in context, -5
		/// cancelled, -30 invalid license.
		/// </summary>
		internal Exception(int inErrorCode) : base()
		{
			mErrorCode = inErrorCode;
		}
		/// <summary>
		/// Releases the Exception object.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
        	// Only the finalizer path calls Finalize; the disposing path releases nothing, because
        	// this base type holds no unmanaged data of its own.
        	if (!disposing)
			{
				Finalize();
			}
		}
		/// <summary>
		/// Releases all resources used by Exception.
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) runs before the finalizer is suppressed, so if it throws, the
			// finalizer can still run later.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Initializes Exception new instance.
		/// </summary>
		protected Exception() : base() {}
				
		/// <summary>
		/// Internal Exception object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
		
	
		/// <summary>
		/// Protected field where the error code is stored.
		/// </summary>
		protected int mErrorCode;
	}
	/// <summary>
	/// Represents errors that occur due to command execution failure
	/// </summary>
	public class CommandFailedException : Exception
	{
		/// <summary>
		/// CommandFailedException new instance constructor.
		/// </summary>
		internal CommandFailedException() : base((int)ResultCodes.CommandFailed)
		{
		}
		/// <summary>
		/// Releases the CommandFailedException object.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The try block is empty, so the finally clause always calls base.Dispose(true); work
			// added to the try block cannot stop the base release from running.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path this passes false down, so the base class calls its own
				// private Finalize rather than this class's one.
				base.Dispose(false);
			}
		}
		/// <summary>
		/// Internal CommandFailedException object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
		
	}
	/// <summary>
	/// Represents errors that occur due to call not being in context
	/// </summary>
	public class CallNotInContextException : Exception
	{
		/// <summary>
		/// CallNotInContextException new instance constructor.
		/// </summary>
		internal CallNotInContextException() : base((int)ResultCodes.CallNotInContext)
		{
		}
		/// <summary>
		/// Releases the CallNotInContextException object.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		/// <summary>
		/// Internal CallNotInContextException object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
		
	}
	/// <summary>
	/// Represents errors that occur when command was cancelled
	/// </summary>
	public class CommandCancelledException : Exception
	{
		/// <summary>
		/// CommandCancelledException new instance constructor.
		/// </summary>
		internal CommandCancelledException() : base((int)ResultCodes.InterruptedByUser)
		{
		}
		/// <summary>
		/// Releases the CommandCancelledException object.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		/// <summary>
		/// Internal CommandCancelledException object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
		
	}
	/// <summary>
	/// Represents errors that occur due to license validation failure
	/// </summary>
	public class InvalidLicenseException : Exception
	{
		/// <summary>
		/// InvalidLicenseException new instance constructor.
		/// </summary>
		internal InvalidLicenseException() : base(-30)
		{
		}
		/// <summary>
		/// Releases the InvalidLicenseException object.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		/// <summary>
		/// Internal InvalidLicenseException object finalizer.
		/// </summary>
		private void Finalize()
		{
		}
	}
	/// <summary>
	/// Represents a licensing class
	/// </summary>
	public class License
	{
		/// <summary>
		/// License new instance constructor
		/// </summary>
		public License()
		{
		}

		/// <summary>
		/// The licence key that the application hands to the library.
		/// </summary>
		public static string Key;
	}
}
