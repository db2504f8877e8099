/*
 * Turns a reel about its Y axis in two timed halves while pushing it slightly deeper. Start runs
 * the base 700 ms timer and a separate 300 ms inner timer; the base timer only keeps
 * DoUpdateMatrix running, while the inner timer's position sets the angle and the depth. The first
 * half ends edge-on, raises OnRotateSwitch and restarts the inner timer for the second half. After
 * that the reel holds its rest pose until the base timer runs out.
 */
using System;
using Microsoft.Xna.Framework;
using Vellalia.Core.Animation;

namespace Vellalia.Objects
{
    public class FeatureReelRotationAnimation : MatrixAnimation
    {
        public event EventHandler OnRotateSwitch;
        private TimeBasedAnimation midRotate = new TimeBasedAnimation();
        /// <summary>
        /// Phase: -1 before Start, 0 first half, 1 second half, 2 holding; -1 leaves the matrix
        /// untouched.
        /// </summary>
        private int state = -1;
        public float _scale = 320;
        public float _yOffset = 40;
        /// <summary>
        /// Extra depth added during the turn; with _scale 320 the reel goes from z -320 to -340 and
        /// back.
        /// </summary>
        private float _scaleOffset = 20;
        public FeatureReelRotationAnimation()
            : base(true)
        {
        }

        public void Start()
        {
            state = 0;
            Start(TimeSpan.FromMilliseconds(700));
            // The inner timer advances only inside DoUpdateMatrix, so the two halves take 600 ms
            // of the 700 ms run and the rest is spent in state 2.
            midRotate.Start(TimeSpan.FromMilliseconds(300), 1);

        }

        protected override void DoInitMatrix(ref Matrix matrix)
        {
            matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset, -_scale));
        }

        protected override void DoUpdateMatrix(ref Matrix matrix, float position, Microsoft.Xna.Framework.GameTime gameTime)
        {
            switch (state)
            { 
                case 0:
                    midRotate.Update(gameTime);
                    float rotate = 0;
                    // The angle is smooth-stepped from 0 to 90 degrees and applied negated, while
                    // depth grows linearly; at inner position 0.5 the angle is 45 and the extra
                    // depth is 10.
                    rotate = MathHelper.SmoothStep(0, 90, midRotate.Position);
                    float scaleOffset = MathHelper.Lerp(0, _scaleOffset, midRotate.Position);
                    matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(-rotate)) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale-scaleOffset));
                    if (!midRotate.Enabled)
                    {
                        // Snaps to the exact edge-on pose at -90 degrees, so the switch is raised
                        // with no leftover angle from the last frame.
                        matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(-90)) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale-_scaleOffset));
                        if (this.OnRotateSwitch != null)
                            this.OnRotateSwitch(this, EventArgs.Empty);
                        // The second half starts on the same frame, so the turn never stalls
                        // edge-on.
                        midRotate.Start(TimeSpan.FromMilliseconds(300), 1);
                        state = 1;
                    }
                    break;
                case 1:
                    midRotate.Update(gameTime);
                    rotate = 0;
                    // The angle runs from 89.3 down to 0, still decreasing like the first half's 0
                    // to -90, so the turn keeps one direction after crossing the edge-on point;
                    // depth returns from -340 to -320.
                    rotate = MathHelper.SmoothStep(0, 89.3f, midRotate.Position);
                    scaleOffset = MathHelper.Lerp(0, _scaleOffset, midRotate.Position);
                    matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(89.3f-rotate)) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale-_scaleOffset + LerpValue(0, _scaleOffset, midRotate.Position)));
                    if (!midRotate.Enabled)
                    {
                        // Lands on the unrotated rest pose and moves to holding.
                        matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale));
                        state = 2;
                    }
                    break;
                case 2:
                    matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Final pose when the 700 ms timer ends: unrotated, at the deeper z of -_scale -
        /// _scaleOffset.
        /// </summary>
        protected override void DoFinished(ref Matrix m)
        {
            m = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(0, -_yOffset, -_scale-_scaleOffset));
        }
    }
}
