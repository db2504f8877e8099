/*
 * Plays the game through the screen with taps at fixed positions: spin and stop, auto start,
 * Einsatz changes, line wins, the big win, the gamble, free spins, refilling empty credits, the
 * menu, purchase, expired and offline trials, settings, unlocking lines, button scaling and the
 * info pages. Each task is an iterator handed to TestGame.Play, and it yields conditions or null.
 * Ready first waits for an idle screen, then sets the credits and may replace the reels. The
 * device's record on the server is checked through ServerAccount. Shared static settings that a
 * test changes are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Vellalia;
using Vellalia.Core.Info;
using Vellalia.Core.Logic;
using Vellalia.Core.Store;
using Vellalia.GameScreens;
using Vellalia.Logic;
using Vellalia.UI.Menu;
using Xunit;

namespace Slotmachine.Tests
{
	/// <summary>
	/// The game's jobs, played with taps through the screen as the program starts it.
	/// </summary>
	public class GameScreenTests
	{
		/// <summary>
		/// Tap positions of the bar's buttons, all along y 704.
		/// </summary>
		const int StartX = 1220, AutoX = 1124, BetDownX = 661, BetUpX = 839, BetMaxX = 929, GambleX = 1029, MenuX = 50, InfoX = 136, BarY = 704;

		// menu buttons of the trial, at the dialog's top 122 plus their place
		const int SoundY = 122 + 83 + 50, MusicY = 122 + 163 + 50, BackY = 122 + 243 + 50, FullversionY = 122 + 323 + 50;

		/// <summary>
		/// The server's record for this device, looked up by DeviceInfo.ANID.
		/// </summary>
		static CasinoServer.Account ServerAccount
		{
			get { return TestGame.Server.Accounts[DeviceInfo.ANID]; }
		}

		/// <summary>
		/// These params helpers let reel tables be written inline as nested arrays.
		/// </summary>
		static SlotSymbol[][] Strips(params SlotSymbol[][] reels)
		{
			return reels;
		}

		static SlotSymbol[] Strip(params SlotSymbol[] symbols)
		{
			return symbols;
		}

		// one or two lines of three Nines: a win below the big win
		static readonly SlotSymbol[][] SmallWin = Strips(Strip(SlotSymbol.Nine), Strip(SlotSymbol.Nine),
			Strip(SlotSymbol.Nine, SlotSymbol.Ten, SlotSymbol.Ten), Strip(SlotSymbol.Ten), Strip(SlotSymbol.Ten));

		// every reel its own symbols: no win
		static readonly SlotSymbol[][] NoWin = Enumerable.Range(0, 5).Select(i => Strip((SlotSymbol)(2 * i), (SlotSymbol)(2 * i + 1))).ToArray();

		// a Diamond on each of the first three reels and nothing else that pays
		static readonly SlotSymbol[][] ThreeScatters = Strips(Strip(SlotSymbol.Diamond, SlotSymbol.Nine, SlotSymbol.Ten),
			Strip(SlotSymbol.Diamond, SlotSymbol.Jack, SlotSymbol.Queen), Strip(SlotSymbol.Diamond, SlotSymbol.King, SlotSymbol.Ace),
			Strip(SlotSymbol.Star), Strip(SlotSymbol.Comet));

		// the screen once idle, with these credits and reels
		static IEnumerable<Func<bool>> Ready(TestGame game, int credits, SlotSymbol[][] reels)
		{
			// Waits for an idle screen before touching the player, then sets the credits and, if
			// reels are given, replaces the PARSheet reels.
			yield return () => game.GameScreen.Idle;
			game.GameScreen.player.UpdatePunkteKonto(credits);
			if (reels != null)
				game.GameScreen.slotmachine.PARSheet.Reels = reels;
		}

		[Fact]
		public void StartsWithTheSlotScreenLoggedInWithTheServersCredits()
		{
			// Set before play so the login at start brings 12340 credits; on a first run the
			// account does not exist yet.
			if (TestGame.Server.Accounts.ContainsKey(DeviceInfo.ANID))
				ServerAccount.Credits = 12340;
			TestGame.Play(game =>
			{
				GameScreen screen = game.GameScreen;
				Assert.True(PlayerAccount.Instance.LoggedIn);
				Assert.Equal(ServerAccount.Credits, PlayerAccount.Instance.Credits);
				Assert.Equal(ServerAccount.Credits.ToString(), screen.bar.textPunktespeicher.Text);
				Assert.True(screen.Visible && screen.slotmachine.Visible && screen.bar.Visible && screen.winLinePoints.Visible);
				Assert.Equal(5, screen.slotmachine.SlotLines.Count);
			});
		}

		[Fact]
		public void SpinChargesTheStakeOnTheServerAndStopEndsItAtOnce()
		{
			TestGame.Play(Spin);
		}

		static IEnumerable<Func<bool>> Spin(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null)) yield return step;
			game.Tap(StartX, BarY);
			// The Einsatz is charged locally at the tap; the server's credits catch up later.
			Assert.Equal(SlotMachineState.Starting, screen.slotmachine.SlotState);
			Assert.Equal(10000 - screen.player.Logic.Einsatz, PlayerAccount.Instance.Credits);
			yield return () => ServerAccount.Credits == PlayerAccount.Instance.Credits;
			yield return () => screen.slotmachine.SlotState == SlotMachineState.Spinning;

			// A second tap on the same spot stops every reel after one step.
			game.Tap(StartX, BarY);
			yield return null;
			Assert.True(screen.slotmachine.SlotLines.All(l => l.Stopped));
			yield return () => screen.Idle;
		}

		[Fact]
		public void AutoStartSpinsOnItsOwnUntilSwitchedOff()
		{
			TestGame.Play(AutoStart);
		}

		static IEnumerable<Func<bool>> AutoStart(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, NoWin)) yield return step;
			int stake = screen.player.Logic.Einsatz;
			game.Tap(AutoX, BarY);
			// With NoWin the credits only fall, so three charges mean three spins started on their
			// own.
			yield return () => PlayerAccount.Instance.Credits == 10000 - 3 * stake;

			game.Tap(AutoX, BarY);
			Assert.False(screen.bar.AutoStart);
			yield return () => screen.Idle;
			// Sixty more steps with no new charge show that no spin starts once AutoStart is off.
			for (int i = 0; i < 60; i++)
				yield return null;
			Assert.Equal(10000 - 3 * stake, PlayerAccount.Instance.Credits);
		}

		[Fact]
		public void StakeGoesUpDownAndToTheMaximumWhichSpins()
		{
			TestGame.Play(Bets);
		}

		static IEnumerable<Func<bool>> Bets(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, NoWin)) yield return step;
			// The Einsatz goes 10 → 20 → 10. The maximum sets 1000 and spins at once, so 10000 −
			// 1000 = 9000.
			game.Tap(BetUpX, BarY);
			Assert.Equal(20, screen.player.Logic.Einsatz);
			Assert.Equal("20", screen.bar.textEinsatz.Text);
			yield return null;
			game.Tap(BetDownX, BarY);
			Assert.Equal(10, screen.player.Logic.Einsatz);
			yield return null;
			game.Tap(BetMaxX, BarY);
			Assert.Equal(1000, screen.player.Logic.Einsatz);
			Assert.Equal(9000, PlayerAccount.Instance.Credits);
			yield return () => screen.Idle;
		}

		[Fact]
		public void WinLinesAreShownOneAfterAnotherCountedAndCollectedByTheNextStart()
		{
			TestGame.Play(LineWins);
		}

		static IEnumerable<Func<bool>> LineWins(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			List<int> shown = new List<int>();
			screen.slotmachine.OnLineWin += (s, e) => shown.Add(e.Line.Line);
			foreach (Func<bool> step in Ready(game, 10000, SmallWin)) yield return step;
			game.Tap(StartX, BarY);
			yield return () => screen.slotmachine.SlotState == SlotMachineState.Animation;

			PayLines lines = screen.slotmachine.PayLines;
			int win = screen.slotmachine.TotalWin;
			// This small win raises no WinAlert. The shown lines must match GetWinLines in order.
			Assert.False(lines.WinAlert);
			yield return () => shown.Count >= lines.WinCount;
			Assert.Equal(lines.GetWinLines().Select(l => l.Line), shown.Take(lines.WinCount));
			yield return () => screen.Idle;
			Assert.Equal(win, screen.player.Logic.PunkteGewinn);
			Assert.Equal(win.ToString(), screen.bar.textPunktegewinn.Text);

			int credits = PlayerAccount.Instance.Credits;
			// The next start collects the win before it charges: credits + win − Einsatz, and the
			// win goes back to 0.
			game.Tap(StartX, BarY);
			yield return () => screen.slotmachine.SlotState != SlotMachineState.Ready;
			Assert.Equal(credits + win - screen.player.Logic.Einsatz, PlayerAccount.Instance.Credits);
			Assert.Equal(0, screen.player.Logic.PunkteGewinn);
		}

		[Fact]
		public void BigWinShakesTheReelsThenRainsCoinsAndGlows()
		{
			TestGame.Play(BigWin);
		}

		static IEnumerable<Func<bool>> BigWin(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			SlotSymbol[][] moons = Strips(Strip(SlotSymbol.Moon), Strip(SlotSymbol.Moon), Strip(SlotSymbol.Moon), Strip(SlotSymbol.Ten), Strip(SlotSymbol.Ten));
			foreach (Func<bool> step in Ready(game, 10000, moons)) yield return step;
			game.Tap(StartX, BarY);
			yield return () => screen.slotmachine.SlotState == SlotMachineState.Animation;
			// Three Moons on a line raise WinAlert and shake the reels; after the shaking, coins
			// and glows show with PostRenderOnly set.
			Assert.True(screen.slotmachine.PayLines.WinAlert);
			Assert.True(screen.slotmachine.Shaking);

			yield return () => !screen.slotmachine.Shaking;
			yield return null;
			Assert.True(screen.slotmachine.Coins.Visible && screen.slotmachine.Glows.Visible);
			Assert.True(screen.slotmachine.PostRenderOnly);
			yield return () => screen.Idle;
			Assert.Equal(screen.slotmachine.TotalWin, screen.player.Logic.PunkteGewinn);
		}

		[Fact]
		public void GambleAfterAWinDoublesItAndCollectReturnsToTheGame()
		{
			TestGame.Play(Gamble);
		}

		static IEnumerable<Func<bool>> Gamble(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, SmallWin)) yield return step;
			game.Tap(StartX, BarY);
			yield return () => screen.Idle;
			int win = screen.player.Logic.PunkteGewinn;
			int credits = PlayerAccount.Instance.Credits;

			game.Tap(GambleX, BarY);
			Assert.True(screen.cardGame.Visible);
			// The pick draws deck[0], so tapping that card's colour wins and doubles the win.
			Card card = screen.cardGame.deck[0];
			game.Tap(card.Type == CardType.Herz || card.Type == CardType.Karo ? 445 : 835, 298);
			Assert.Equal(2 * win, screen.player.Logic.PunkteGewinn);
			yield return () => screen.cardGame.IsActive;
			// Seventy steps pass before Collect at 1060, 505 is tapped; collecting adds the
			// doubled win to the credits.
			for (int i = 0; i < 70; i++)
				yield return null;

			game.Tap(1060, 505);
			Assert.False(screen.cardGame.Visible);
			yield return () => screen.Idle;
			Assert.Equal(credits + 2 * win, PlayerAccount.Instance.Credits);
		}

		[Fact]
		public void ThreeScattersBringFreeSpinsWithoutStakeThatRetriggerAndEnd()
		{
			TestGame.Play(Feature);
		}

		static IEnumerable<Func<bool>> Feature(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			Vellalia.Reels.Slotmachine machine = screen.slotmachine;
			foreach (Func<bool> step in Ready(game, 10000, ThreeScatters)) yield return step;
			// Free spins use FeatureReels, so keeping ThreeScatters there makes the first free
			// spin retrigger.
			machine.PARSheet.FeatureReels = ThreeScatters;
			game.Tap(StartX, BarY);
			yield return () => screen.dialogBox.IsActive;
			Assert.Equal(8, screen.dialogBox.Freispiele);
			int credits = PlayerAccount.Instance.Credits;

			// Starting the feature uses one of the 8 free spins, leaving 7; the retrigger adds 8
			// more: 7 + 8 = 15.
			game.Tap(640, 315);
			yield return () => machine.Feature && screen.slotmachine.SlotState == SlotMachineState.Spinning;
			Assert.Equal(7, machine.FeatureCount);
			Assert.Equal(7, screen.player.Logic.Freispiele);
			// From here the free spins land NoWin, so there is no further retrigger.
			machine.PARSheet.FeatureReels = NoWin;

			yield return () => machine.DialogBox.Visible;
			Assert.Equal(15, machine.FeatureCount);
			yield return () => machine.FeatureCount == 0 && machine.DialogBox.Visible;
			// Free spins charge no Einsatz, so the credits stay as before the feature; its win is
			// added only after it ends.
			Assert.Equal(credits, PlayerAccount.Instance.Credits);
			int featureWin = screen.player.Logic.PunkteGewinn;
			Assert.True(featureWin > 0);

			yield return () => !machine.Feature;
			yield return () => screen.Idle;
			Assert.Equal(0, screen.player.Logic.Freispiele);
			Assert.Equal(credits + featureWin, PlayerAccount.Instance.Credits);
		}

		[Fact]
		public void CreditsRunOutThenTheAccountWaitsAndIsRefilled()
		{
			TimeSpan wait = PlayerAccount.RefillWaitTime;
			// RefillWaitTime is static. A 1 s wait keeps the test short, and finally restores the
			// old value.
			PlayerAccount.RefillWaitTime = TimeSpan.FromSeconds(1);
			try
			{
				TestGame.Play(Refill);
			}
			finally
			{
				PlayerAccount.RefillWaitTime = wait;
			}
		}

		static IEnumerable<Func<bool>> Refill(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			// Zero credits start the wait: the notifier shows and the server's wait flag goes to
			// 1.
			foreach (Func<bool> step in Ready(game, 0, null)) yield return step;
			yield return null;
			Assert.True(PlayerAccount.Instance.Waiting);
			Assert.True(screen.notifier.Visible);
			yield return () => ServerAccount.WaitFlag == 1;

			yield return () => !PlayerAccount.Instance.Waiting;
			// After the wait the credits are RefillValue, both locally and on the server, and the
			// flag is back at 0.
			Assert.Equal(PlayerAccount.RefillValue, PlayerAccount.Instance.Credits);
			yield return () => ServerAccount.WaitFlag == 0 && ServerAccount.Credits == PlayerAccount.RefillValue;
		}

		[Fact]
		public void MenuSwitchesSoundAndMusicOffersTheFullVersionUnpaidLinksFacebookAndGoesBack()
		{
			TestGame.Play(Menu);
		}

		static IEnumerable<Func<bool>> ShowMenu(TestGame game)
		{
			game.Tap(MenuX, BarY);
			// The menu counts as open once it has stopped animating with its top at 122, the value
			// the Y constants add to.
			yield return () => game.GameScreen.mainMenu.Visible && !game.GameScreen.mainMenu.InAnimation && game.GameScreen.mainMenu.TopLeft.Y == 122;
		}

		static IEnumerable<Func<bool>> Menu(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null).Concat(ShowMenu(game))) yield return step;
			Assert.True(PlayerAccount.Instance.Trial);

			game.Tap(640, SoundY);
			Assert.False(game.Manager.SoundManager.SoundOn);
			yield return null;
			game.Tap(640, SoundY);
			Assert.True(game.Manager.SoundManager.SoundOn);
			yield return null;
			game.Tap(640, MusicY);
			Assert.False(game.Manager.SoundManager.MusicOn);
			yield return null;
			game.Tap(640, MusicY);
			yield return null;

			// BuyProduct answers with error code 1 and takes no payment, so the trial stays and
			// the notifier appears.
			game.Tap(640, FullversionY);
			Assert.True(PlayerAccount.Instance.Trial);
			Assert.True(screen.notifier.Visible);
			yield return null;

			game.Tap(1196, 518);
			// The link starts an activity, and the activity records its intent.
			Assert.Equal("http://www.facebook.com/ExampleSlotApps", SlotmachineGame.Activity.StartedIntent.Data.ToString());
			yield return null;

			game.Tap(640, BackY);
			yield return () => screen.Idle;
			Assert.False(screen.mainMenu.Visible);
		}

		[Fact]
		public void PurchaseUnlocksTheFullVersionLogsItAndBringsTheNewGame()
		{
			TestGame.Play(Purchase);
		}

		static IEnumerable<Func<bool>> Purchase(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null).Concat(ShowMenu(game))) yield return step;
			try
			{
				// MarkPurchased raises OnProductPurchased, which ends the trial and lets the menu
				// close; the purchase is then logged on the server.
				StoreManager.Initialize(SlotmachineGame.Activity).BillingHandler.MarkPurchased("mzu.fullversion");
				Assert.False(PlayerAccount.Instance.Trial);
				Assert.True(screen.mainMenu.CanClose);
				yield return () => ServerAccount.Purchases.Contains("mzu.fullversion");

				game.Tap(640, 122 + 325 + 50);
				yield return () => screen.Idle;
				foreach (Func<bool> step in ShowMenu(game)) yield return step;
				game.Tap(640, 122 + 83 + 50);
				// After the purchase, the menu's first button resets the credits to StartCredits.
				Assert.Equal(PlayerAccount.StartCredits, PlayerAccount.Instance.Credits);
				yield return () => screen.Idle;
			}
			finally
			{
				// Placed in finally so it runs even when an assertion fails or the iterator is
				// disposed.
				StoreManager.Initialize(SlotmachineGame.Activity);
			}
		}

		[Fact]
		public void ExpiredTrialsMenuCannotBeClosed()
		{
			TestGame.Play(Expired);
		}

		static IEnumerable<Func<bool>> Expired(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null)) yield return step;
			DateTime created = PlayerAccount.Instance.CreationDate;
			// A creation date one day past the trial time expires the trial.
			PlayerAccount.Instance.CreationDate = DateTime.Now - PlayerAccount.TrialTime - TimeSpan.FromDays(1);
			try
			{
				foreach (Func<bool> step in ShowMenu(game)) yield return step;
				Assert.True(PlayerAccount.Instance.TrialExpired);
				Assert.False(screen.mainMenu.CanClose);
				// Back and a tap outside are both ignored: after 30 steps the menu is still
				// visible.
				game.Tap(640, BackY);
				game.Tap(10, 10);
				for (int i = 0; i < 30; i++)
					yield return null;
				Assert.True(screen.mainMenu.Visible);
			}
			finally
			{
				PlayerAccount.Instance.CreationDate = created;
			}
		}

		[Fact]
		public void TrialWithoutTheServerStartsInTheMenuThatCannotBeClosed()
		{
			// Port 1 on the loopback address serves as an address where no server answers.
			TestGame.Play(Offline, "http://127.0.0.1:1/");
		}

		static IEnumerable<Func<bool>> Offline(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			yield return () => screen.mainMenu.Visible && !screen.mainMenu.InAnimation;
			// Without a server the trial needs the internet, so the screen opens in a menu that
			// cannot close and is not idle.
			Assert.True(PlayerAccount.Instance.InternetIsNeeded);
			Assert.False(screen.mainMenu.CanClose);
			Assert.False(screen.Idle);
		}

		[Fact]
		public void SettingsDialogSwitchesTheSoundAndClosesOnATapOutside()
		{
			TestGame.Play(Settings);
		}

		static IEnumerable<Func<bool>> Settings(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null)) yield return step;
			screen.settings.BeginShow();
			yield return () => screen.settings.IsActive && !screen.settings.InTransition;
			// Each tap on the switch flips both the sound manager and the stored GameSettings.
			game.Tap(766, 368);
			Assert.False(game.Manager.SoundManager.SoundOn);
			Assert.False(GameSettings.SoundOn);
			yield return null;
			game.Tap(766, 368);
			Assert.True(game.Manager.SoundManager.SoundOn);
			yield return null;
			// right of the switch, where its other half is not drawn
			game.Tap(900, 368);
			Assert.True(game.Manager.SoundManager.SoundOn);
			yield return null;
			// A tap outside the dialog closes it.
			game.Tap(100, 100);
			yield return () => screen.Idle;
		}

		[Fact]
		public void UnlockDialogOpensFromTheWinLinePointsAndBuysTenLinesForCredits()
		{
			// Cleared before play so the login does not bring back lines that are already
			// unlocked.
			if (TestGame.Server.Accounts.ContainsKey(DeviceInfo.ANID))
				ServerAccount.Unlocked = "";
			TestGame.Play(Unlock);
		}

		static IEnumerable<Func<bool>> Unlock(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, GameScreen.UnlockPrice + 1000, null)) yield return step;
			Assert.Equal(5, screen.slotmachine.LineCount);
			// The tap at 20, 300 lands on the win line points and opens the unlock dialog.
			game.Tap(20, 300);
			yield return () => screen.unlock.IsActive && !screen.unlock.InTransition;
			game.Tap(782, 448);
			// Buying costs UnlockPrice, which leaves the extra 1000, and raises the lines from 5
			// to 10.
			Assert.Equal(1000, PlayerAccount.Instance.Credits);
			Assert.Equal(10, screen.slotmachine.LineCount);
			Assert.True(screen.notifier.Visible);
			yield return () => ServerAccount.Unlocked == GameScreen.UnlockLines && ServerAccount.Credits == 1000;
			yield return () => screen.Idle;
		}

		[Fact]
		public void ButtonDrawnAtHalfItsSizeTakesTapsOnlyThere()
		{
			TestGame.Play(game =>
			{
				MenuButton button = new MenuButton(game.Manager, null, "Menu/en/btnUnlock");
				button.TopLeft = new Vector2(100, 100);
				button.LoadContent(game.Manager.ContentByName("default"));
				int clicks = 0;
				button.OnClick += (s, e) => clicks++;
				button.Scale = 0.5f;
				// At Scale 0.5, a tap at nine tenths of Width is ignored while a tap at half of
				// Width counts.
				TestGame.Tap(button, 100 + button.Width * 9 / 10, 100 + button.Height / 2);
				Assert.Equal(0, clicks);
				TestGame.Tap(button, 100 + button.Width / 2, 100 + button.Height / 2);
				Assert.Equal(1, clicks);
			});
		}

		[Fact]
		public void InfoShowsTheWinLinesAndThePayTableForTheStake()
		{
			TestGame.Play(Info);
		}

		static IEnumerable<Func<bool>> Info(TestGame game)
		{
			GameScreen screen = game.GameScreen;
			foreach (Func<bool> step in Ready(game, 10000, null)) yield return step;
			game.Tap(InfoX, BarY);
			yield return () => screen.winLineInfo.IsActive;
			// This is integer division: an Einsatz of 10 over 5 lines gives a line bet of 2.
			int lineBet = screen.player.Logic.Einsatz / screen.slotmachine.LineCount;
			// Entry 0 shows PayTable[0, 2] and entry 29 shows PayTable[9, 0], each times the line
			// bet.
			Assert.Equal((screen.slotmachine.PARSheet.PayTable[0, 2] * lineBet).ToString(), screen.payTable[0].Text);
			Assert.Equal((screen.slotmachine.PARSheet.PayTable[9, 0] * lineBet).ToString(), screen.payTable[29].Text);
			// A tap at 640, 300 closes the info.
			game.Tap(640, 300);
			yield return () => screen.Idle;
			Assert.False(screen.winLineInfo.Visible);
		}
	}
}
