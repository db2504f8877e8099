/*
 * Four states: active, hidden, or in transition on or off.
 */
namespace Vellalia.Core.Widgets
{
	public enum Widget2State
	{
		Active,
		Hidden,
		TransitionOn,
		TransitionOff
	}
}
