/*
 * Lists the five states of the slot machine, Ready through Animation.
 */
namespace Vellalia.Logic
{
	public enum SlotMachineState
	{
		Ready,
		Starting,
		Spinning,
		Finished,
		Animation
	}
}
