namespace Beldevia {
	/// <summary>
	/// Zero means success and every failure code is negative, so callers can test for a result
	/// below zero. Two names share a value, so converting a result to its name cannot tell them
	/// apart. Members are not in numeric order, because Timeout comes last.
	/// </summary>
	public enum ResultCodes : int {
		/// <summary>carset undetected. pszValue is returned containing an empty string.</summary>
		Chartset = -51,
		/// <summary>operation called in wrong context</summary>
		CallNotInContext = -50,
		/// <summary>list is not ready. no evaluation performed as yet by the source library or requested operation</summary>
		SubListNotEvaluted = -46,
		/// <summary>file io operation failed</summary>
		FileIO = -43,
		/// <summary>file not found</summary>
		FileNotFound = -42,
		/// <summary>Mailing address not valid.</summary>
		AddrInvalid = -40,
		/// <summary>the requested field is not available</summary>
		NoSuchField = -35,
		/// <summary>the requested action requires an active connection</summary>
		NotConnected = -35,
		/// <summary>the requested action is not allowed while a connection is active. caller must disconnect before requesting another connection</summary>
		AlreadyConnected = -32,
		/// <summary>the information supplied does not correspond with the existing registration data</summary>
		InvalidRegData = -31,
		/// <summary>the input paramater is invalid</summary>
		IncorrectParameter = -30,
		/// <summary>ssl handshake has failed</summary>
		SslHandshakeFailed = -28,
		/// <summary>unexpected operation failed - this is a general error code</summary>
		Unknown = -9,
		/// <summary>server does not support the requested command</summary>
		CommandNotSupported = -8,
		/// <summary>server has reported failure for the last command sent</summary>
		CommandFailed = -7,
		/// <summary>server has dropped connection</summary>
		ConnectionReset = -6,
		/// <summary>connection abort requested by the client</summary>
		InterruptedByUser = -5,
		/// <summary>connection established but not confirmed by the server</summary>
		ConnectUnconfirmed = -2,
		/// <summary>connection has failed to establish - the specified address may be invalid or the server has refused the connection request</summary>
		ConnectFailed = -1,
		/// <summary>operation completed without any error</summary>
		NoErr = 0,
		/// <summary>operation timeout</summary>
		Timeout = -37,
	}
}
