/*
 * Runs the red-or-black gamble over the current win as a widget that stays hidden until Start.
 * Start takes the focus and begins the suspense animation. Each Choose draws the front card of the
 * deck, adds it to the six last shown, settles the win through the player and sets a one-second
 * pause. DoUpdate counts that pause down and then either starts another round or calls Finish,
 * which hides the widget, hands the focus back and raises OnFinished.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Interfaces;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;
using Vellalia.Objects;

namespace Vellalia
{
	/// <summary>
	/// The gamble: the win is at stake on the colour of the next card, red or black.
	/// </summary>
	public class CardGame : Widget2
	{
		public Texture2D textureCard;
		public Texture2D textureCardTiny;
		private Texture2D textureBackground;

		private Player player;
		private CardFactory factory = new CardFactory();
		internal List<Card> deck;
		/// <summary>
		/// Always holds six entries, with the newest at index 0; the entries are null until that
		/// many cards have been drawn.
		/// </summary>
		private List<Card> lastCards = new List<Card>(new Card[6]);
		private CardsWidget cardsWidget;
		private CardSuspendAnimation suspendAnimation;
		private CardShowAnimation showAnimation;
		private Button btnRed;
		private Button btnBlack;
		private Button btnCollect;
		/// <summary>
		/// The widget that had the focus before Start; Finish gives the focus back to it.
		/// </summary>
		private IWidget savedFocus;
		/// <summary>
		/// Time left to show the drawn card; while it is above zero, Choose ignores taps.
		/// </summary>
		private TimeSpan wait = TimeSpan.Zero;
		/// <summary>
		/// Result of the last Choose, read by DoUpdate when the pause ends.
		/// </summary>
		private bool won;

		public event EventHandler OnFinished;

		public CardGame(IWidgetManager manager, IWidget parent, Player player)
			: base(manager, parent)
		{
			this.player = player;
			deck = factory.GetCards();

			cardsWidget = new CardsWidget(manager, this);
			cardsWidget.ShowFirstCard = true;

			suspendAnimation = new CardSuspendAnimation(manager, this);
			suspendAnimation.TopLeft = new Vector2(570, 200);
			showAnimation = new CardShowAnimation(manager, this);
			showAnimation.TopLeft = new Vector2(570, 200);

			btnRed = CreateButton("Moon/Textures/Gamble/btnRed", 360, 248);
			btnRed.OnClick += (s, e) => Choose(true);
			btnBlack = CreateButton("Moon/Textures/Gamble/btnBlack", 750, 248);
			btnBlack.OnClick += (s, e) => Choose(false);
			btnCollect = CreateButton("Moon/Textures/Gamble/btnCollect", 960, 460);
			btnCollect.OnClick += (s, e) => Finish();

			Visible = false;
		}

		private Button CreateButton(string textureName, int x, int y)
		{
			Button button = new Button(manager, this, textureName, false);
			button.TopLeft = new Vector2(x, y);
			return button;
		}

		protected override void DoLoadContent(ContentManager content)
		{
			textureCard = content.Load<Texture2D>("Moon/Textures/Gamble/cards");
			textureCardTiny = content.Load<Texture2D>("Moon/Textures/Gamble/cardstiny");
			textureBackground = content.Load<Texture2D>("Moon/Textures/Gamble/background");
			manager.SoundManager.LoadSound(content, "Moon/Sounds/gamblesuspense");
		}

		public void Start()
		{
			savedFocus = manager.FocusedWidget;
			manager.FocusWidget(this);
			cardsWidget.ShowCards(true);
			Visible = true;
			// a frame without a tap: the button tapped last time takes the next tap
			HandleInput(new TouchCollection(new TouchLocation[0]), new List<GestureSample>());
			Next();
		}

		private void Next()
		{
			showAnimation.Visible = false;
			suspendAnimation.Start();
		}

		public void Choose(bool red)
		{
			if (wait > TimeSpan.Zero)
				return;
			suspendAnimation.Stop();

			// An empty deck is refilled from a reshuffle before the draw.
			if (deck.Count == 0)
			{
				factory.Shuffle();
				deck = factory.GetCards();
			}
			Card card = deck[0];
			deck.RemoveAt(0);

			// Inserting at the front and dropping the last entry keeps the history at six cards.
			lastCards.Insert(0, card);
			lastCards.RemoveAt(lastCards.Count - 1);
			cardsWidget.UpdateCards(lastCards);
			showAnimation.Start(card);

			// Herz and Karo count as red, and the player wins when the colour matches the pick. A
			// win passes double the current PunkteGewinn (500 becomes 1000), and a loss passes 0.
			won = (card.Type == CardType.Herz || card.Type == CardType.Karo) == red;
			player.ActionPunkteGewinn(won ? player.Logic.PunkteGewinn * 2 : 0, false);
			wait = TimeSpan.FromSeconds(1);
		}

		private void Finish()
		{
			// Clearing the pause here keeps DoUpdate from calling Finish a second time when
			// Collect is tapped while a card is shown.
			wait = TimeSpan.Zero;
			suspendAnimation.Stop();
			Visible = false;
			manager.FocusWidget(savedFocus);
			if (OnFinished != null)
				OnFinished(this, EventArgs.Empty);
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			// the drawn card stays in view a moment, then the next round or the end
			if (wait > TimeSpan.Zero)
			{
				wait -= gameTime.ElapsedGameTime;
				if (wait <= TimeSpan.Zero)
				{
					if (won && player.CanGamble)
						Next();
					else
						Finish();
				}
			}
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			spriteBatch.Begin();
			// The finally block ends the batch even if Draw throws, so the next Begin does not
			// fail on a batch left open.
			try
			{
				spriteBatch.Draw(textureBackground, new Vector2(76, 41), color);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
