/*
 * Runs a machine through two spins inside the game loop. In the first, frame updates stop the
 * reels one by one; in the second, Stop halts them all at once. After each spin the shown symbols
 * must match the generated stop values, and the machine must return to Ready.
 */
using System.Linq;
using Vellalia.Logic;
using Vellalia.Objects;
using Xunit;
using Machine = Vellalia.Reels.Slotmachine;

namespace Slotmachine.Tests
{
	public class ReelTests
	{
		[Fact]
		public void ReelsStopInTurnOnTheGeneratedStopOrAtOnceOnStop()
		{
			// Play runs ReelsStop on the game thread once the game screen is idle.
			TestGame.Play(ReelsStop);
		}

		void ReelsStop(TestGame game)
		{
			Machine machine = new Machine(game.Manager, null);
			machine.Initialize();
			// strips without a win: reel i shows symbols 2i and 2i+1
			machine.PARSheet.Reels = Enumerable.Range(0, 5).Select(i =>
				new[] { (SlotSymbol)(2 * i), (SlotSymbol)(2 * i + 1), (SlotSymbol)(2 * i) }).ToArray();
			// Credits are given so that Start can charge a stake.
			machine.Player = new Player(game.Manager, null);
			machine.Player.Logic.PunkteKonto = 1000;

			for (int spin = 0; spin < 2; spin++)
			{
				machine.Start();
				machine.Update(TestGame.Frame(16));
				Assert.Equal(SlotMachineState.Spinning, machine.SlotState);
				Assert.True(machine.SlotLines.All(l => !l.Stopped));

				if (spin == 0)
				{
					while (!machine.SlotLines[0].Stopped) machine.Update(TestGame.Frame(16));
					// Reel 0 stops while reel 4 still spins.
					Assert.False(machine.SlotLines[4].Stopped);
					while (!machine.SlotLines[4].Stopped) machine.Update(TestGame.Frame(16));
				}
				else
				{
					machine.Stop();
					// After Stop, a single frame is enough for every reel to stop.
					machine.Update(TestGame.Frame(16));
				}

				Assert.True(machine.SlotLines.All(l => l.Stopped));
				for (int i = 0; i < 5; i++)
					Assert.Equal(Enumerable.Range(0, 3).Select(j => machine.StopValues.GetValues(i, j)),
						Enumerable.Range(0, 3).Select(machine.SlotLines[i].Symbol));

				// no win: back to Ready after the wait
				for (int f = 0; f < 40 && machine.SlotState != SlotMachineState.Ready; f++)
				{
					// The manager is updated too, so its timed steps advance. The loop gives up
					// after 40 frames.
					game.Manager.Update(TestGame.Frame(16));
					machine.Update(TestGame.Frame(16));
				}
				Assert.Equal(SlotMachineState.Ready, machine.SlotState);
			}
		}
	}
}
