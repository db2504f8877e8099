/*
 * Two slide directions: horizontal or vertical.
 */
namespace Vellalia.Core.Widgets
{
	public enum Widget2SlideDirection
	{
		dirHorizontal,
		dirVertical
	}
}
