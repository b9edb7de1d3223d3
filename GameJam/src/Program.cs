/*
 * Entry point. It creates the game window, loads all assets, builds the three scenes once and
 * starts the engine on the title scene. The scenes are exposed statically so game objects can
 * reach them, for example to remove themselves from MainScene.
 */
using SyneDor.Engine;

namespace GameJam
{
    public class Program
    {
        public static Game Game { get; private set; }
        /// <summary>
        /// 1620x900 equals 27x15 cells of 60 pixels, the same size as the stage grid.
        /// </summary>
        public const int SCREEN_RES_X = 1620;
        public const int SCREEN_RES_Y = 900;
        public static TitleScene TitleScene { get; private set; }
        public static MainScene MainScene { get; private set; }

        public static WinScene WinScene { get; private set; }

        static void Main(string[] args)
        {
            Game = new Game(SCREEN_RES_X, SCREEN_RES_Y);
            Resources.LoadAssets();
            
            WinScene = new WinScene();
            TitleScene = new TitleScene();
            MainScene = new MainScene();

            Game.Begin(TitleScene);
        }
    }
}
