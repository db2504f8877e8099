/*
 * Builds nine Buttons, indexed by SlotGameBarButton, and three ScoreText counters as children, and
 * passes LoadContent, Update and Draw on to them. Clicks on any button arrive in one handler,
 * which raises OnButtonClick with that button's enum value. The owner writes the counters through
 * the int setters, animates the first two with AddPunktespeicher and AddPunktegewinn, and swaps
 * Start for Stop through Spinning. Input reaches only the buttons, and only those visible before
 * the frame's input get its gestures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.UI;
using Vellalia.Core.Widgets;

namespace Vellalia.UI
{
    /// <summary>
    /// The bar below the reels: credit, win and stake displays and the game's buttons.
    /// </summary>
    public class SlotGameBar : Widget
    {
        // left edge of each button in SlotGameBarButton order; Stop takes Start's place
        private static readonly int[] buttonX = { 1170, 1170, 1084, 626, 804, 884, 984, 10, 96 };

        private Texture2D textureBackground;
        /// <summary>
        /// Sized by buttonX, so buttonX needs one entry per SlotGameBarButton value, in enum order.
        /// The constructor casts each index back to the enum for the texture name, so index 6 loads
        /// Moon/Textures/Bar/btnGamble.
        /// </summary>
        private Button[] buttons = new Button[buttonX.Length];
        /// <summary>
        /// Holds the buttons and then the three counters for LoadContent, Update and Draw;
        /// HandleInput walks only the buttons.
        /// </summary>
        private List<Widget> children = new List<Widget>();
        /// <summary>
        /// Shared empty input, handed to buttons that must not see this frame's tap.
        /// </summary>
        private static readonly TouchCollection noTouches = new TouchCollection(new TouchLocation[0]);
        private static readonly List<GestureSample> noGestures = new List<GestureSample>();

        internal ScoreText textPunktespeicher;
        internal ScoreText textPunktegewinn;
        internal ScoreText textEinsatz;

        public event EventHandler<SlotGameBarEventArgs> OnButtonClick;

        public int Punktespeicher
        {
            set { textPunktespeicher.Text = value.ToString(); }
        }

        public int Punktegewinn
        {
            set { textPunktegewinn.Text = value.ToString(); }
        }

        public int Einsatz
        {
            set { textEinsatz.Text = value.ToString(); }
        }

        /// <summary>
        /// True while either animated count is still running; textEinsatz is not checked.
        /// </summary>
        public bool InAnimation
        {
            get { return textPunktespeicher.InAnimation || textPunktegewinn.InAnimation; }
        }

        /// <summary>
        /// Write-only. Start and Stop share x 1170, so one replaces the other at that spot.
        /// </summary>
        public bool Spinning
        {
            set
            {
                buttons[(int)SlotGameBarButton.Start].Visible = !value;
                buttons[(int)SlotGameBarButton.Stop].Visible = value;
            }
        }

        public bool AutoStart
        {
            // The constructor makes this the only button with AllowDown set.
            get { return buttons[(int)SlotGameBarButton.AutoStart].Down; }
            set { buttons[(int)SlotGameBarButton.AutoStart].Down = value; }
        }

        public SlotGameBar(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new Button(manager, this, "Moon/Textures/Bar/btn" + (SlotGameBarButton)i, false);
                buttons[i].X = buttonX[i];
                buttons[i].Y = 656;
                buttons[i].OnClick += new EventHandler(DoButtonClick);
                children.Add(buttons[i]);
            }
            buttons[(int)SlotGameBarButton.AutoStart].AllowDown = true;
            // Starts with Start shown and Stop hidden.
            Spinning = false;

            textPunktespeicher = CreateText(296);
            textPunktegewinn = CreateText(516);
            textEinsatz = CreateText(750);
        }

        private ScoreText CreateText(int x)
        {
            ScoreText text = new ScoreText(manager, this, "FontWhite");
            text.Alignment = TextAlignment.taCenter;
            text.Position = new Vector2(x, 724);
            children.Add(text);
            return text;
        }

        private void DoButtonClick(object sender, EventArgs e)
        {
            if (OnButtonClick != null)
            {
                SlotGameBarEventArgs args = new SlotGameBarEventArgs();
                // Only the buttons subscribe this handler, so sender is always found and its index
                // equals its SlotGameBarButton value.
                args.Button = (SlotGameBarButton)Array.IndexOf(buttons, sender);
                OnButtonClick(this, args);
            }
        }

        public void EnableButton(SlotGameBarButton button, bool enabled)
        {
            buttons[(int)button].Enabled = enabled;
            // a frame without a tap: a button tapped before it was disabled takes the next tap
            buttons[(int)button].HandleInput(noTouches, noGestures);
        }

        public void AddPunktespeicher(int value, TimeSpan time)
        {
            Animate(textPunktespeicher, value, time);
        }

        public void AddPunktegewinn(int value, TimeSpan time)
        {
            Animate(textPunktegewinn, value, time);
        }

        // a count still running jumps to its end first, so the counts add up
        private static void Animate(ScoreText text, int value, TimeSpan time)
        {
            text.AbortAnimation();
            text.AnimateValue(value, time);
        }

        /// <summary>
        /// Ends both running counts at once; the stake text has no animation here.
        /// </summary>
        public void AbortAnimation()
        {
            textPunktespeicher.AbortAnimation();
            textPunktegewinn.AbortAnimation();
        }

        public override void LoadContent(ContentManager content)
        {
            textureBackground = content.Load<Texture2D>("Moon/Textures/Bar/gamebar");
            foreach (Widget w in children)
            {
                w.LoadContent(content);
            }
            base.LoadContent(content);
        }

        public override void Update(GameTime gameTime)
        {
            foreach (Widget w in children)
            {
                w.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // the tap goes to the buttons shown before it (a tap on Start must not reach the Stop it shows);
            // hidden ones see a frame without it, so they take the first tap once shown
            Button[] shown = Array.FindAll(buttons, x => x.Visible);
            foreach (Button b in buttons)
            {
                // Buttons run in enum order, Start before Stop, and both sit at x 1170. Hidden
                // buttons still receive touchState; only the gestures are withheld.
                b.HandleInput(touchState, Array.IndexOf(shown, b) < 0 ? noGestures : gestures);
            }
            base.HandleInput(touchState, gestures);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            // The finally ends the batch even if drawing throws, so the next Begin on this
            // spriteBatch does not fail on a batch already begun.
            try
            {
                spriteBatch.Draw(textureBackground, new Vector2(0, 640), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
            foreach (Widget w in children)
            {
                // Skips hidden children, such as whichever of Start and Stop is not shown.
                if (w.Visible)
                {
                    w.Draw(spriteBatch);
                }
            }
            base.Draw(spriteBatch);
        }
    }
}
