/*
 * Blinks a card between two frames of the parent CardGame's card texture every 50 ms while
 * enabled, with the "gamblesuspense" sound started by Start and stopped by Stop.
 */
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Vellalia.Objects
{
    public class CardSuspendAnimation : Widget2
    {
        /// <summary>
        /// Starts true, so Update checks the blink timer from the first frame, before Start is
        /// called.
        /// </summary>
        internal bool enabled = true;

        private Texture2D texture;
        private CardGame cardGame;

        private bool red;

        public bool Enabled { get { return enabled; } }

        public CardSuspendAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            cardGame = (CardGame)parent;
            // Registers the "cardsuspend" timer on the manager; Update restarts it after each
            // toggle, which sets the 50 ms blink rate.
            manager.Timer.AddTimer("cardsuspend", TimeSpan.FromMilliseconds(50));
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCard;
            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (enabled)
            {
                Rectangle r = new Rectangle(0, 0, Width, Height);
                // Frame 0 is drawn while red is set, frame 1 (one frame width to the right)
                // otherwise.
                if (!red)
                {
                    r.Offset(Width, 0);
                }

                spriteBatch.Begin();
                try
                {
                    spriteBatch.Draw(texture, Position, r, color);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (manager.Timer.CheckTimer("cardsuspend"))
                {
                    red = !red;
                    manager.Timer.StartTimer("cardsuspend");
                }
            }
        }
        
        public void Start()
        {
            Visible = true;
            enabled = true;
            // The second argument is passed as true; Stop halts the same sound by name.
            manager.SoundManager.PlaySound("gamblesuspense", true);
        }

        public void Stop()
        {
            Visible = false;
            enabled = false;
            manager.SoundManager.StopSound("gamblesuspense");
        }
    }
}
