/*
 * A one-shot visual effect. It draws the poof sprite sheet at 1.2 times its image size, centred on
 * the given point. It advances one frame per update and removes itself from the main scene once
 * the counter passes the frame count.
 */
using System.Collections.Generic;
using SyneDor.Engine;

namespace GameJam
{
    public class Poof : GameObject
    {
        Vector2 Position;

        Vector2 size;

        Sprite sprite;
        public Poof(Vector2 pos)
        {
            sprite = new Sprite("Poof", Resources.Poof);
            size = new Vector2(Resources.Poof.Width, Resources.Poof.Height) * 1.2f;
            Position = pos;
        }

        protected override void Draw()
        {
            // Subtracting half the size centres the image on Position.
            Graphics.DrawImage(sprite, Position - size * 0.5f, size);
        }

        protected override void OnStart()
        {
        }

        protected override void OnStop()
        {
        }

        protected override void Update()
        {
            if (sprite.CurrentFrame++ > sprite.FrameCount)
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
