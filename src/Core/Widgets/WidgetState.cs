/*
 * Active, hidden, or in transition on or off.
 */
namespace Vellalia.Core.Widgets
{
	public enum WidgetState
	{
		Active,
		Hidden,
		TransitionOn,
		TransitionOff
	}
}
