/*
 * Holds every image, sprite sheet and sound in static fields. LoadAssets fills them once from
 * asset streams named by Path plus a file name. Squirrel animations are stored by file variant and
 * evolution stage. The two sound effects get their channels up front so they can be replayed
 * later, while music is only loaded as data.
 */
using SyneDor.Engine;

namespace GameJam
{
    public static class Resources
    {
        /// <summary>
        /// The first index picks the file variant (the N or GS suffix), and the second picks the
        /// evolution stage, 0 to 2.
        /// </summary>
        public static SpriteSheet[,] SquirrelWalk = new SpriteSheet[2, 3];
        public static SpriteSheet[,] SquirrelJump = new SpriteSheet[2, 3];
        public static SpriteSheet[,] SquirrelAttack = new SpriteSheet[2, 3];
        public static Background Background;
        public static Background BackgroundTitle;
        public static Background BackgroundWin;
        public static Background Dummy;
        public static Background Swipe;
        public static Background Heart;

        public static Background Exp1;
        public static Background Exp2;

        public static SpriteSheet Orb;
        public static SpriteSheet Poof;

        public static Tileset Tileset0;


        /// <summary>
        /// Every asset name is this prefix followed by the file name.
        /// </summary>
        public const string Path = "consoleapplication1.assets.";

        public static AudioData LightMusic;

        public static AudioData MediumMusic;

        public static AudioData HeavyMusic;

        public static AudioData FanFareMusic;

        public static AudioData HitSFXData;
        public static AudioChannel HitSFX;

        public static AudioData JumpSFXData;
        public static AudioChannel JumpSFX;

        public static void LoadAssets()
        {
            // Numbers passed to each SpriteSheet. Row j is the evolution stage and the columns are
            // walk, jump and attack, so stage 3 attack gets 12.
            int[,] data = new int[,] {
                {30, 30, 30},
                {23, 30, 30},
                {26, 30, 12},
            };
            for (int i = 1; i <= 3; i++)
            {
                // File names count stages from 1 while the arrays count from 0. For example, i = 2
                // loads WalkingSE2N.png into SquirrelWalk[0, 1].
                int j = i - 1;
                SquirrelWalk[0, j] = new SpriteSheet(AssetStream.OpenStream(Path + "WalkingSE" + i + "N.png"), data[j, 0]);
                SquirrelWalk[1, j] = new SpriteSheet(AssetStream.OpenStream(Path + "WalkingSE" + i + "GS.png"), data[j, 0]);
                SquirrelJump[0, j] = new SpriteSheet(AssetStream.OpenStream(Path + "JumpingSE" + i + "N.png"), data[j, 1]);
                SquirrelJump[1, j] = new SpriteSheet(AssetStream.OpenStream(Path + "JumpingSE" + i + "GS.png"), data[j, 1]);
                SquirrelAttack[0, j] = new SpriteSheet(AssetStream.OpenStream(Path + "AttackingSE" + i + "N.png"), data[j, 2]);
                SquirrelAttack[1, j] = new SpriteSheet(AssetStream.OpenStream(Path + "AttackingSE" + i + "GS.png"), data[j, 2]);
            }
            BackgroundWin = new Background(AssetStream.OpenStream(Path + "win.png"));
            BackgroundTitle = new Background(AssetStream.OpenStream(Path + "title.png"));
            Background = new Background(AssetStream.OpenStream(Path + "background.png"));
            Swipe = new Background(AssetStream.OpenStream(Path + "swipe.png"));
            Dummy = new Background(AssetStream.OpenStream(Path + "dummy.png"));
            Heart = new Background(AssetStream.OpenStream(Path + "heart.png"));
            Exp1 = new Background(AssetStream.OpenStream(Path + "exp1.png"));
            Exp2 = new Background(AssetStream.OpenStream(Path + "exp2.png"));
            Orb = new SpriteSheet(AssetStream.OpenStream(Path + "dna.png"), 30);
            Poof = new SpriteSheet(AssetStream.OpenStream(Path + "poof.png"), 18);

            Tileset0 = new Tileset(new Background(AssetStream.OpenStream(Path + "tileset0.png")));

            HitSFXData = new AudioData(AssetStream.OpenStream(Path + "sound_effects/hit04.mp3"));
            // The channel is created once here and reused; Bullet calls HitSFX.Play() on every
            // hit.
            HitSFX = AudioSystem.Play(HitSFXData, false);

            JumpSFXData = new AudioData(AssetStream.OpenStream(Path + "sound_effects/jump.mp3"));
            JumpSFX = AudioSystem.Play(JumpSFXData, false);
            // The jump sound is set to volume 0.15, well below the 0.7 that MainScene gives the
            // music.
            JumpSFX.SetVolume(0.15f);

            // Only the data is loaded here; MainScene.ChangeBGM opens a looping channel for a
            // track when it is needed.
            LightMusic = new AudioData(AssetStream.OpenStream(Path + "music/light_mix.m4a"));
            MediumMusic = new AudioData(AssetStream.OpenStream(Path + "music/medium_mix.m4a"));
            HeavyMusic = new AudioData(AssetStream.OpenStream(Path + "music/heavy_mix.m4a"));
            FanFareMusic = new AudioData(AssetStream.OpenStream(Path + "music/fanfare.mp3"));
        }
    }
}
