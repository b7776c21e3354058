namespace Beldevia {
	/// <summary>
	/// Library failures that no server or ResultCodes value describes; the values lie below every
	/// ResultCodes member, so the two never meet.
	/// </summary>
	public enum ERRORCODE : int {
		OUT_OF_MEMORY = -100,
		INTERNAL_ERROR = -101,
	}
}
