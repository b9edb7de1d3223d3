using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GameJam;
using SyneDor.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as its users do: the pads through the stand-in's file, the window under a display.
/// </summary>
static class Play {
	public static readonly string PadFile = Path.Combine(Path.GetTempPath(), "gamejam-test-pads.txt");
	private static string answer;

	static Play() {
		Environment.SetEnvironmentVariable("XINPUT_PADS", PadFile);
		Pads();
	}

	public static void Pads(params string[] lines) {
		File.WriteAllLines(PadFile, lines);
	}

	/// <summary>
	/// Runs begin, which stays in the game loop until the window is closed, calling tick at each turn
	/// of a window timer; tick may Close the window. A game loop that hangs ends the test run.
	/// </summary>
	public static void Run(Action begin, Action tick) {
		using (new System.Threading.Timer(_ => Environment.FailFast("The game loop hung."), null, 60000, -1))
		using (var ticker = new System.Windows.Forms.Timer { Interval = 50 })
		using (var answerer = new System.Windows.Forms.Timer { Interval = 50 }) {
			ticker.Tick += (o, e) => tick();
			answerer.Tick += (o, e) => {
				var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (box != null) {
					box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
				}
			};
			ticker.Start();
			answerer.Start();
			begin();
		}
	}

	/// <summary>
	/// Closes the game window and answers its question with reply, unless the window is gone or its
	/// question is open already.
	/// </summary>
	public static void Close(string reply = "Yes") {
		answer = reply;
		var forms = Application.OpenForms.Cast<Form>().ToArray();
		if (forms.Length == 1)
			forms[0].BeginInvoke((Action)forms[0].Close);
	}

	public static void Main() {
		typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
	}

	/// <summary>
	/// Starts the program once, as its users do, and closes it, so that its scenes and assets are there.
	/// </summary>
	public static void Started() {
		if (Program.MainScene == null) {
			Run(Main, () => Close());
		}
	}

	/// <summary>
	/// Turns of the game loop at one update each, as Game runs them, each drawn onto Screen.
	/// </summary>
	public static void Step(int times = 1) {
		for (int i = 0; i < times; i++) {
			Scene.SwitchScene();
			AudioSystem.InternalUpdate();
			Gamepad.InternalUpdate();
			Scene.CurrentScene.Update();
			Scene.CurrentScene.InternalUpdate();
			SyneDor.Engine.Graphics.SetTarget(screen);
			Scene.CurrentScene.Draw();
			Scene.CurrentScene.InternalDraw();
		}
	}

	private static readonly Background screen = new Background(Program.SCREEN_RES_X, Program.SCREEN_RES_Y);
	public static System.Drawing.Bitmap Screen => (System.Drawing.Bitmap)screen.Bitmap;

	public static uint Pixel(this System.Drawing.Bitmap image, int x, int y) {
		return (uint)image.GetPixel(x, y).ToArgb();
	}

	/// <summary>
	/// How many dark pixels, such as those of text, the area holds.
	/// </summary>
	public static int Ink(this System.Drawing.Bitmap image, int x, int y, int width, int height) {
		int ink = 0;
		for (int i = x; i < x + width; i++)
			for (int j = y; j < y + height; j++)
				if (image.GetPixel(i, j).GetBrightness() < 0.3f)
					ink++;
		return ink;
	}

	/// <summary>
	/// Starts a match with both pads connected and idle, on a plain arena of the floor and side
	/// walls, with both squirrels landed: player one at x=300, player two at x=1300.
	/// </summary>
	public static Squirrel[] Match() {
		Started();
		Pads("One", "Two");
		Step();
		Program.MainScene.RemoveAll(Program.MainScene.Find<GameObject>().ToArray());
		Scene.GotoScene(Program.MainScene);
		Step();
		var tiles = MainScene.Stage.tiles;
		for (int x = 0; x < 27; x++)
			for (int y = 0; y < 15; y++)
				tiles[x, y] = x == 0 || x == 26 || y == 14 ? Stage.TILE_GROUND : Stage.TILE_AIR;
		var squirrels = Program.MainScene.Find<Squirrel>().ToArray();
		squirrels[0].Position = new Vector2(300, 780);
		squirrels[1].Position = new Vector2(1300, 780);
		Step(10);
		return squirrels;
	}
}
