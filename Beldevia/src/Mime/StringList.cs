namespace Beldevia.Mime
{
	///----------------------------------------------------------------------------
	/// Class:		StringList
	///
	/// Description:
	///		Wrapper for a native list of strings.
	///
	///----------------------------------------------------------------------------
	public class StringList : BaseObject
	{
		internal unsafe StringList( BeldeviaOpaqueStringList* inStringList ) : base ( inStringList ) {
		}

		internal unsafe StringList( uint inStringList ) : base ( (void*)inStringList ) {
		}

		internal unsafe StringList( System.IntPtr inStringList ) : base ( (void*)inStringList ) {
		}

		/// <summary>
		/// A new list holding the strings of inStringList.
		/// </summary>
		public unsafe StringList( StringList inStringList )
			: base ( NativeMethods.Add( new System.Collections.Generic.List<string>( NativeMethods.Get<System.Collections.Generic.List<string>>( inStringList.mObject ) ) ) ) {
		}

		private void DefaultCtor()
		{
		}

		///---------------------------------------------------------------------------
		/// Function:	AddString
		///
		/// Description:
		///		Adds a new string to the list.
		///
		///---------------------------------------------------------------------------
		public void AddString( string inString )
		{
			// Passes 0 as the options value; use the native call directly if other options are
			// needed.
			AddString( inString, 0 );
		}

		///---------------------------------------------------------------------------
		/// Function:	GetCount
		///
		/// Description:
		///		Gets the number of strings in this string list.
		///
		///---------------------------------------------------------------------------
		public uint GetCount( )
		{
			// Forwards with 0 for the options value.
			return ( GetCount( 0 ) );
		}

		///---------------------------------------------------------------------------
		/// Function:	GetString
		///
		/// Description:
		///		Gets the string at the given index.
		///
		///---------------------------------------------------------------------------
		public unsafe string GetString( uint inIndex )
		{
			char* 	theString;
			string 	result = "";

			// A null pointer from the native call is reported as an IncorrectParameter exception
			// rather than returned as an empty string; callers never see null.
			theString 	= NativeMethods.BeldeviaStringListGetString( mObject, inIndex, 0 );
			
			if ( theString == null )
				throw new Exception( (int)ResultCodes.IncorrectParameter );
			
			// The characters are copied into a managed string here, so the result stays valid
			// after the native list changes or is released.
			result = new string( theString );

			return ( result );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	GetString
		///
		/// Description:
		///		Gets the string at the given index.
		///
		///---------------------------------------------------------------------------
		public unsafe string GetString( uint inIndex, uint inOptions )
		{
			char* 	theString;
			string 	result = "";

			// Same as the one-argument overload except that inOptions is passed through instead of
			// 0.
			theString 	= NativeMethods.BeldeviaStringListGetString( mObject, inIndex, inOptions );
			
			if ( theString == null )
				throw new Exception( (int)ResultCodes.IncorrectParameter );
			
			result = new string( theString );
			
			return ( result );
		}
		
		///---------------------------------------------------------------------------
		/// Property:	this
		///
		/// Description:
		///		Receive a specific string in this string list.
		///
		///---------------------------------------------------------------------------
		public unsafe string this[ uint inIndex ]
		{
			get {
					char* 	theString;
					string 	result = "";
		
					// Uses 0 for options, so indexing matches GetString(inIndex) and throws the
					// same way when the native call gives null.
					theString 	= NativeMethods.BeldeviaStringListGetString( mObject, inIndex, 0 );
					
					if ( theString == null )
						throw new Exception( (int)ResultCodes.IncorrectParameter );
					
					result = new string( theString );
		
					return ( result );
			}
		}
		
		///---------------------------------------------------------------------------
		/// Function:	SetUserData
		///
		/// Description:
		///		Sets user defined info that can be retrieved later.
		///
		///---------------------------------------------------------------------------
		public void SetUserData( uint inKey, byte[] inData )
		{
			base.SetUserData( inKey, inData );
		}
		
		///---------------------------------------------------------------------------
		/// Function:	GetUserData
		///
		/// Description:
		///		Gets user defined info in this object.
		///
		///---------------------------------------------------------------------------
		public void GetUserData( uint inKey, ref byte[] outData )
		{
			base.GetUserData( inKey, ref outData );
		}

		///---------------------------------------------------------------------------
		/// Function:	Dispose
		///
		/// Description:
		///		Perform object specific disposal tasks.
		///
		///---------------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			// Both branches end in base.Dispose; the empty try keeps the base call in a finally so
			// it still runs if managed cleanup is ever added there.
			if( disposing )
			{
				// Release managed resources
				try {
				}
				finally {
					base.Dispose( disposing );
				}
			}
			else
			{
				// Release unmanaged resources
				base.Dispose( disposing );
			}
		}
	}
}
