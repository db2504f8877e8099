/*
 * The same three horizontal alignments, in the UI2 namespace.
 */
namespace Vellalia.Core.UI2
{
	public enum TextAlignment
	{
		taLeft,
		taCenter,
		taRight
	}
}
