/*
 * Tests the slot logic: line and scatter wins, win classes, teaser counts, win maps, stake steps,
 * account bookings and the free-spin countdown. Sheet and Scatters fix the reel strips, so each
 * test decides which symbols can land. Win then generates a base-game matrix from that sheet and
 * evaluates it with PayLines, in that order, before any totals are read. The account tests share
 * the PlayerAccount.Instance singleton.
 */
using System.Linq;
using Vellalia.Core.Logic;
using Vellalia.Logic;
using Vellalia.Objects;
using Xunit;

namespace Slotmachine.Tests
{
	public class LogicTests
	{
		const SlotSymbol D = SlotSymbol.Diamond;

		/// <summary>
		/// Initialize(5, 3) sets up five reels of three rows before Reels is replaced; a one-symbol
		/// strip fills every row of its reel with that symbol, whatever stop is generated.
		/// </summary>
		static PARS Sheet(params SlotSymbol[][] reels)
		{
			PARS pars = new PARS();
			pars.Initialize(5, 3);
			pars.Reels = reels;
			return pars;
		}

		/// <summary>
		/// Generate(pars, false) spins the base strips, not FeatureReels; einsatz is the total
		/// stake, split over lineCount lines.
		/// </summary>
		static PayLines Win(PARS pars, int einsatz, int lineCount = 10)
		{
			SlotMatrix m = new SlotMatrix();
			m.Generate(pars, false);
			PayLines lines = new PayLines { LineCount = lineCount, Einsatz = einsatz };
			lines.CalculateWinning(m);
			return lines;
		}

		static SlotSymbol[] S(params SlotSymbol[] s) { return s; }

		// reel i shows two symbols of its own, and a scatter in any row where asked
		static PARS Scatters(params bool[] scatter)
		{
			// Reel i's strip holds the values 2i and 2i+1, which no other reel holds, so no pay
			// line can win; only the optional D in the first row can count.
			return Sheet(Enumerable.Range(0, 5).Select(i =>
				S(scatter[i] ? D : (SlotSymbol)(2 * i), (SlotSymbol)(2 * i), (SlotSymbol)(2 * i + 1))).ToArray());
		}

		[Fact]
		public void LinesPayFromTheLeftForTheLineStake()
		{
			// Nine on reels 0 to 2 and a Ten on reel 3 make a run of three from the left; the Nine
			// on reel 4 is cut off by the Ten.
			PARS pars = Sheet(S(SlotSymbol.Nine), S(SlotSymbol.Nine), S(SlotSymbol.Nine), S(SlotSymbol.Ten), S(SlotSymbol.Nine));
			// Column 0 of the pay table is the pay for three in a row.
			int pay = pars.PayTable[(int)SlotSymbol.Nine, 0];

			PayLines lines = Win(pars, 100);
			Assert.Equal(10, lines.WinCount);
			Assert.Equal(3, lines.MaxWinCount);
			// Stake 100 over 10 lines gives a line stake of 10, so ten won lines pay 10 × pay ×
			// 10.
			Assert.Equal(10 * pay * 10, lines.CalcTotalWin());
			Assert.Equal(10 * pay * 100, Win(pars, 1000).CalcTotalWin());

			// lines above LineCount are not evaluated, the others pay Einsatz / LineCount
			lines = Win(pars, 100, 5);
			// Five lines split stake 100 into a line stake of 20.
			Assert.Equal(5 * pay * 20, lines.CalcTotalWin());
			// Index 10 is the scatter line, so it stays unwon here.
			Assert.All(Enumerable.Range(0, 11), i => Assert.Equal(i < 5, lines[i].LineWon));

			pars.Reels[3] = S(SlotSymbol.Nine);
			// With Nine on all five reels, the run reaches five.
			Assert.Equal(5, Win(pars, 100).MaxWinCount);
		}

		[Fact]
		public void ScattersPayAnywhereForTheTotalStakeAndGiveFreeSpins()
		{
			// Indexed by scatter count: three give 8, four give 12 and five give 20 free spins.
			int[] freeSpins = { 0, 0, 0, 8, 12, 20 };
			for (int n = 2; n <= 5; n++)
			{
				PARS pars = Scatters(Enumerable.Range(0, 5).Select(i => i < n).ToArray());
				PayLines lines = Win(pars, 200);
				Assert.Equal(n, lines.ScatterCount);
				Assert.Equal(freeSpins[n], lines.FreeSpins);
				// Scatters pay the total stake times the table entry, for example n = 3 gives 200
				// × PayTable[D, 0]; two scatters pay nothing.
				Assert.Equal(n > 2 ? 200 * pars.PayTable[(int)D, n - 3] : 0, lines.CalcTotalWin());
				// A scatter win is reported only as lines[10].
				Assert.Equal(n > 2 ? new[] { lines[10] } : new PayLine[0], lines.GetWinLines());
			}
		}

