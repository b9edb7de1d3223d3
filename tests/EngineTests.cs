/*
 * xUnit tests of the engine: loop timing, scene switching, pad polling, images and drawing,
 * embedded assets, audio channels, time conversion and memory pinning. Counting and Thing are a
 * scene and an object that count their callbacks, so a test can check how often and in what order
 * the engine calls them. Pixel reads one pixel of an image's bitmap as a uint through the bitmap's
 * Pixel helper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using GameJam;
using SyneDor.Engine;
using Xunit;

public class EngineTests {
	class Counting: Scene {
		/// <summary>
		/// MostUpdatesInATurn is the longest run of Update calls between two Draw calls;
		/// updatesSinceDraw counts the current run.
		/// </summary>
		public int Starts, Stops, Updates, Draws, MostUpdatesInATurn, updatesSinceDraw;
		public Action OnUpdate = () => { };
		protected internal override void Start() { Starts++; }
		protected internal override void Stop() { Stops++; }
		protected internal override void Update() {
			Updates++;
			MostUpdatesInATurn = Math.Max(MostUpdatesInATurn, ++updatesSinceDraw);
			OnUpdate();
		}
		protected internal override void Draw() {
			Draws++;
			updatesSinceDraw = 0;
			Graphics.Clear(0xFF00FF00);
		}
	}

	class Thing: GameObject {
		public int Starts, Stops, Updates;
		protected internal override void OnStart() { Starts++; }
		protected internal override void OnStop() { Stops++; }
		protected internal override void Update() { Updates++; }
		protected internal override void Draw() { }
	}

	static uint Pixel(BaseImage image, int x, int y) {
		return ((System.Drawing.Bitmap)image.Bitmap).Pixel(x, y);
	}

	[Fact]
	public void BeginRunsFixedUpdatesCatchesUpDrawsAndRefusesASecondGame() {
		var scene = new Counting();
		Exception second = null;
		var watch = new Stopwatch();
		int hiddenAt = 0;
		// The 200 ms sleep at the fifth update puts the loop behind. The sixth update tries to
		// begin a second game from inside the running one, and updates 15 to 45 are timed.
		scene.OnUpdate = () => {
			if (scene.Updates == 5)
				Thread.Sleep(200);
			if (scene.Updates == 6)
				second = Record.Exception(() => new Game(10, 10).Begin(scene));
			if (scene.Updates == 15)
				watch.Start();
			if (scene.Updates == 45)
				watch.Stop();
		};
		// Once more than 45 updates have run, the second action hides the first open form; more
		// than ten updates after that it calls Play.Close. This way updates also run while the
		// window is hidden.
		Play.Run(() => new Game(1620, 900).Begin(scene), () => {
			if (scene.Updates > 45 && hiddenAt == 0) {
				System.Windows.Forms.Application.OpenForms[0].Hide();
				hiddenAt = scene.Updates;
			} else if (hiddenAt > 0 && scene.Updates > hiddenAt + 10)
				Play.Close();
		});
		// Thirty timed updates must take 28 to 32 times 33 ms, about 33 ms each with two updates
		// of slack either way.
		Assert.InRange(watch.ElapsedMilliseconds, 28 * 33, 32 * 33);
		// Five or more updates between two draws shows the loop caught up after the sleep rather
		// than dropping the lost time.
		Assert.True(scene.MostUpdatesInATurn >= 5);
		Assert.True(scene.Draws > 10);
		Assert.Equal(0xFF00FF00, Pixel(Graphics.Screen, 800, 450));
		Assert.IsType<InvalidOperationException>(second);
	}

	[Fact]
	public void ScenesSwitchAndObjectsComeAndGoAtTheNextTurn() {
		// Creating a and b and then calling GotoScene alone changes nothing; only SwitchScene
		// stops a once and starts b once.
		Counting a = new Counting(), b = new Counting();
		Scene.GotoScene(a);
		Scene.SwitchScene();
		Scene.GotoScene(b);
		Assert.Same(a, Scene.CurrentScene);
		Scene.SwitchScene();
		Assert.Same(b, Scene.CurrentScene);
		Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { a.Starts, a.Stops, b.Starts, b.Stops });
		var thing = new Thing();
		b.Add(thing);
		Assert.Equal(1, thing.Starts);
		// The object got OnStart at once, but Find sees it only after InternalUpdate.
		Assert.Empty(b.Find<Thing>());
		b.InternalUpdate();
		Assert.Same(thing, b.Find<Thing>().Single());
		Assert.Empty(b.Find<Orb>());
		b.Remove(thing);
		Assert.Equal(1, thing.Stops);
		Assert.Single(b.Find<Thing>());
		b.InternalUpdate();
		Assert.Empty(b.Find<Thing>());
		// It was updated only by the InternalUpdate while it was present, because the removal took
		// effect before the update loop.
		Assert.Equal(1, thing.Updates);
		// An object added and removed in the same turn never joins Objects.
		b.Add(thing);
		b.Remove(thing);
		b.InternalUpdate();
		Assert.Empty(b.Find<Thing>());
	}

	[Fact]
	public void PadsConnectPressReleaseAndDisconnectWithTheirEvents() {
		Gamepad connected = null;
		GamepadIndex? disconnected = null;
		// Inside the event the handler checks that the pad already reads a state and is the one
		// GetGamepad returns.
		Action<Gamepad> onConnected = p => connected = p[GamepadButton.A] == GamepadButtonState.Released ? Gamepad.GetGamepad(p.Index) : null;
		Action<Gamepad> onDisconnected = p => disconnected = p.Index;
		Gamepad.Connected += onConnected;
		Gamepad.Disconnected += onDisconnected;
		try {
			// The strings use the pad line format of SharpDX.XInput; here pad Three is connected
			// with nothing held.
			Play.Pads("Three");
			Gamepad.InternalUpdate();
			var pad = Gamepad.GetGamepad(GamepadIndex.Three);
			Assert.Same(pad, connected);
			// LX=5000 lies inside the deadzone and reads 0. LY=32767 reads -1, so Y is flipped.
			// RX=-16384, about -0.5, is rescaled past the deadzone with its sign kept. LT=255
			// reads 1.
			Play.Pads("Three B LX=5000 LY=32767 RX=-16384 LT=255");
			Gamepad.InternalUpdate();
			Assert.Equal(GamepadButtonState.JustPressed, pad[GamepadButton.B]);
			Assert.Equal(GamepadButtonState.Released, pad[GamepadButton.A]);
			Assert.Equal(0f, pad.LeftThumb.X);
			Assert.Equal(-1f, pad.LeftThumb.Y);
			Assert.Equal(-(0.5f - Gamepad.Deadzone) / (1 - Gamepad.Deadzone), pad.RightThumb.X, 3);
			Assert.Equal(1f, pad.LeftTrigger);
			// A second poll of the same line turns JustPressed into Pressed.
			Gamepad.InternalUpdate();
			Assert.Equal(GamepadButtonState.Pressed, pad[GamepadButton.B]);
			Play.Pads("Three");
			Gamepad.InternalUpdate();
			// Release takes the same two polls: JustReleased, then Released.
			Assert.Equal(GamepadButtonState.JustReleased, pad[GamepadButton.B]);
			Gamepad.InternalUpdate();
			Assert.Equal(GamepadButtonState.Released, pad[GamepadButton.B]);
			// With no lines the pad disconnects, and Disconnected reports its index.
			Play.Pads();
			Gamepad.InternalUpdate();
			Assert.Equal(GamepadIndex.Three, disconnected);
			Assert.False(Gamepad.IsGamepadConnected(GamepadIndex.Three));
		} finally {
			// The events are static, so the handlers are removed to leave other tests unaffected.
			Gamepad.Connected -= onConnected;
			Gamepad.Disconnected -= onDisconnected;
		}
	}

	[Fact]
	public void ImagesLoadStepThroughFramesAndDrawScaledMirroredBoxesTextAndClear() {
		// Naming Program's type loads the game assembly whose embedded assets are opened below.
		typeof(Program).ToString();
		var sheet = new SpriteSheet(AssetStream.OpenStream(Resources.Path + "dna.png"), 30);
		Assert.Equal(new[] { 30, 30, 30 }, new[] { sheet.FrameCount, sheet.Width, sheet.Height });
		// With 30 frames, CurrentFrame 31.5 wraps to 1.5 and shows frame 1.
		var sprite = new Sprite("Orb", sheet) { CurrentFrame = 31.5f };
		Assert.Same(sheet.Bitmaps[1], sprite.Bitmap);
		Assert.Equal(162, new Background(AssetStream.OpenStream(Resources.Path + "title.png")).Width);

		// Nine 60-pixel boxes in a 3 by 3 grid, each coloured 0xFF000000 plus its index i (column
		// i % 3, row i / 3), so a tile's colour tells which cell was picked.
		var tiles = new Background(180, 180);
		Graphics.SetTarget(tiles);
		for (uint i = 0; i < 9; i++)
			Graphics.DrawBox(new Vector2(i % 3 * 60, i / 3 * 60), new Vector2(60), 0xFF000000 + i);
		var tileset = new Tileset(tiles);
		// Left|Top|Center picks cell 0, Right|Bottom|Center picks cell 8, and Left|Right|Center
		// picks the middle cell 4.
		Assert.Equal(0xFF000000, Pixel(tileset.GetTile(TilesetFacing.Left | TilesetFacing.Top | TilesetFacing.Center), 30, 30));
		Assert.Equal(0xFF000008, Pixel(tileset.GetTile(TilesetFacing.Right | TilesetFacing.Bottom | TilesetFacing.Center), 30, 30));
		Assert.Equal(0xFF000004, Pixel(tileset.GetTile(TilesetFacing.Left | TilesetFacing.Right | TilesetFacing.Center), 30, 30));

		var halves = new Background(2, 1);
		Graphics.SetTarget(halves);
		Graphics.DrawBox(Vector2.Zero, Vector2.One, 0xFFFF0000);
		Graphics.DrawBox(Vector2.UnitX, Vector2.One, 0xFF0000FF);
		var screen = new Background(40, 20);
		Graphics.SetTarget(screen);
		Graphics.Clear(0xFFFFFFFF);
		// The third argument is the drawn size, 10 by 10, so each half is 5 pixels wide: pixel 2
		// takes the left colour and pixel 7 the right.
		Graphics.DrawImage(halves, Vector2.Zero, new Vector2(10));
		// A negative width mirrors the image and extends it leftward from x 20 over 10 to 19.
		// Pixel 12 gets the right half's colour and pixel 17 the left's.
		Graphics.DrawImage(halves, new Vector2(20, 0), new Vector2(-10, 10));
		// Without a size the image keeps its 2 by 1 pixels, so x 32 keeps the cleared background.
		Graphics.DrawImage(halves, new Vector2(30, 0));
		Assert.Equal(new uint[] { 0xFFFF0000, 0xFF0000FF, 0xFF0000FF, 0xFFFF0000, 0xFFFF0000, 0xFF0000FF, 0xFFFFFFFF },
			new[] { 2, 7, 12, 17, 30, 31, 32 }.Select(x => Pixel(screen, x, 0)));
		var text = new Background(100, 40);
		Graphics.SetTarget(text);
		Graphics.Clear(0xFFFFFFFF);
		Graphics.DrawText("Ready", Vector2.Zero);
		// Over 50 inked pixels, counted by the bitmap's Ink helper across the whole image, shows
		// the text was drawn.
		Assert.True(((System.Drawing.Bitmap)text.Bitmap).Ink(0, 0, 100, 40) > 50);
	}

	[Fact]
	public void AssetsAreFoundByNameWithoutCaseAndWithSlashes() {
		typeof(Program).ToString();
		AssetStream.DiscoverAssets();
		// Climbs from the test output folder to the game's asset folder, so the embedded bytes are
		// compared with the file on disk.
		var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../GameJam/assets/music/fanfare.mp3");
		using (var stream = AssetStream.OpenStream("ConsoleApplication1.Assets.music/fanfare.MP3")) {
			var bytes = new MemoryStream();
			stream.CopyTo(bytes);
			Assert.Equal(File.ReadAllBytes(file), bytes.ToArray());
		}
		// A name with no embedded resource throws FileNotFoundException even after the rescan.
		Assert.Throws<FileNotFoundException>(() => AssetStream.OpenStream(Resources.Path + "level5.png"));
	}

	[Fact]
	public void ChannelsPlayStopLoopAndTakeAVolume() {
		// SoundCard prints every call, so capturing Console.Out lets the test read their order and
		// arguments.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try {
			var data = new AudioData(AssetStream.OpenStream(Resources.Path + "music/light_mix.m4a"));
			// The channel stays Stopped until channel.Play.
			var channel = AudioSystem.Play(data, true);
			Assert.Equal(AudioPlayerState.Stopped, channel.State);
			channel.Play();
			channel.SetVolume(0.5f);
			// Playing again while already playing sends a second start, with the 0.5 volume kept
			// from SetVolume.
			channel.Play();
			AudioSystem.InternalUpdate();
			Assert.Equal(AudioPlayerState.Playing, channel.State);
			Assert.Contains(channel, AudioSystem.Channels);
			channel.Stop();
			AudioSystem.InternalUpdate();
			Assert.Equal(AudioPlayerState.Stopped, channel.State);
			Assert.DoesNotContain(channel, AudioSystem.Channels);
			// The output is the first start at the default volume 1, the volume change, the
			// restart, and one stop.
			Assert.Equal(new[] {
				"sound: start consoleapplication1.assets.music.light_mix.m4a loop=True volume=1",
				"sound: volume consoleapplication1.assets.music.light_mix.m4a loop=True volume=0.5",
				"sound: start consoleapplication1.assets.music.light_mix.m4a loop=True volume=0.5",
				"sound: stop consoleapplication1.assets.music.light_mix.m4a loop=True volume=0.5",
			}, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		} finally {
			Console.SetOut(console);
		}
	}

	[Fact]
	public void TimeConvertsTimersMeasureAndIntervalActionsRunOncePerInterval() {
		Assert.Equal(5000f, Time.Convert(5f, TimeUnit.Second, TimeUnit.Millisecond));
		// 33000000 ns is 33 ms. The two-argument form gives the factor between two units, 1e-6
		// from microseconds to seconds.
		Assert.Equal(33L, Time.Convert(33000000L, TimeUnit.Nanosecond, TimeUnit.Millisecond));
		Assert.Equal(2000, Time.Convert(2, TimeUnit.Millisecond, TimeUnit.Microsecond));
		Assert.Equal(1e-6f, Time.Convert(TimeUnit.Microsecond, TimeUnit.Second));
		var timer = SyneDor.Engine.Timer.StartNew();
		var counts = new System.Collections.Generic.List<int>();
		// After 350 ms one Update reports 3 whole intervals. An immediate second Update passes
		// nothing. At 450 ms, 4 intervals have passed and 3 were reported, so the action gets 1.
		var action = new IntervalAction(100, TimeUnit.Millisecond, counts.Add);
		action.Update();
		Assert.Empty(counts);
		Thread.Sleep(350);
		action.Update();
		action.Update();
		Thread.Sleep(100);
		action.Update();
		timer.Stop();
		Assert.Equal(new[] { 3, 1 }, counts);
		// About 450 ms slept in all, so the timer reads 450 to 499 and matches its nanoseconds
		// divided by a million.
		Assert.InRange(timer.Miliseconds, 450, 499);
		Assert.Equal(timer.Miliseconds, timer.Nanoseconds / 1000000);
	}

	[Fact]
	public void AMemoryPinGivesTheAddressOfItsObjectAndFreesItOnce() {
		var pin = new MemoryPin(new byte[] { 1, 2, 3 });
		// The pin gives the array's address: the byte at offset 1 is 2.
		Assert.Equal(2, Marshal.ReadByte(pin, 1));
		pin.Dispose();
		// A second Dispose is allowed; afterwards the pin converts to IntPtr.Zero.
		pin.Dispose();
		Assert.True(pin.IsDisposed);
		Assert.Equal(IntPtr.Zero, (IntPtr)pin);
	}
}
