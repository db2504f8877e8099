/*
 * Loops a lift-and-settle motion until Stop is called, replacing the base Update with its own
 * state machine. Start runs a 250 ms rise. State 0 waits 150 ms after the rise ends, state 1
 * starts a 550 ms fall with Direction -1, and state 2 starts the next rise. The overridden Update
 * never calls DoFinished or raises OnFinished. Position and ShadowMatrix expose the lift, so a
 * shadow can sit further off as the line rises.
 */
using System;
using Vellalia.Core.Timer;

namespace Vellalia.Objects
{
    public class WinLineTranslateAnimation : MatrixAnimation
    {
        /// <summary>
        /// Lift runs from 0 at rest to 1 at the top. The fall also restarts the timer with
        /// direction 1, so its progress is mirrored here.
        /// </summary>
        public float Position
        {
            get
            {
                if (this.Direction > 0)
                    return this.animation.Position;
                else
                    return 1 - this.animation.Position;
            }
        }
        public Microsoft.Xna.Framework.Matrix ShadowMatrix
        {
            get
            {
                // The shadow offset scales with the lift: at Position 0.5 it is (4, -5, 0), and it
                // is zero at rest.
                return this.Matrix * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(8, -10, 0) * this.Position);
            }
        }

        private SimpleTimer timerWait = new SimpleTimer();
        /// <summary>
        /// -1 idle, 0 rising, 1 pausing at the top, 2 falling.
        /// </summary>
        private int _state = -1;
        public float _scale = 25;
        /// <summary>
        /// Negative, so the translation's Y of -yOffset rises to +10 at the top while z goes to
        /// +25.
        /// </summary>
        public float _yOffset = -10;
        
        public int Direction = 1;
        public WinLineTranslateAnimation()
            : base(true)
        {
        }

        public void Start()
        {
            this._state = 0;
            // Direction is fixed to 1 before the check, so Start always runs the 250 ms rise.
            this.Direction = 1;
            if (this.Direction > 0)
                base.Start(TimeSpan.FromMilliseconds(250));
            else
                base.Start(TimeSpan.FromMilliseconds(550));
        }

        public void Stop()
        {
            // Resets in place so the next Start begins from state 0. Direction is put back first
            // because DoInitMatrix uses it to pick the rest pose.
            this.enabled = false;
            this.animation.Stop();
            this._state = -1;
            this.Direction = 1;
            this.DoInitMatrix(ref this.m);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (this.enabled)
            {
                this.animation.Update(gameTime);
                // The matrix is computed before the state switch, so a direction change takes
                // effect on the next frame. The joins still line up because both paths are at the
                // top pose where the rise ends and the fall begins.
                this.DoUpdateMatrix(ref this.m, this.animation.Position, gameTime);
                switch (this._state)
                { 
                    case 0:
                        if (!this.animation.Enabled)
                        { 
                            this.timerWait.Start(TimeSpan.FromMilliseconds(150));
                            this._state = 1;
                        }
                        break;
                    case 1:
                        this.timerWait.Update(gameTime);
                        if (!this.timerWait.Enabled)
                            if (!this.animation.Enabled)
                            { 
                                this.Direction = -1;
                                this.animation.Start(TimeSpan.FromMilliseconds(550),1);
                                this._state = 2;
                            }
                        break;
                    case 2:
                        if (!this.animation.Enabled)
                        {
                            this.Direction = 1;
                            this.animation.Start(TimeSpan.FromMilliseconds(250), 1);
                            this._state = 0;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void DoUpdateMatrix(ref Microsoft.Xna.Framework.Matrix matrix, float position, Microsoft.Xna.Framework.GameTime gameTime)
        {
            float scale = 0;
            float yOffset = 0;
            scale = LerpValue(0, _scale, position);
            yOffset = LerpValue(0, _yOffset, position);

            // The rise translates by (0, 10 times p, 25 times p) after the flip and scale, and the
            // fall by (0, 10 - 10 times p, 25 - 25 times p); at p 0.5 both give (0, 5, 12.5).
            if (this.Direction == 1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -yOffset, scale));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * 
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset + yOffset, _scale - LerpValue(0, this._scale, position)));
        }

        protected override void DoFinished(ref Microsoft.Xna.Framework.Matrix m)
        {
            if (this.Direction == 1)
                m = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset, -_scale));
            else
                m = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f);
        }

        /// <summary>
        /// Only -1 starts from the translated pose; with Direction 1, as Start and Stop leave it,
        /// the matrix starts at rest.
        /// </summary>
        protected override void DoInitMatrix(ref Microsoft.Xna.Framework.Matrix matrix)
        {
            if (this.Direction == -1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset, -this._scale));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f);
        }
    }
}
