using Beldevia.Mime;

namespace Beldevia.Mime
{
	/// <summary>
	/// The kind of data a BeldeviaPartData carries, written by GetCData and checked by the part
	/// data constructors.
	/// </summary>
	public enum PartDataType : int
	{
		Binary = 0,
		UnicodePlainText = 1,
		BasePart = 2,
		FilePart = 3,
		CompositePart = 4,
		HtmlText = 5,
	}
}
