/*
 * Shows a temporary message band across the middle of the screen. Show splits the text into lines,
 * starts the "tmrNotifier" timer for the given duration, computes the band and text positions, and
 * fades in over 400 ms. Update polls the timer and fades out over another 400 ms once it expires.
 * Draw scales both the 80% opaque background and the text by transitionPosition. LoadContent must
 * have run before Show, because CalcDimensions measures with the loaded font.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.UI;
using Vellalia.Core.Widgets;

namespace Vellalia.UI
{
    public class Notifier : Widget
    {
        private SpriteFont font;
        private Texture2D texture;
        private string[] text;
        private Rectangle bkRect;
        private Vector2 textPos;
        private bool enabled;
        private Color textColor;
        private Color bkColor;

        public Notifier(IWidgetManager manager, IWidget widget) : base (manager, widget)
        {
            // The timer is registered once with zero time; each Show restarts it with the real
            // duration.
            manager.Timer.AddTimer("tmrNotifier", TimeSpan.Zero);
        }

        public void Show(string text, TimeSpan duration, Color textColor, Color bkColor)
        {
            this.textColor = textColor;
            this.bkColor = bkColor;

            // Lines are separated by the literal two-character sequence "/n", not by a newline
            // character. For example, "Saved/nRetry" becomes two lines.
            this.text = text.Split(new string[1] { "/n" }, StringSplitOptions.None);

            manager.Timer.StartTimer("tmrNotifier", duration);

            CalcDimensions();
            // The enabled flag gates Update's timer polling, so the fade-out starts only once per
            // Show.
            enabled = true;
            FadeInTransition(TimeSpan.FromMilliseconds(400));
        }

        public void Show(string text, TimeSpan duration)
        {
            Show(text, duration, Color.White, Color.Black);
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Menu/fontMenu");
            texture = content.Load<Texture2D>("Moon/Textures/Blank");
        }

        public override void UnLoadContent()
        {
            font = null;
            texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            font.Spacing = 2;

            spriteBatch.Begin ();
            try
            {
                spriteBatch.Draw(texture, bkRect, bkColor * 0.8f * transitionPosition);

                TextHelper.DrawTextMultiline(spriteBatch, font, text, 40, textPos, TextAlignment.taCenter, 1, textColor * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled && manager.Timer.CheckTimer("tmrNotifier"))
            {
                enabled = false;
                FadeOutTransition(TimeSpan.FromMilliseconds(400));
            }

            base.Update(gameTime);
        }

        protected void CalcDimensions()
        {
            Vector2 size = TextHelper.MeasureString(text, 10, font);
            // The band is 60 px taller than the measured text. For 30 px of text, the band is 90
            // px high and centred 30 px above the screen middle. The text top then sits 32 px
            // below the band top, so the text is roughly centred in the band.
            int height = (int)size.Y + 60;
            bkRect = new Rectangle(0,
                (manager.ScreenRect.Height - 60) / 2 - height / 2, 
                 manager.ScreenRect.Width, height);

            textPos = new Vector2(manager.ScreenRect.Width / 2, (manager.ScreenRect.Height - 56) / 2 - size.Y / 2);
        }
    }
}