		[Fact]
		public void BigWinsFromFifteenTimesTheStake()
		{
			PARS pars = Sheet(S(SlotSymbol.Nine), S(SlotSymbol.Nine), S(SlotSymbol.Nine), S(SlotSymbol.Ten), S(SlotSymbol.Ten));
			// Stake 50 gives a line stake of 5, so ten lines at factor f pay f × 50. The asserts
			// set the bounds: 14 gives no class, 15 and 29 give BigWin, 30 gives SuperBigWin and
			// 60 gives MegaWin.
			int[] factors = { 14, 15, 29, 30, 60 };
			int[] types = { -1, (int)WinTextType.BigWin, (int)WinTextType.BigWin, (int)WinTextType.SuperBigWin, (int)WinTextType.MegaWin };
			for (int i = 0; i < factors.Length; i++)
			{
				// ten lines of 3 pay factor x line stake each: factor x the stake
				pars.PayTable[(int)SlotSymbol.Nine, 0] = factors[i];
				PayLines lines = Win(pars, 50);
				Assert.Equal(types[i], lines.WinType);
				Assert.Equal(types[i] >= 0, lines.WinAlert);
			}
			// Two scatters win nothing, so no alert is raised.
			Assert.False(Win(Scatters(true, true, false, false, false), 50).WinAlert);
		}

		[Fact]
		public void TeaserCountsReelsFromTheLeftWithAScatter()
		{
			PARS pars = Scatters(true, true, false, true, false);
			PayLines lines = Win(pars, 100);
			// The scatters sit on reels 0, 1 and 3; the teaser counts only the unbroken run from
			// reel 0, which is 2.
			Assert.Equal(2, lines.TeaserCount);
			Assert.Equal(3, lines.ScatterCount);

			SlotMatrix m = new SlotMatrix();
			m.Generate(pars, false);
			Assert.Equal(0, m.FirstScatterIndex);
			// ScatterCountToLine(i) counts scatters on reels before i. ScatterCountToReel(i) also
			// counts reel i.
			Assert.Equal(new[] { 0, 1, 2, 2, 3 }, Enumerable.Range(0, 5).Select(m.ScatterCountToLine));
			Assert.Equal(new[] { 1, 2, 2, 3, 3 }, Enumerable.Range(0, 5).Select(m.ScatterCountToReel));

			pars = Scatters(false, true, true, false, false);
			m.Generate(pars, false);
			Assert.Equal(1, m.FirstScatterIndex);
			// No scatter on reel 0 means no teaser, even though reels 1 and 2 hold scatters.
			Assert.Equal(0, Win(pars, 100).TeaserCount);

			// the feature spins its own strips
			pars.FeatureReels = Scatters(true, true, true, true, true).Reels;
			m.Generate(pars, true);
			// Generate with true takes FeatureReels, where every reel has a scatter, so five are
			// counted by reel 4.
			Assert.Equal(5, m.ScatterCountToReel(4));
		}

		[Fact]
		public void WonLinesInScanOrderWithTheirMaps()
		{
			// the Nine on reel 2 lands in any row: the lines through it win
			PARS pars = Sheet(S(SlotSymbol.Nine), S(SlotSymbol.Nine), S(SlotSymbol.Nine, D, SlotSymbol.Ten),
				S(D, SlotSymbol.Jack, SlotSymbol.Queen), S(D, SlotSymbol.King, SlotSymbol.Ace));
			PayLines lines = Win(pars, 100);
			// GetWinLines returns the won lines in index order.
			Assert.Equal(Enumerable.Range(0, 11).Select(i => lines[i]).Where(l => l.LineWon), lines.GetWinLines());
			Assert.InRange(lines.WinCount, 4, 5);
			Assert.Equal(11, lines.GetWinLines().Last().Line);

			int[,] map = new int[5, 3];
			PayLine line = lines.GetWinLines()[0];
			line.ToSlotMap(ref map, true, false);
			// Per reel, the slot map sums to 1 on each of the three winning reels and to -2 on
			// each reel past the win.
			Assert.Equal(new[] { 1, 1, 1, -2, -2 }, Enumerable.Range(0, 5).Select(i => Enumerable.Range(0, 3).Sum(j => map[i, j])));
			line.ToAnimationMap(ref map, true, false);
			// The animation map marks only the three cells of the win.
			Assert.Equal(3, map.Cast<int>().Count(v => v != 0));
			Assert.Equal(SlotSymbol.Nine, line.Symbol(2));

			lines[10].ToAnimationMap(ref map, true, false);
			Assert.Equal(new[] { 0, 0, 1, 1, 1 }, Enumerable.Range(0, 5).Select(i => Enumerable.Range(0, 3).Sum(j => map[i, j])));
			// The scatter line's Symbol takes a flat index of reel × 3 + row; the marked cell on
			// reel 3 holds D.
			Assert.Equal(D, lines[10].Symbol(3 * 3 + Enumerable.Range(0, 3).First(j => map[3, j] == 1)));

			// all won lines: the union of their cells
			int[,] union = new int[5, 3];
			foreach (PayLine l in lines.GetWinLines())
			{
				l.ToAnimationMap(ref map, true, false);
				foreach (int k in Enumerable.Range(0, 15).Where(k => map[k / 3, k % 3] != 0)) union[k / 3, k % 3] = 1;
			}
			// The PayLines overload marks, with 1, every cell of every won line.
			lines.ToAnimationMap(ref map, false);
			Assert.Equal(union, map);
		}

