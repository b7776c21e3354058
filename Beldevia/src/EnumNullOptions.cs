/*
 * Defines a uint-based options enum whose single member, NullOptions, equals zero.
 */
namespace Beldevia {
	public enum EnumNullOptions : uint {
		NullOptions = (0x0000),
	}
}
