/*
 * An axis-aligned box given by its centre and size, owned by a CollisionObject or, for a stage cell,
 * by nothing. Intersect reports how deep two boxes overlap on each axis.
 */
using SyneDor.Engine;

namespace GameJam
{
    public class BoundingBox
    {
        /// <summary>
        /// The top-left corner.
        /// </summary>
        public float X, Y;
        public float Width, Height;
        public CollisionObject Object { get; private set; }

        public BoundingBox(Vector2 centre, Vector2 size, CollisionObject owner)
        {
            Object = owner;
            Recalculate(centre, size);
        }

        public void Recalculate(Vector2 centre, Vector2 size)
        {
            X = centre.X - size.X * 0.5f;
            Y = centre.Y - size.Y * 0.5f;
            Width = size.X;
            Height = size.Y;
        }

        /// <summary>
        /// True when the boxes overlap. Depth is the overlap on each axis, positive where a lies
        /// above or left of b, so that moving a by minus depth takes it out of b.
        /// </summary>
        public static bool Intersect(BoundingBox a, BoundingBox b, out Vector2 depth)
        {
            depth = new Vector2(overlap(a.X, a.Width, b.X, b.Width), overlap(a.Y, a.Height, b.Y, b.Height));
            return depth.X != 0 && depth.Y != 0;
        }

        private static float overlap(float a, float aSize, float b, float bSize)
        {
            if (a + aSize <= b || b + bSize <= a)
                return 0;
            // The side of a's centre picks the way out.
            if (a + aSize * 0.5f < b + bSize * 0.5f)
                return a + aSize - b;
            return a - (b + bSize);
        }
    }
}
