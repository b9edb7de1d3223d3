/*
 * A collectible orb that lives for a limited number of frames and gives experience to a Squirrel
 * that touches it. The base collision pass calls OnCollision for each overlapping box, and only a
 * Squirrel contact counts. The orb leaves the main scene either when it is picked up or when the
 * countdown in OnPostCollision runs out.
 */
using System;
using System.Collections.Generic;
using SyneDor.Engine;

namespace GameJam
{
    public class Orb : CollisionObject
    {
        private Sprite Sprite;

        /// <summary>
        /// Counts down once per update with a post-decrement, so the checks see 90 down to 0 and an
        /// uncollected orb is removed on the 91st update.
        /// </summary>
        private int timer = 90;

        public Orb(Vector2 pos)
        {
            Position = pos;
            Sprite = new Sprite("Orb", Resources.Orb);
            BoundingSize = new Vector2(30);
            calculateBoundingBox();
        }

        public override void OnCollision(CollisionType type, Vector2 depth, BoundingBox box)
        {
            if (box.Object is Squirrel)
            {
                var s = box.Object as Squirrel;
                // Experience is only added below evolution 2, but the orb is consumed either way.
                if (s.SquirrelEvolution < 2)
                {
                    s.SquirrelEXP += 15;
                }
                destroy();
            }
        }

        public override void OnPreCollision()
        {
        }

        public override void OnPostCollision()
        {
            if (timer-- <= 0)
            {
                destroy();
            }
        }

        protected override void Draw()
        {
            var size = new Vector2(Resources.Orb.Width, Resources.Orb.Height);
            Graphics.DrawImage(Sprite, Position - size * 0.5f, size);
            // Advances the animation one frame per draw and sends it back to frame 0 once the
            // counter has passed the frame count.
            if (Sprite.CurrentFrame++ >= Sprite.FrameCount)
                Sprite.CurrentFrame = 0;

        }
        protected override void OnStart()
        {
        }

        protected override void OnStop()
        {
        }

        private void destroy()
        {
            Program.MainScene.Remove(this);
        }
    }
}
