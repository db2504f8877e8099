/*
 * 2D animation that shrinks a reel to 80% and drops it 30 units around the point (640, 384), or
 * plays that back in reverse. Start records Direction before the base Start so DoInitMatrix picks
 * the right first pose. Forward takes 200 ms and reverse takes 350 ms.
 */
using System;

namespace Vellalia.Objects
{
    public class ReelWinAnimation : MatrixAnimation
    {
        public int Direction = 1;
        public ReelWinAnimation()
            : base(false)
        {
        }

        public void Start(int dir)
        {
            this.Direction = dir;
            if (dir == 1)
                base.Start(TimeSpan.FromMilliseconds(200));
            else
                base.Start(TimeSpan.FromMilliseconds(350));
        }

        protected override void DoUpdateMatrix(ref Microsoft.Xna.Framework.Matrix matrix, float position, Microsoft.Xna.Framework.GameTime gameTime)
        {
            float scale = 0;
            float yOffset = 0;
            // Example at position 0.5: both directions give scale 0.9 and y 399, since the forward
            // and reverse paths meet halfway.
            scale = LerpValue(0, 0.2f, position);
            yOffset = LerpValue(0, 30, position);
            
            if (this.Direction == 1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(1 - scale) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 384, 0)) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, yOffset, 0));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(0.8f + scale) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 384, 0)) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, 30 - yOffset, 0));
        }

        /// <summary>
        /// End poses match the start pose of the opposite direction, so the two can chain without a
        /// jump.
        /// </summary>
        protected override void DoFinished(ref Microsoft.Xna.Framework.Matrix m)
        {
            if (this.Direction == 1)
                m = Microsoft.Xna.Framework.Matrix.CreateScale(0.8f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 414, 0));
            else
                m = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 384, 0));
        }

        protected override void DoInitMatrix(ref Microsoft.Xna.Framework.Matrix matrix)
        {
            // Only -1 starts from the shrunk pose, while DoUpdateMatrix and DoFinished treat every
            // value other than 1 as reverse.
            if (this.Direction == -1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(0.8f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 414, 0));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(640, 384, 0));
        }
    }
}
