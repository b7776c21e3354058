/*
 * Holds a set of unsigned numbers in a SortedSet behind a handle. Duplicates collapse and
 * enumeration is ascending, and ImapSession reads the set as either sequence numbers or UIDs.
 * Union and difference with another set change only this set.
 */
using System;
using System.Collections.Generic;

namespace Beldevia.Imap
{
	/// <summary>
	/// A set of message sequence numbers or UIDs.
	/// </summary>
	public class ImapSequenceSet : BaseObject
	{
		/// <summary>
		/// Creates a new, empty set and adds it to the native table.
		/// </summary>
		public unsafe ImapSequenceSet() : base( NativeMethods.Add( new SortedSet<uint>() ) )
		{
		}

		/// <summary>
		/// Wraps an existing handle without adding an object, so disposing this wrapper releases
		/// that handle.
		/// </summary>
		internal unsafe ImapSequenceSet( uint inSet ) : base( (void*)inSet )
		{
		}

		internal unsafe SortedSet<uint> Numbers
		{
			get { return NativeMethods.Get<SortedSet<uint>>( mObject ); }
		}

		public void AddNumber( uint inNumber )
		{
			AddNumber( inNumber, 0 );
		}

		public void AddNumber( uint inNumber, uint inOptions )
		{
			// Adding a number already present leaves the set unchanged.
			Numbers.Add( inNumber );
		}

		public uint GetCount()
		{
			// Counts through the ICollection view of the SortedSet behind the handle.
			return GetCount( 0 );
		}

		public bool ContainsNumber( uint inNumber )
		{
			return Numbers.Contains( inNumber );
		}

		public void AddSequenceSet( ref ImapSequenceSet inSet )
		{
			// The argument's numbers are read only, so that set is left as it was.
			Numbers.UnionWith( inSet.Numbers );
		}

		public void RemoveSequenceSet( ref ImapSequenceSet inSet )
		{
			Numbers.ExceptWith( inSet.Numbers );
		}
	}
}
