using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.RNG;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Logic;
using Vellalia.Objects;

namespace Vellalia.Reels
{
    /// <summary>
    /// One reel of the slotmachine: three symbols of its strip, spinning down
    /// </summary>
    public class SlotLine : Widget
    {
        private const float cellsPerSecond = 24f;

        private int index;
        private Vector2 position;
        private SlotSymbol[] symbols = new SlotSymbol[3];
        // cells passing by in a spin: the landing stop first, the old stop last
        private SlotSymbol[] tape;
        // cells still to scroll
        private float scroll;
        private bool spinning;
        private bool reelRun;
        private bool[] light = new bool[3];
        private bool[] animation = new bool[3];

        private ScatterReelRunAnimation reelRunAnimation;
        private TeaserAnimation teaser;
        private Texture2D textureFeature;

        public event EventHandler OnStop;

        public SlotLine(IWidgetManager manager, IWidget parent, int index)
            : base(manager, parent)
        {
            this.index = index;
            reelRunAnimation = new ScatterReelRunAnimation(manager, this);
            teaser = new TeaserAnimation(manager, this);
        }

        protected Slotmachine Slotmachine
        {
            get { return (Slotmachine)Parent; }
        }

        public override Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
                reelRunAnimation.Position = value;
            }
        }

        /// <summary>
        /// The strip of the base game or the feature
        /// </summary>
        protected SlotSymbol[] Strip
        {
            get { return (Slotmachine.Feature ? Slotmachine.PARSheet.FeatureReels : Slotmachine.PARSheet.Reels)[index]; }
        }

        public bool Stopped { get { return !spinning; } }

        public int SlotX { get { return (int)position.X; } }

        public int SlotY(int row)
        {
            return (int)position.Y + row * ReelInfo.Height;
        }

        public SlotSymbol Symbol(int row)
        {
            return symbols[row];
        }

        /// <summary>
        /// Takes the strip of the base game or the feature and shows a stop of it
        /// </summary>
        public override void Initialize()
        {
            SlotSymbol[] strip = Strip;
            int stop = CasinoRNG.GetNumberRange(0, strip.Length);
            for (int i = 0; i < 3; i++)
            {
                symbols[i] = strip[(stop + i) % strip.Length];
                light[i] = true;
                animation[i] = false;
            }
            base.Initialize();
        }

        public override void LoadContent(ContentManager content)
        {
            reelRunAnimation.LoadContent(content);
            teaser.LoadContent(content);
            manager.SoundManager.LoadSound(content, "Moon/Sounds/reelstop");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            reelRunAnimation.UnLoadContent();
            teaser.UnLoadContent();
            base.UnLoadContent();
        }

        public void LoadFeatureContent(ContentManager content)
        {
            textureFeature = content.Load<Texture2D>("Moon/Textures/Feature/reelfeature");
        }

        public void UnLoadFeatureContent()
        {
            textureFeature = null;
        }

        /// <summary>
        /// Spins down the strip onto the reel's symbols of the stop; a bigger speed stops later
        /// </summary>
        public void Spin(SlotMatrix stop, int speed, bool reelRun)
        {
            int count = 16 + 4 * speed;
            SlotSymbol[] strip = Strip;
            int start = CasinoRNG.GetNumberRange(0, strip.Length);
            tape = new SlotSymbol[count + 4];
            for (int i = 0; i < tape.Length; i++)
                tape[i] = strip[(start + i) % strip.Length];
            for (int i = 0; i < 3; i++)
            {
                tape[count + i] = symbols[i];
                symbols[i] = tape[i] = stop.GetValues(index, i);
            }

            scroll = count;
            spinning = true;
            this.reelRun = reelRun;
        }

        public void Stop()
        {
            scroll = 0;
        }

        /// <summary>
        /// Shows the stop without spinning
        /// </summary>
        public void Restore(SlotMatrix stop)
        {
            for (int i = 0; i < 3; i++)
                symbols[i] = stop.GetValues(index, i);
            spinning = false;
            scroll = 0;
        }

        public void SwitchLight(int row, bool on)
        {
            light[row] = on;
        }

        /// <summary>
        /// While on, a win animation draws the cell
        /// </summary>
        public void SetAnimation(int row, bool on)
        {
            animation[row] = on;
        }

        /// <summary>
        /// A scatter below the cell gives 0, above it 1, none -1: its art reaches into the cell
        /// </summary>
        public int ScatterIntersects(int row)
        {
            if (row < 2 && SlotInfo.IsScatter(symbols[row + 1])) return 0;
            if (row > 0 && SlotInfo.IsScatter(symbols[row - 1])) return 1;
            return -1;
        }

        public override void Update(GameTime gameTime)
        {
            if (spinning)
            {
                scroll -= (float)gameTime.ElapsedGameTime.TotalSeconds * cellsPerSecond;
                if (scroll <= 0)
                {
                    scroll = 0;
                    spinning = false;
                    manager.SoundManager.PlaySound("reelstop", false);
                    if (Slotmachine.TeaserCount >= 2 && Array.Exists(symbols, SlotInfo.IsScatter))
                        teaser.Start();
                    if (OnStop != null) OnStop(this, EventArgs.Empty);
                }
            }

            // the reel run shows on the reel stopping next
            reelRunAnimation.Enabled = spinning && reelRun && (index == 0 || Slotmachine.SlotLines[index - 1].Stopped);
            reelRunAnimation.Update(gameTime);
            teaser.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the symbols inside the batch the slotmachine began
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 p = new Vector2(SlotX, SlotY(0));
            if (Slotmachine.Shaking) p += Slotmachine.ShakingValue;
            if (Slotmachine.Feature && textureFeature != null)
                spriteBatch.Draw(textureFeature, p, FadeColor);

            int top = (int)scroll;
            for (int i = 0; i < 4; i++)
            {
                if (!spinning && (i == 3 || animation[i])) continue;

                SlotSymbol symbol = spinning ? tape[top + i] : symbols[i];
                Color color = spinning || light[i] ? FadeColor : Color.Lerp(FadeColor, Color.Black, 0.6f);
                spriteBatch.Draw(Slotmachine.Texture_SlotSymbols[(int)symbol],
                    p + new Vector2(0, (top + i - scroll) * ReelInfo.Height), color);
            }
        }

        /// <summary>
        /// Draws the reel run and the teaser with batches of their own
        /// </summary>
        public void DrawReelRun(SpriteBatch spriteBatch)
        {
            reelRunAnimation.Draw(spriteBatch);
            for (int i = 0; i < 3; i++)
            {
                if (SlotInfo.IsScatter(symbols[i]))
                    teaser.Draw(spriteBatch, new Vector2(SlotX, SlotY(i)), FadeColor, true);
            }
        }
    }
}
