/*
 * Flips one card from back to face by squeezing its drawn rectangle horizontally and widening it
 * again. Start resets the state and shows the back, DoUpdate advances animationPosition through
 * UpdateAnimation and switches to the face at the narrow point, and DoDraw picks a frame from the
 * parent CardGame's card texture, which must be loaded before Start since Width and Height come
 * from it.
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
    public class CardShowAnimation : Widget2
    {
        private CardGame cardGame;
        private Texture2D texture;

        private Rectangle cardDestRect;

        private Card Card {get;set;}
        public bool Animation { get; set; }

        private bool front;        
        private bool animation;
        private float animationPosition;
        private int animationDirection;
        private TimeSpan animationTime;

        public CardShowAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            cardGame = (CardGame)parent;
            animationTime = TimeSpan.FromMilliseconds(300);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCard;
            // The card texture holds six frames side by side, so one frame is a sixth of its
            // width.
            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void  DoUpdate(GameTime gameTime)
        {
            if (animation)
            {
                animation = UpdateAnimation(gameTime, animationTime, animationDirection);
                if (animation)
                {
                    // Once the width factor drops below 0.1 the card is almost edge-on, so the
                    // direction reverses to grow it back and the face replaces the back.
                    if (animationPosition < 0.1f)
                    {
                        animationDirection *= -1;
                        front = true;
                    }

                    // Keeps the squeezed card centred: with Width 100 and animationPosition 0.5,
                    // rWidth is 50 and X is Position.X + 25.
                    int rWidth = (int)(Width * animationPosition);
                    cardDestRect.Width = rWidth;
                    cardDestRect.X = (int)Position.X + (Width / 2 - rWidth / 2);
                }
            }
        }

        public void Start(Card card)
        {
            Card = card;

            animationPosition = 1f;
            animationDirection = -1;

            cardDestRect = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            
            front = false;
            animation = true;
            Visible = true;
        }

        public void Stop()
        {
            if (animation)
            {
                animation = false;
                front = false;
                animationPosition = 1f;
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (Card != null)
            {
                if (!animation)
                {
                    cardDestRect = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
                }

                spriteBatch.Begin();
                try
                {
                    if (front)
                    {
                        spriteBatch.Draw(texture, cardDestRect, CardSrcRect((CardFrame)Card.Type), color);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, cardDestRect, CardSrcRect(CardFrame.DeckRot), color);
                    }                                
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        protected Rectangle CardSrcRect(CardFrame frame)
        {            
            // Frame index times frame width gives the source column; the card's Type is cast to
            // CardFrame for the face, and DeckRot gives the back.
            int x = (int)frame * Width;
            int y = 0;
            return new Rectangle(x, y, Width, Height);
        }

        protected bool UpdateAnimation(GameTime gameTime, TimeSpan time, int direction)
        {
            float dif;

            if (time == TimeSpan.Zero)
            {
                dif = 1f;
            }
            else
            {
                // Fraction of the sweep covered this frame: a 16 ms frame with a 300 ms time adds
                // 16 / 300, about 0.053, times direction. A zero time moves the whole range at
                // once.
                dif = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            animationPosition += dif * direction;

            // Returns false once the position passes the end for the current direction: 0 when
            // shrinking, 1 when growing.
            if ((animationDirection < 0 && animationPosition <= 0f)
                ||
                (animationDirection > 0 && animationPosition >= 1f)
                )
            {
                return false;
            }

            return true;
        }
    }
}
