/*
 * Moves a reel over 400 ms between its resting place and a pushed-back one, in either direction.
 * Start stores Direction before calling the base Start, and this order matters because
 * DoInitMatrix reads it to choose the starting pose. Every pose mirrors Y and applies the same
 * 0.5178 scale; the poses differ only in their translation.
 */
using System;

namespace Vellalia.Objects
{
    public class FeatureReelTranslateAnimation : MatrixAnimation
    {
        public float _scale = 320;
        public float _yOffset = 40;
        public int Direction = 1;
        public FeatureReelTranslateAnimation()
            : base(true)
        {
        }

        public void Start(int dir)
        {
            this.Direction = dir;
            // Both directions use the same 400 ms duration.
            if (dir == 1)
                base.Start(TimeSpan.FromMilliseconds(400));
            else
                base.Start(TimeSpan.FromMilliseconds(400));
        }

        protected override void DoUpdateMatrix(ref Microsoft.Xna.Framework.Matrix matrix, float position, Microsoft.Xna.Framework.GameTime gameTime)
        {
            float scale = 0;
            float yOffset = 0;
            // Forward example with _scale 320 and _yOffset 40: at position 0.5 the translation is
            // (0, -20, -160), reaching (0, -40, -320) at 1.
            scale = LerpValue(0, _scale, position);
            yOffset = LerpValue(0, _yOffset, position);
            
            // Any value other than 1 takes the reverse path, which starts at (0, -_yOffset,
            // -_scale) and returns to no translation at position 1.
            if (this.Direction == 1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) *
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -yOffset, -scale));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * 
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset + yOffset, -_scale + LerpValue(0, _scale, position)));
        }

        protected override void DoFinished(ref Microsoft.Xna.Framework.Matrix m)
        {
            if (this.Direction == 1)
                m = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1))* Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset, -_scale));
            else
                m = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1))* Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f);
        }

        protected override void DoInitMatrix(ref Microsoft.Xna.Framework.Matrix matrix)
        {
            // Only -1 starts from the pushed-back pose; any other value starts at rest.
            if (this.Direction == -1)
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, -_yOffset, -_scale));
            else
                matrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1, -1, 1)) * Microsoft.Xna.Framework.Matrix.CreateScale(0.5178f);
        }
    }
}
