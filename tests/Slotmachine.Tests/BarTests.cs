/*
 * Checks the slot bar and player counts without a running game. Collecting a win moves it into the
 * credit display over frames, an abort jumps to the final counts, and each button tap is reported
 * once.
 */
using System;
using System.Collections.Generic;
using Vellalia.Objects;
using Vellalia.UI;
using Xunit;

namespace Slotmachine.Tests
{
	public class BarTests
	{
		[Fact]
		public void CollectingAWinCountsCreditUpAndWinDown()
		{
			SlotGameBar bar = new SlotGameBar(null, null);
			Player player = new Player(null, null);
			player.PlayerUI = bar;
			player.UpdatePunkteKonto(1000);
			player.ActionPunkteGewinn(300, false);

			// Collecting runs over frames: the asserts expect 150 of the 300 moved after 275 ms,
			// and all of it, with the win shown as 0, after 300 ms more.
			player.ActionUpdatePunkteKonto(false);
			Assert.False(player.CollectingDone);

			bar.Update(TestGame.Frame(275));
			Assert.Equal("1150", bar.textPunktespeicher.Text);
			bar.Update(TestGame.Frame(300));
			Assert.True(player.CollectingDone);
			Assert.Equal("1300", bar.textPunktespeicher.Text);
			Assert.Equal("0", bar.textPunktegewinn.Text);
		}

		[Fact]
		public void AbortJumpsToTheEndAndCountsAddUp()
		{
			SlotGameBar bar = new SlotGameBar(null, null);
			bar.Punktegewinn = 100;
			bar.AddPunktegewinn(200, TimeSpan.FromSeconds(1));
			bar.Update(TestGame.Frame(100));
			bar.AddPunktegewinn(50, TimeSpan.FromSeconds(1));
			// Abort jumps to the end of every queued count: 100 + 200 + 50 = 350.
			bar.AbortAnimation();
			Assert.Equal("350", bar.textPunktegewinn.Text);
			Assert.False(bar.InAnimation);
		}

		[Fact]
		public void ButtonsReportEachTapOnce()
		{
			TestGame.Play(ButtonsReport);
		}

		void ButtonsReport(TestGame game)
		{
			SlotGameBar bar = new SlotGameBar(game.Manager, null);
			bar.LoadContent(game.Manager.ContentByName("default"));
			List<SlotGameBarButton> taps = new List<SlotGameBarButton>();
			// The handler sets Spinning from Start and Stop, so the same spot at x 1220 reports
			// Start, Stop, Start. A disabled Gamble ignores its tap, so seven taps give six
			// reports.
			bar.OnButtonClick += (s, e) =>
			{
				taps.Add(e.Button);
				if (e.Button == SlotGameBarButton.Start || e.Button == SlotGameBarButton.Stop)
					bar.Spinning = e.Button == SlotGameBarButton.Start;
				if (e.Button == SlotGameBarButton.Gamble)
					bar.EnableButton(SlotGameBarButton.Gamble, false);
			};

			TestGame.Tap(bar, 1220, 700);
			TestGame.Tap(bar, 1220, 700);
			TestGame.Tap(bar, 1220, 700);
			TestGame.Tap(bar, 1029, 700);
			TestGame.Tap(bar, 1029, 700);
			bar.EnableButton(SlotGameBarButton.Gamble, true);
			TestGame.Tap(bar, 1029, 700);
			TestGame.Tap(bar, 1124, 700);

			Assert.Equal(new[] { SlotGameBarButton.Start, SlotGameBarButton.Stop, SlotGameBarButton.Start,
				SlotGameBarButton.Gamble, SlotGameBarButton.Gamble, SlotGameBarButton.AutoStart }, taps);
			Assert.True(bar.AutoStart);
		}
	}
}
