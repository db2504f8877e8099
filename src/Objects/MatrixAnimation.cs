/*
 * Base for timed matrix animations. Start lets a subclass set the first matrix and starts a timer.
 * Update feeds the timer's position to DoUpdateMatrix each frame. On the frame the timer stops,
 * DoFinished sets the final matrix before OnFinished is raised. Matrix returns whatever the hooks
 * last wrote.
 */
using System;
using Microsoft.Xna.Framework;
using Vellalia.Core.Animation;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vellalia.Objects
{
    public class MatrixAnimation : IMatrixObject
    {
        protected TimeBasedAnimation animation = new TimeBasedAnimation();
        protected bool enabled;
        protected Matrix m;
        protected bool is3D;
        public event EventHandler OnFinished;
        
        protected float LerpValue(float a, float b, float p)
        {
            return MathHelper.Lerp(a, b, p);
        }

        public MatrixAnimation(bool is3D)
        {
            this.is3D = is3D;
        }

        public void Start(TimeSpan duration)
        {
            this.DoInitMatrix(ref m);
            
            animation.Start(duration, 1);
            enabled = true;
        }

        public bool Is3D
        {
            get
            {
                return is3D;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation.Update(gameTime);

                // Copied before the hooks run, so handlers of OnFinished already see Enabled as
                // false.
                enabled = animation.Enabled;

                // Runs on the last frame too; DoFinished then replaces that matrix.
                this.DoUpdateMatrix(ref m, animation.Position, gameTime);
                

                if (!enabled)
                {
                    this.DoFinished(ref m);

                    if (this.OnFinished != null)
                        this.OnFinished(this, EventArgs.Empty);
                    enabled = false;
                }
            }
        }

        public Matrix Matrix
        {
            get
            {
                return m;
            }
        }

        /// <summary>
        /// The hooks do nothing by default, so a subclass that overrides none of them keeps the
        /// matrix unchanged.
        /// </summary>
        protected virtual void DoInitMatrix(ref Matrix matrix)
        {
            
        }

        protected virtual void DoUpdateMatrix(ref Matrix matrix, float position, GameTime gameTime)
        {

        }

        protected virtual void DoFinished(ref Matrix m)
        {
        }

       
    }
}
