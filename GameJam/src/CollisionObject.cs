/*
 * Base for every object that moves and collides against the tile grid and against the other
 * colliding objects in the current scene. Each Update runs OnPreCollision, then tests this
 * object's box against nearby solid cells and every CollisionObject, sending each overlap to
 * OnCollision. It then runs OnPostCollision, moves the object by Velocity and refreshes the box.
 * Subclasses resolve overlaps and react through those three hooks.
 */
using System.Collections.Generic;
using System.Linq;
using SyneDor.Engine;

namespace GameJam
{
    public abstract class CollisionObject : GameObject
    {
        public Vector2 Position;
        public Vector2 BoundingSize;
        public Vector2 Velocity;

        public BoundingBox Bounding { get; private set; }

        public CollisionObject()
        {
            // The default box is 60x60, one tile. A subclass may change BoundingSize after this
            // constructor, and the box picks up the change at its next refresh.
            BoundingSize = new Vector2(60, 60);
            Bounding = new BoundingBox(Position - BoundingSize * 0.5f, BoundingSize, this);
        }

        protected override void Update()
        {
            OnPreCollision();

            doCollision();

            OnPostCollision();

            // Movement is applied after the hooks, so a velocity change made while handling a
            // collision already takes effect in this frame.
            Position += Velocity;
            calculateBoundingBox();
        }

        protected void calculateBoundingBox()
        {
            Bounding.Recalculate(Position, BoundingSize);
        }

        private void doCollision()
        {
            Vector2 depth;
            foreach (BoundingBox box in getCollisionBoxes())
            {
                if (BoundingBox.Intersect(Bounding, box, out depth))
                {
                    // The axis with the smaller penetration picks the type. For example, depth
                    // (10, 3) has |Y| < |X|, so it is reported as Vertical.
                    if (Calc.Abs(depth.Y) < Calc.Abs(depth.X))
                    {
                        OnCollision(CollisionType.Vertical, depth, box);
                    }
                    else
                    {
                        OnCollision(CollisionType.Horizontal, depth, box);
                    }
                    // The box is refreshed after each hit, so the next box is tested against the
                    // position the handler may have just corrected.
                    calculateBoundingBox();
                }
            }
        }

        public abstract void OnCollision(CollisionType type, Vector2 depth, BoundingBox box);
        public abstract void OnPreCollision();
        public abstract void OnPostCollision();

        protected IEnumerable<BoundingBox> getCollisionBoxes()
        {
            // Cells are 60 pixels wide. Position (130, 70) gives cell (2, 1), and that cell and
            // its eight neighbours are checked.
            var gridPosX = (int)(Position.X / 60f);
            var gridPosY = (int)(Position.Y / 60f);
            BoundingBox box;

            if ((box = collision(gridPosX, gridPosY)) != null)
                yield return box;

            if ((box = collision(gridPosX - 1, gridPosY)) != null)
                yield return box;
            if ((box = collision(gridPosX + 1, gridPosY)) != null)
                yield return box;
            if ((box = collision(gridPosX, gridPosY - 1)) != null)
                yield return box;
            if ((box = collision(gridPosX, gridPosY + 1)) != null)
                yield return box;

            if ((box = collision(gridPosX - 1, gridPosY + 1)) != null)
                yield return box;
            if ((box = collision(gridPosX - 1, gridPosY - 1)) != null)
                yield return box;
            if ((box = collision(gridPosX + 1, gridPosY - 1)) != null)
                yield return box;
            if ((box = collision(gridPosX + 1, gridPosY + 1)) != null)
                yield return box;

            // Every CollisionObject in the scene is yielded, which can include this object's own
            // box, so handlers must be able to skip it.
            foreach (CollisionObject obj in Scene.CurrentScene.Find<CollisionObject>())
            {
                yield return obj.Bounding;
            }
        }

        private BoundingBox collision(int x, int y)
        {
            if (!MainScene.Stage.IsTile(Stage.TILE_AIR, x, y))
            {
                // A solid cell gets a new box centred on the cell with no owning object. Off-grid
                // cells produce no box, because IsTile reports true outside its bounds, so they
                // count as air.
                return new BoundingBox(new Vector2(30 + x * 60, 30 + y * 60), new Vector2(60), null);
            }
            return null;
        }
    }
}
