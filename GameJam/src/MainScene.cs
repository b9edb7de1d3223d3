/*
 * Runs a match. On start it resets the music, adds the stage and one Squirrel for each of the
 * first two gamepads, and sets up a timer that drops orbs every five seconds. On stop it stops the
 * music and removes the stage and both squirrels. ChangeBGM only raises the music intensity, so a
 * match can go from light to medium to heavy but never back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyneDor.Engine;

namespace GameJam
{
    public class MainScene : Scene
    {

        private static Squirrel Sq1;
        private static Squirrel Sq2;
        private static int bgmLevel = 0;
        public static AudioChannel BackgroundMusic;

        public static Stage Stage { get; private set; }

        public static readonly Color C_SKY = 0xFF3366FF;

        protected override void Start()
        {
            // Resetting to -1 makes ChangeBGM(0) count as a raise, so the light track starts even
            // when a previous match left the level higher.
            bgmLevel = -1;
            ChangeBGM(0);
          
            Add(Stage = new Stage());
            Add(Sq1 = new Squirrel(Gamepad.GetGamepad(GamepadIndex.One), 0));
            Add(Sq2 = new Squirrel(Gamepad.GetGamepad(GamepadIndex.Two), 1));

            // The interval is given in milliseconds, 5000 for five seconds.
            orbMaker = new IntervalAction(Time.Convert(5f, TimeUnit.Second, TimeUnit.Millisecond), (int d) =>
            {
                // Works on a copy so the stage's list stays intact. Each tick puts orbs on up to
                // two different spawn points; with only one orb spawn, only one orb appears.
                List<Vector2> spawns = new List<Vector2>(Stage.OrbSpawns);
                Vector2 spawn = Calc.Random.Choose(spawns.ToArray());
                Add(new Orb(spawn));
                spawns.Remove(spawn);
                if (spawns.Count > 0)
                {
                    spawn = Calc.Random.Choose(spawns.ToArray());
                    Add(new Orb(spawn));
                    spawns.Remove(spawn);
                }
            });
        }

        public static void ChangeBGM(int level)
        {
            // Requests at or below the current level are ignored. A raise stops the old channel
            // before starting the new track as a loop.
            if (bgmLevel < level)
            {
                if (BackgroundMusic != null)
                    BackgroundMusic.Stop();
                bgmLevel = level;
                switch (bgmLevel)
                {
                    case 0:
                        BackgroundMusic = AudioSystem.Play(Resources.LightMusic, true);
                        break;
                    case 1:
                        BackgroundMusic = AudioSystem.Play(Resources.MediumMusic, true);
                        break;
                    case 2:
                        BackgroundMusic = AudioSystem.Play(Resources.HeavyMusic, true);
                        break;
                }
                BackgroundMusic.Play();
                BackgroundMusic.SetVolume(0.7f);
            }
        }

        protected override void Stop()
        {
            if (BackgroundMusic != null)
                BackgroundMusic.Stop();

            Remove(Stage);
            Remove(Sq1);
            Remove(Sq2);
        }

        protected override void Update()
        {
            // The orb timer only advances while this scene is updating.
            orbMaker.Update();
        }

        protected override void Draw()
        {

        }

        private IntervalAction orbMaker;

    }
}
