/*
 * A short-lived swipe fired by a Squirrel that starts half a velocity step ahead of its owner.
 * When it touches another Squirrel that is not already hurt, it knocks that Squirrel back, applies
 * damage, plays the hit sound and disappears. When TakeDamage reports a kill, experience moves
 * from the victim to the attacker. The swipe removes itself after a few updates if it hits
 * nothing.
 */
using System;
using System.Collections.Generic;
using SyneDor.Engine;

namespace GameJam
{
    public class Bullet : CollisionObject
    {
        internal Squirrel Squirrel;
        int timeLimit;
        int power;

        public Bullet(Squirrel sq, int power, Vector2 vel)
        {
            this.power = power;
            Squirrel = sq;
            Velocity = vel;

            Position = sq.Position + Velocity * 0.5f;
            calculateBoundingBox();

            // Checked with a post-decrement in OnPostCollision, so the values 2, 1 and 0 are seen
            // and the bullet is removed on the third update.
            timeLimit = 2;
        }

        protected override void Draw()
        {
            var size = new Vector2(Bounding.Width, Bounding.Height) * 1.25f;
            // A negative width mirrors the swipe image when it moves right.
            if (Velocity.X > 0)
                size.X *= -1;
            Graphics.DrawImage(Resources.Swipe,
                new Vector2(Bounding.X, Bounding.Y) - size * 0.5f,
                size);
        }

        protected override void OnStart()
        {
        }

        protected override void OnStop()
        {
        }

        public override void OnCollision(CollisionType type, Vector2 depth, BoundingBox box)
        {
            // Skips its own box, which the base collision pass also yields.
            if (box.Object == this)
                return;
            if (box.Object is Squirrel)
            {
                Squirrel target = box.Object as Squirrel;

                if (target != Squirrel)
                {
                    if (!target.IsHurt)
                    {
                        // Knockback scales the bullet velocity by 18 and adds an upward kick of
                        // 14. A bullet velocity of (2, 0) adds (36, -14) to the target.
                        target.Velocity += this.Velocity * 18f;
                        target.Velocity.Y -= 14;
                        if (target.TakeDamage(Squirrel, power))
                        {
                            // On a kill the victim keeps 75% of its experience, truncated (90
                            // becomes 67), and the attacker gains 50.
                            target.SquirrelEXP = (int)(target.SquirrelEXP * 0.75);
                            Squirrel.SquirrelEXP += 50;
                            if (Squirrel.SquirrelEvolution == 2)
                                Squirrel.UberKill++;
                        }
                        Resources.HitSFX.Play();
                        destroy();
                    }
                }
            }
        }

        public override void OnPreCollision()
        {
            // Sets the box to 60x45 before every collision pass, replacing the 60x60 default from
            // the base constructor.
            BoundingSize = new Vector2(60, 45);
        }

        public override void OnPostCollision()
        {
            if (timeLimit-- <= 0)
            {
                destroy();
            }
        }

        private void destroy()
        {
            Program.MainScene.Remove(this);
        }
    }
}
