using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia;
using Vellalia.Objects;
using Xunit;

namespace Slotmachine.Tests
{
	public class GambleTests
	{
		TestGame testGame;
		Player player;
		CardGame game;
		bool finished;

		static bool IsRed(Card card)
		{
			// Herz and Karo are the red suits.
			return card.Type == CardType.Herz || card.Type == CardType.Karo;
		}

		// the game with the win at stake, started as the screen does
		void Start(int win)
		{
			game = new CardGame(testGame.Manager, null, player);
			game.LoadContent(testGame.Manager.ContentByName("default"));
			game.OnFinished += (s, e) => finished = true;
			// The win is set before Start, so the game takes it as the stake.
			player.ActionPunkteGewinn(win, false);
			game.Start();
		}

		// a tap on red (or black), then the time the drawn card stays in view, then a frame without a tap
		void Pick(bool red)
		{
			// x 445 is red, 835 is black.
			TestGame.Tap(game, red ? 445 : 835, 298);
			game.Update(TestGame.Frame(1100));
			game.HandleInput(new TouchCollection(new TouchLocation[0]), new List<GestureSample>());
		}

		[Fact]
		public void RightColourDoublesTheWinAndTheGambleGoesOn()
		{
			TestGame.Play(g =>
			{
				testGame = g;
				player = new Player(g.Manager, null);
				Start(100);
				// deck[0] is the next card drawn, so choosing its colour wins.
				Pick(IsRed(game.deck[0]));
				Assert.Equal(200, player.Logic.PunkteGewinn);
				Assert.False(finished);

				// The wrong colour loses the whole win and ends the gamble.
				Pick(!IsRed(game.deck[0]));
				Assert.Equal(0, player.Logic.PunkteGewinn);
				Assert.True(finished);
			});
		}

		[Fact]
		public void ReachingTheLimitEndsTheGamble()
		{
			TestGame.Play(g =>
			{
				testGame = g;
				player = new Player(g.Manager, null);
				Start(player.Logic.GambleLimit - 1);
				Pick(IsRed(game.deck[0]));
				// Limit - 1 doubled is 2 × limit - 2, at or above the limit. With a limit of 1000,
				// 999 becomes 1998.
				Assert.Equal(2 * player.Logic.GambleLimit - 2, player.Logic.PunkteGewinn);
				Assert.True(finished);
			});
		}

		[Fact]
		public void CollectEndsTheGambleWithTheWinAndTheNextOneTakesTaps()
		{
			TestGame.Play(g =>
			{
				testGame = g;
				player = new Player(g.Manager, null);
				Start(100);
				// This is the collect button.
				TestGame.Tap(game, 1060, 505);
				Assert.True(finished);
				Assert.Equal(100, player.Logic.PunkteGewinn);
				Assert.False(game.Visible);

				finished = false;
				// The second gamble must take taps as well.
				game.Start();
				TestGame.Tap(game, 1060, 505);
				Assert.True(finished);
			});
		}

		[Fact]
		public void DeckHoldsFourSuitsOf13Shuffled()
		{
			List<Card> cards = new CardFactory().GetCards();
			Assert.Equal(52, cards.Count);
			foreach (CardType type in Enum.GetValues(typeof(CardType)))
				Assert.Equal(13, cards.Count(c => c.Type == type));
			// A deck still sorted by suit after the shuffle is practically impossible.
			Assert.NotEqual(cards.Select(c => c.Type).OrderBy(t => t), cards.Select(c => c.Type));

			// every suit as likely on top: a shuffle that never leaves a card in place puts the deck's first suit there more often
			int herz = Enumerable.Range(0, 4000).Count(i => new CardFactory().GetCards()[0].Type == CardType.Herz);
			// Expected value is 1000 of 4000 with a standard deviation of about 27, so 880 to 1120
			// is about ±4.4 deviations.
			Assert.InRange(herz, 880, 1120);
		}

		[Fact]
		public void UsedUpDeckIsReplacedByAFullOne()
		{
			TestGame.Play(g =>
			{
				testGame = g;
				player = new Player(g.Manager, null);
				Start(100);
				// From an empty deck, a choice draws from a fresh 52, leaving 51.
				game.deck.Clear();
				game.Choose(true);
				Assert.Equal(51, game.deck.Count);
			});
		}
	}
}
