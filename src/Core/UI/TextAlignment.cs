/*
 * Horizontal text alignment: left, centred or right.
 */
namespace Vellalia.Core.UI
{
	public enum TextAlignment
	{
		taLeft,
		taCenter,
		taRight
	}
}