		[Fact]
		public void StakeStepsWithinTheCredits()
		{
			PlayerLogic logic = new PlayerLogic();
			logic.PunkteKonto = 100000;
			// Nine steps down bottom out at 10, and nine steps up reach 1000.
			for (int i = 0; i < 9; i++) logic.DecBet();
			Assert.Equal(10, logic.Einsatz);
			for (int i = 0; i < 9; i++) logic.IncBet();
			Assert.Equal(1000, logic.Einsatz);
			Assert.True(logic.CanMaxBet);

			// the stake falls to what the credits cover and rises no further
			logic.PunkteKonto = 150;
			Assert.False(logic.CanMaxBet);
			// UpdateEinsatz returns true when it lowers the stake: 150 credits cover 100. A second
			// call changes nothing and returns false.
			Assert.True(logic.UpdateEinsatz());
			Assert.Equal(100, logic.Einsatz);
			Assert.False(logic.UpdateEinsatz());
			// IncBet stays at 100, since the next step is more than 150 credits cover.
			logic.IncBet();
			Assert.Equal(100, logic.Einsatz);

			Assert.True(logic.CanPlay);
			logic.PunkteKonto = 5;
			logic.UpdateEinsatz();
			// The stake never drops below 10, so 5 credits cannot pay for a spin.
			Assert.Equal(10, logic.Einsatz);
			Assert.False(logic.CanPlay);
		}

		[Fact]
		public void StakeChargedWinCollectedAndRefilledOnTheAccount()
		{
			PlayerLogic logic = new PlayerLogic();
			logic.PunkteKonto = 1000;
			logic.DecBet();
			// (false, false) books the stake of 10 on PlayerAccount.Instance, and (false, true)
			// copies that balance back into PunkteKonto.
			logic.UpdatePunkteKonto(false, false);
			Assert.Equal(990, PlayerAccount.Instance.Credits);
			logic.UpdatePunkteKonto(false, true);
			Assert.Equal(990, logic.PunkteKonto);

			logic.UpdatePunkteGewinn(250);
			// (true, false) adds the pending win of 250 to the account (990 + 250 = 1240) and
			// clears PunkteGewinn.
			logic.UpdatePunkteKonto(true, false);
			Assert.Equal(1240, PlayerAccount.Instance.Credits);
			Assert.Equal(0, logic.PunkteGewinn);

			logic.Refill();
			Assert.Equal(1240 + PlayerAccount.RefillValue, logic.PunkteKonto);
		}

		[Fact]
		public void FreeSpinsCountDownPerSpin()
		{
			Player player = new Player(null, null);
			player.Logic.PunkteKonto = 0;
			// With no credits, only the two free spins allow play.
			player.Logic.UpdateFreispiele(2);
			Assert.True(player.CanPlay);
			player.ActionUpdateFreispiele();
			player.ActionUpdateFreispiele();
			// The third call finds no free spin left, and the count stays at 0.
			player.ActionUpdateFreispiele();
			Assert.Equal(0, player.Logic.Freispiele);
			Assert.False(player.CanPlay);

			player.Logic.UpdateFreispiele(8);
			// ActionUpdateFeature(false) drops the remaining free spins.
			player.ActionUpdateFeature(false);
			Assert.Equal(0, player.Logic.Freispiele);
		}
	}
}
