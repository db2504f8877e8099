/*
 * Plays the reel's entry or exit depending on direction. Start(1) only plays the translate
 * forward. Any other value plays the rotation, whose finish starts the translate in reverse.
 * OnFinished is raised whenever the translate finishes, in either direction, and the rotation's
 * mid-turn signal is passed on as OnRotateSwitch. Both children keep their default Y offset of 40.
 */
using System;

namespace Vellalia.Objects
{
    public class FeatureReelStartAnimation : IMatrixObject
    {
        public bool Is3D
        {
            get
            {
                return true;
            }
        }
        public event System.EventHandler OnFinished;
        public event System.EventHandler OnRotateSwitch;
        /// <summary>
        /// When both children are idle, the last Start direction picks the matrix: the translate's
        /// after a forward run, otherwise the rotation's.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix Matrix
        {
            get
            {
                if (this.aniTrans.Enabled)
                    return this.aniTrans.Matrix;
                else if (this.aniRot.Enabled)
                    return this.aniRot.Matrix;
                else if (Direction == 1)
                    return aniTrans.Matrix;
                else
                    return aniRot.Matrix;
            }
        }

        /// <summary>
        /// Set by Start; only 1 counts as forward.
        /// </summary>
        public int Direction = 1;
        private FeatureReelTranslateAnimation aniTrans = new FeatureReelTranslateAnimation();
        private FeatureReelRotationAnimation aniRot = new FeatureReelRotationAnimation();

        public FeatureReelStartAnimation()
        {
            this.aniRot.OnFinished += new EventHandler(aniRot_OnFinished);
            this.aniRot.OnRotateSwitch += new EventHandler(aniRot_OnRotateSwitch);
            this.aniTrans.OnFinished += new EventHandler(aniTrans_OnFinished);
        }

        void aniRot_OnRotateSwitch(object sender, EventArgs e)
        {
            if (this.OnRotateSwitch != null)
                this.OnRotateSwitch(this, EventArgs.Empty);
        }

        void aniTrans_OnFinished(object sender, EventArgs e)
        {
            if (this.OnFinished != null)
                this.OnFinished(this, EventArgs.Empty);
        }

        void aniRot_OnFinished(object sender, EventArgs e)
        {
            this.aniTrans.Start(-1);
        }

        public void Start(int dir)
        {
            Direction = dir;
            if (dir == 1)
                this.aniTrans.Start(1);
            else
                this.aniRot.Start();
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            this.aniRot.Update(gameTime);
            this.aniTrans.Update(gameTime);
        }
    }
}
