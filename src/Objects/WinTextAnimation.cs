/*
 * Plays a win title: one row of the wintext texture zooms in from six times its size, bounces to
 * normal while a shine flares and fades, then glows in a repeating pulse until Stop. Update
 * advances state 0 to 3, with timer for the one-shot steps and timerloop for the pulse; Draw
 * layers additive shine, the text, more shine and, in state 3, the glow. Textures come from
 * LoadContent or StartLoading and must be loaded before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;

namespace Vellalia.Objects
{
    public class WinTextAnimation : Widget
    {
        private Texture2D textureText;
        private Texture2D textureShine;
        private float textScale;
        private float shineFade;
        private bool enabled;

        /// <summary>
        /// Stays -1 until Start; Update moves it 0, 1, 2, 3, and state 3 repeats until Stop.
        /// </summary>
        private int state = -1;
        private TimeBasedAnimation timer = new TimeBasedAnimation();
        private TimeBasedAnimation timerloop = new TimeBasedAnimation();

        private WinTextType textType = WinTextType.SuperBigWin;

        public WinTextAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {

        }

        public void Start(int wintype)
        {
            // The win type picks the 84-pixel row of the text texture: 2 gives a source rectangle
            // starting at y 168.
            textType = (WinTextType)wintype;
            state = 0;
            enabled = true;
            shineFade = 0f;
            StartAnimation(200);

            FadeInTransition(TimeSpan.FromMilliseconds(300));
        }

        public void Stop()
        {
            enabled = false;
            timer.Stop();
            timerloop.Stop();
        }

        public void StartLoading()
        {
            // Loads from the manager's content named "winanimation", the same name the win field's
            // text uses.
            LoadContent(manager.ContentByName("winanimation"));
        }

        public override void LoadContent(ContentManager content)
        {
            textureText = content.Load<Texture2D>("Moon/Textures/Win/wintext");
            textureShine = content.Load<Texture2D>("Moon/Textures/Win/wintextshine");

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            textureText = null;
            textureShine = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // Shine is drawn with its texture centre at the rectangle's location, horizontally
                // centred at y 9.
                Rectangle r = ShineRect;

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    spriteBatch.Draw(textureShine, r, null, FadeColor, 0f, new Vector2(textureShine.Width / 2, textureShine.Height / 2), SpriteEffects.None, 0f);
                    // The second shine grows up to 1.2 times and brightens with shineFade, so it
                    // only shows during the flare in states 1 and 2.
                    spriteBatch.Draw(textureShine, new Rectangle(r.X, r.Y, (int)(r.Width * (1f + 0.2f * shineFade)), (int)(r.Height * (1f + 0.2f * shineFade))), null, FadeColor * shineFade, 0f, new Vector2(textureShine.Width / 2, textureShine.Height / 2), SpriteEffects.None, 0f); 
                }
                finally
                {
                    spriteBatch.End();
                }

                spriteBatch.Begin();
                try
                {
                    // Normal blending for the text itself, centred on x at half the screen; origin
                    // y 42 is half of the 84-pixel row.
                    spriteBatch.Draw(textureText, new Vector2(manager.ScreenRect.Width / 2, 60), TextSourceRect((int)textType), FadeColor, 0f, new Vector2(textureText.Width / 2, 42), textScale, SpriteEffects.None, 0f); 
                }
                finally
                {
                    spriteBatch.End();
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    spriteBatch.Draw(textureShine, new Rectangle(r.X, r.Y, (int)(r.Width * (1f + 0.2f * shineFade)), (int)(r.Height * (1f + 0.2f * shineFade))), null, FadeColor * shineFade, 0f, new Vector2(textureShine.Width / 2, textureShine.Height / 2), SpriteEffects.None, 0f); 
                    // This copy is sized by textScale, so it follows the text's bounce while
                    // shineFade is nonzero.
                    spriteBatch.Draw(textureShine, new Rectangle(r.X, r.Y, (int)(r.Width * (textScale)), (int)(r.Height * (textScale))), null, FadeColor * shineFade, 0f, new Vector2(textureShine.Width / 2, textureShine.Height / 2), SpriteEffects.None, 0f);
                }
                finally
                {
                    spriteBatch.End();
                }                

                // Draw glow
                if (state == 3)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                    try
                    {
                        // The glow scales the text's alpha by 0.5 and the top shine's alpha by 0.7
                        // of the pulse position.
                        spriteBatch.Draw(textureText, new Vector2(manager.ScreenRect.Width / 2, 60), TextSourceRect((int)textType), FadeColor * (0.5f * timerloop.Position), 0f, new Vector2(textureText.Width / 2, 42), textScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(textureShine, new Rectangle(manager.ScreenRect.Width / 2, -5, textureShine.Width, textureShine.Height), null, FadeColor * (0.7f * timerloop.Position), 0f, new Vector2(textureShine.Width / 2, textureShine.Height / 2), SpriteEffects.None, 0f);
                    }
                    finally
                    {
                        spriteBatch.End();
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                switch (state)
                {
                    case 0:
                        if (!UpdateAnimation(gameTime))
                        {
                            // On finishing the zoom the scale jumps to 1.1, and state 1 shrinks it
                            // back to 1 over 150 ms while the shine fades in.
                            textScale = 1.1f;
                            state = 1;

                            StartAnimation(150);
                        }
                        else
                        {
                            // Zoom from 6 at position 0 to 1 at position 1; halfway gives 6 - 2.5
                            // = 3.5.
                            textScale = 6f - 5f * timer.Position;
                        }
                        break;
                    case 1:
                        if (!UpdateAnimation(gameTime))
                        {
                            textScale = 1f;
                            state = 2;

                            StartAnimation(550);
                        }
                        else
                        {
                            textScale = 1.1f - 0.1f * timer.Position;
                            shineFade = timer.Position;
                        }
                        break;
                    case 2:
                        if (!UpdateAnimation(gameTime))
                        {
                            // Starts the 0.8 s pulse; shineFade ends at 0, so the flare layers
                            // vanish in state 3.
                            timerloop.Start(TimeSpan.FromSeconds(0.8f), 1);
                            shineFade = 0;
                            state = 3;
                        }
                        else
                        {
                            shineFade = 1f - timer.Position;
                        }
                        break;
                    case 3:
                        {
                            timerloop.Update(gameTime);
                            if (!timerloop.Enabled)
                            {
                                // Each time the pulse ends it restarts with the opposite
                                // direction, so the glow swings back and forth.
                                timerloop.Start(TimeSpan.FromSeconds(0.8f), timerloop.Direction * -1);
                            }
                        }
                        break;
                }                

                base.Update(gameTime);
            }
        }

        protected bool UpdateAnimation(GameTime gameTime)
        {
            timer.Update(gameTime);
            // True while the one-shot timer is still running, false on the update it finishes.
            return timer.Enabled;
        }

        protected Rectangle TextSourceRect(int index)
        {
            return new Rectangle(0, index * 84, textureText.Width, 84);
        }

        protected void StartAnimation(float ms)
        {
            timer.Start(TimeSpan.FromMilliseconds(ms), 1);
        }

        protected Rectangle ShineRect
        {
            get
            {
                // Same anchor as the shine in Draw: half the screen width across, 9 down, at the
                // shine texture's full size.
                return new Rectangle(manager.ScreenRect.Width / 2, 9, textureShine.Width, textureShine.Height);
            }
        }
    }
}
