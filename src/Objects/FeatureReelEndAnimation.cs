/*
 * Chains two animations into one out-and-back reel move. Start pushes the reel back with the
 * translate animation. That run's finish starts the two-phase rotation and raises OnRotate, the
 * rotation's finish runs the translate in reverse, and the reverse finish raises OnFinished. The
 * rotation's mid-turn signal is passed on as OnRotateSwitch. Both children get a Y offset of 20,
 * so the pushed-back pose where the translate ends matches the pose the rotation starts from.
 */
using System;

namespace Vellalia.Objects
{
    public class FeatureReelEndAnimation : IMatrixObject
    {
        public bool Is3D
        {
            get
            {
                return true;
            }
        }
        public event System.EventHandler OnRotateSwitch;
        public event System.EventHandler OnFinished;
        public event System.EventHandler OnRotate;
        /// <summary>
        /// Shows whichever child is running, preferring the translate; when both are idle it falls
        /// back to the translate's last matrix.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix Matrix
        {
            get
            {
                if (this.aniTrans.Enabled)
                    return this.aniTrans.Matrix;
                else if (this.aniRot.Enabled)
                    return this.aniRot.Matrix;
                else
                    return aniTrans.Matrix;
            }
        }
        private FeatureReelTranslateAnimation aniTrans = new FeatureReelTranslateAnimation();
        private FeatureReelRotationAnimation aniRot = new FeatureReelRotationAnimation();

        public FeatureReelEndAnimation()
        {
            this.aniTrans._yOffset = 20;
            this.aniRot._yOffset = 20;
            this.aniTrans.OnFinished += new EventHandler(aniTrans_OnFinished);
            this.aniRot.OnFinished += new EventHandler(aniRot_OnFinished);
            this.aniRot.OnRotateSwitch += new EventHandler(aniRot_OnRotateSwitch);
        }

        void aniRot_OnRotateSwitch(object sender, EventArgs e)
        {
            if (this.OnRotateSwitch != null)
                this.OnRotateSwitch(this, EventArgs.Empty);
        }

        void aniTrans_OnFinished(object sender, EventArgs e)
        {
            // Direction 1 means the push-back leg just ended; any other value means the return leg
            // ended and the sequence is over.
            if (aniTrans.Direction == 1)
            {
                this.aniRot.Start();
                if (OnRotate != null)
                    this.OnRotate(this, EventArgs.Empty);
            }
            else
            {
                if (this.OnFinished != null)
                    this.OnFinished(this, EventArgs.Empty);
            }
        }

        void aniRot_OnFinished(object sender, EventArgs e)
        {
            this.aniTrans.Start(-1);
        }

        public void Start()
        {
            this.aniTrans.Start(1);
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            this.aniRot.Update(gameTime);
            this.aniTrans.Update(gameTime);
        }
    }
}
