/*
 * xUnit tests that run the game and check its screens, controls and rules through pixels, ink
 * counts and object state. Most tests start a match with Play.Match, set pad lines in the
 * SharpDX.XInput line format with Play.Pads, advance with Play.Step, and then read the squirrels,
 * stage, scenes and music. The colour constants are ARGB values compared with single screen
 * pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GameJam;
using SyneDor.Engine;
using Xunit;

public class GameTests {
	const uint TitleColour = 0xFFC8F0C8, HeartColour = 0xFFE61E3C, PlayerOneColour = 0xFFC87828, BarColour = 0xFF0099FF;

	[Fact]
	public void StartLoadsEveryAssetShowsTheTitleAndPlaysTheLightMusic() {
		Play.Pads();
		int turns = 0;
		System.Drawing.Bitmap shown = null;
		AudioPlayerState music = AudioPlayerState.Stopped;
		Play.Run(Play.Main, () => {
			// On the fourth turn the callback copies the screen and notes the title music's state
			// before closing.
			if (++turns == 4) {
				shown = (System.Drawing.Bitmap)Graphics.Screen.Bitmap.Clone();
				music = TitleScene.BackgroundMusic.State;
				Play.Close();
			}
		});
		// Every non-constant static field of Resources must be loaded by the time the title shows.
		Assert.All(typeof(Resources).GetFields().Where(f => !f.IsLiteral), f => Assert.NotNull(f.GetValue(null)));
		Assert.Same(Program.TitleScene, Scene.CurrentScene);
		Assert.Same(Resources.LightMusic, TitleScene.BackgroundMusic.Data);
		Assert.Equal(AudioPlayerState.Playing, music);
		Assert.Equal(TitleColour, shown.Pixel(100, 100));
		// Ink in a wide band and in two areas, at x 310 and x 910, shows the title's text was
		// drawn.
		Assert.True(shown.Ink(360, 680, 800, 40) > 500);
		Assert.True(shown.Ink(310, 725, 300, 40) > 200);
		Assert.True(shown.Ink(910, 725, 300, 40) > 200);
	}

	[Fact]
	public void EachPadPressingStartIsReadyInEitherOrderThenTheMatchStarts() {
		Play.Started();
		Play.Pads("One", "Two");
		Scene.GotoScene(Program.TitleScene);
		Play.Step();
		// Each player's area is measured before anyone presses Start, to compare with later.
		int waitingOne = Play.Screen.Ink(310, 725, 300, 40), waitingTwo = Play.Screen.Ink(910, 725, 300, 40);
		// Pad Two holds Start for two steps and releases. Two's area changes and One's does not,
		// and the title stays because one ready player is not enough.
		Play.Pads("One", "Two Start");
		Play.Step(2);
		Play.Pads("One", "Two");
		Play.Step(3);
		Assert.Equal(waitingOne, Play.Screen.Ink(310, 725, 300, 40));
		Assert.NotEqual(waitingTwo, Play.Screen.Ink(910, 725, 300, 40));
		Assert.Same(Program.TitleScene, Scene.CurrentScene);
		// After One also presses Start, the match begins within three steps although Two has
		// released, so readiness is kept.
		Play.Pads("One Start", "Two");
		Play.Step(3);
		Assert.Same(Program.MainScene, Scene.CurrentScene);
	}

	[Fact]
	public void AMatchBuildsOneOfTheLevelsWithTheSquirrelsAtTheirMarkers() {
		Play.Started();
		Play.Pads("One", "Two");
		var levels = new HashSet<string>();
		// Twelve matches are built from the title. Each tile grid is joined into one string, and
		// more than one distinct string must turn up, so the levels vary between matches.
		for (int i = 0; i < 12; i++) {
			Scene.GotoScene(Program.TitleScene);
			Play.Step();
			Scene.GotoScene(Program.MainScene);
			Play.Step();
			var stage = MainScene.Stage;
			levels.Add(string.Concat(stage.tiles.Cast<int>()));
			var squirrels = Program.MainScene.Find<Squirrel>().ToArray();
			// The first Squirrel found stands at P1Spawn's X and the second at P2Spawn's X.
			Assert.Equal(stage.P1Spawn.X, squirrels[0].Position.X);
			Assert.Equal(stage.P2Spawn.X, squirrels[1].Position.X);
			Assert.Contains(stage.P1Spawn, stage.Spawns);
			Assert.True(stage.Spawns.Count >= 4 && stage.OrbSpawns.Count >= 2);
			// The cell at column 0, row 14 is ground in every level.
			Assert.Equal(Stage.TILE_GROUND, stage.tiles[0, 14]);
		}
		Assert.True(levels.Count > 1);
		Assert.Same(Resources.LightMusic, MainScene.BackgroundMusic.Data);
		Assert.Equal(AudioPlayerState.Playing, MainScene.BackgroundMusic.State);
	}

	[Fact]
	public void BoxesOverlapWithADepthThatTakesTheFirstOut() {
		var a = new BoundingBox(new Vector2(50, 50), new Vector2(20), null);
		Vector2 depth;
		// a spans 40 to 60 on both axes; b spans 55 to 75 and 52 to 72. Since a's centre is
		// smaller on each axis, depth is 60 - 55 = 5 and 60 - 52 = 8.
		Assert.True(BoundingBox.Intersect(a, new BoundingBox(new Vector2(65, 62), new Vector2(20), null), out depth));
		Assert.Equal(new Vector2(5, 8), depth);
		// b spans 30 to 50 and 35 to 55 with its centre below a's on both axes, so depth is 40 -
		// 50 = -10 and 40 - 55 = -15.
		Assert.True(BoundingBox.Intersect(a, new BoundingBox(new Vector2(40, 45), new Vector2(20), null), out depth));
		Assert.Equal(new Vector2(-10, -15), depth);
		// b starts at 60, exactly where a ends; touching gives zero depth, so there is no hit.
		Assert.False(BoundingBox.Intersect(a, new BoundingBox(new Vector2(70, 50), new Vector2(20), null), out depth));
	}

	[Fact]
	public void TheLeftThumbWalksUpToTheSpeedLimitAndSlowsDownAndWallsStopIt() {
		var one = Play.Match()[0];
		float floor = one.Position.Y;
		Assert.InRange(floor, 810, 820);
		Play.Pads("One LX=5000", "Two");
		// LX=5000 lies inside the deadzone, so five steps leave the squirrel at x 300.
		Play.Step(5);
		Assert.Equal(300, one.Position.X);
		Play.Pads("One LX=32767", "Two");
		Play.Step(10);
		// Full tilt caps the speed at 19, and the squirrel stays on the floor.
		Assert.Equal(19, one.Velocity.X);
		Assert.Equal(floor, one.Position.Y);
		Play.Pads("One", "Two");
		Play.Step();
		// One step with the stick released halves the speed, from 19 to 9.5.
		Assert.Equal(9.5f, one.Velocity.X);
		Play.Pads("One LX=-32767", "Two");
		Play.Step(40);
		// After 40 steps pushing left, the wall stops it: its centre is at least half its width
		// past x 60 and no further than x 90.
		Assert.InRange(one.Position.X, 60 + one.BoundingSize.X / 2, 90);
	}

	[Fact]
	public void CeilingsStopASquirrelAndItTakesOffAtALedgeAndLands() {
		var one = Play.Match()[0];
		float floor = one.Position.Y;
		// Ground in row 12, columns 3 to 7, forms a ceiling, so the jump peaks no higher than y
		// 750.
		for (int x = 3; x < 8; x++)
			MainScene.Stage.tiles[x, 12] = Stage.TILE_GROUND;
		Play.Pads("One A", "Two");
		float top = floor;
		for (int i = 0; i < 10; i++, Play.Step())
			top = Math.Min(top, one.Position.Y);
		Assert.InRange(top, 750, floor);
		Play.Pads("One", "Two");
		// Placed at (250, 650), it falls for ten steps and comes to rest between y 690 and 700;
		// walking right, it drops back to the floor.
		one.Position = new Vector2(250, 650);
		Play.Step(10);
		Assert.InRange(one.Position.Y, 690, 700);
		Play.Pads("One LX=32767", "Two");
		Play.Step(30);
		Assert.Equal(floor, one.Position.Y);
	}

	[Fact]
	public void AJumpsWithItsSoundAndLessHighAtEachSize() {
		var one = Play.Match()[0];
		float floor = one.Position.Y;
		var heights = new List<float>();
		// For sizes 0, 1 and 2 the test holds A for two steps, checks the jump sound, and records
		// the highest point over 30 steps. Each size must jump lower than the one before and still
		// more than 100.
		for (int size = 0; size < 3; size++) {
			one.SquirrelEvolution = size;
			Play.Pads("One A", "Two");
			Play.Step(2);
			Assert.Equal(AudioPlayerState.Playing, Resources.JumpSFX.State);
			Play.Pads("One", "Two");
			float top = floor;
			for (int i = 0; i < 30; i++, Play.Step())
				top = Math.Min(top, one.Position.Y);
			heights.Add(floor - top);
		}
		Assert.True(heights[0] > heights[1] && heights[1] > heights[2] && heights[2] > 100);
	}

	/// <summary>
	/// Holds X with LX=6000 for up to six steps, until the target is hurt, and returns how many
	/// steps that took.
	/// </summary>
	static int Swipe(Squirrel target) {
		Play.Pads("One X LX=6000", "Two");
		int i = 0;
		for (; i < 6 && !target.IsHurt; i++)
			Play.Step();
		Play.Pads("One", "Two");
		return i;
	}

	[Fact]
	public void ASwipeKnocksBackAndHurtsByTheAttackersSizeAndAKillRespawns() {
		var squirrels = Play.Match();
		Squirrel one = squirrels[0], two = squirrels[1];
		two.Position = new Vector2(380, one.Position.Y);
		Swipe(two);
		Assert.Equal(2, two.SquirrelLifePoints);
		Assert.True(two.Velocity.X > 0);
		Assert.Equal(AudioPlayerState.Playing, Resources.HitSFX.State);
		// While hurt, the target takes no more damage: TakeDamage returns false and its life stays
		// 2.
		Assert.False(two.TakeDamage(one, 3));
		Assert.Equal(2, two.SquirrelLifePoints);
		Play.Step(31);
		Assert.False(two.IsHurt);
		// At size 2, one hits on the third step and kills a target on 2 life points. The target
		// respawns at a spawn with 3 life points and 67 of its 90 EXP; one gains 50 EXP and one
		// UberKill.
		one.SquirrelEvolution = 2;
		two.SquirrelEXP = 90;
		two.Position = new Vector2(one.Position.X + 30, one.Position.Y);
		Assert.Equal(3, Swipe(two));
		Assert.Equal(3, two.SquirrelLifePoints);
		Assert.Contains(two.Position, MainScene.Stage.Spawns);
		Assert.Equal(67, two.SquirrelEXP);
		Assert.Equal(50, one.SquirrelEXP);
		Assert.Equal(1, one.UberKill);
	}

	[Fact]
	public void OrbsAppearEveryFiveSecondsGiveExperienceOnceAndVanish() {
		var one = Play.Match()[0];
		// Sleeping past five seconds lets two orbs appear at the next step, at distinct orb
		// spawns.
		Thread.Sleep(5100);
		Play.Step();
		var orbs = Program.MainScene.Find<Orb>().ToArray();
		Assert.Equal(2, orbs.Length);
		Assert.NotEqual(orbs[0].Position, orbs[1].Position);
		Assert.All(orbs, o => Assert.Contains(o.Position, MainScene.Stage.OrbSpawns));
		// Moved onto the first orb and held still, player one gains 15 EXP within three steps, and
		// that orb is gone.
		one.Position = orbs[0].Position;
		one.Velocity = Vector2.Zero;
		Play.Step(3);
		Assert.Equal(15, one.SquirrelEXP);
		Assert.DoesNotContain(orbs[0], Program.MainScene.Find<Orb>());
		// The untouched orb vanishes within 88 more steps.
		Play.Step(88);
		Assert.DoesNotContain(orbs[1], Program.MainScene.Find<Orb>());
	}

	[Fact]
	public void ExperienceAtTheLimitGrowsASquirrelAndRaisesTheMusicNeverBack() {
		var one = Play.Match()[0];
		var size = one.BoundingSize;
		// At 150 EXP the squirrel grows to size 1, its box widens, and the medium track plays.
		one.SquirrelEXP = 150;
		Play.Step();
		Assert.Equal(1, one.SquirrelEvolution);
		Assert.True(one.BoundingSize.X > size.X);
		Assert.Same(Resources.MediumMusic, MainScene.BackgroundMusic.Data);
		// At 224 a Poof appears but the size stays 1; 225 reaches size 2.
		one.SquirrelEXP = 224;
		Play.Step();
		Assert.NotEmpty(Program.MainScene.Find<Poof>());
		Assert.Equal(1, one.SquirrelEvolution);
		one.SquirrelEXP = 225;
		Play.Step();
		Assert.Equal(2, one.SquirrelEvolution);
		// ChangeBGM(0) after size 2 still leaves the heavy track playing.
		MainScene.ChangeBGM(0);
		Assert.Same(Resources.HeavyMusic, MainScene.BackgroundMusic.Data);
		Assert.Equal(AudioPlayerState.Playing, MainScene.BackgroundMusic.State);
		Play.Step(30);
		Play.Pads("One LX=32767", "Two");
		Play.Step(10);
		// At size 2 the top speed is 19 - 2.77 * 2, about 13.46.
		Assert.Equal(19 - 2.77f * 2, one.Velocity.X, 3);
	}

	[Fact]
	public void TheHudShowsEachPlayersHeartsAndExperienceAndFlickersAtTheLargestSize() {
		var squirrels = Play.Match();
		squirrels[0].SquirrelEXP = 75;
		squirrels[1].SquirrelLifePoints = 2;
		squirrels[1].SquirrelEvolution = 2;
		var colours = new HashSet<uint>();
		// Pixel (1550, 90) takes more than one colour over ten steps, showing player two's flicker
		// at size 2.
		for (int i = 0; i < 10; i++, Play.Step())
			colours.Add(Play.Screen.Pixel(1550, 90));
		var screen = Play.Screen;
		// Player one's three hearts sit at x 100, 150 and 200. Player two's run leftward from
		// 1505, and at 1405 the sky shows because two has 2 life points.
		Assert.Equal(new[] { HeartColour, HeartColour, HeartColour }, new[] { 100, 150, 200 }.Select(x => screen.Pixel(x, 40)));
		Assert.Equal(new[] { HeartColour, HeartColour, MainScene.C_SKY.ARGB }, new[] { 1505, 1455, 1405 }.Select(x => screen.Pixel(x, 40)));
		// At 75 EXP, player one's bar is coloured at x 130 and the sky shows at x 136.
		Assert.Equal(BarColour, screen.Pixel(130, 90));
		Assert.Equal(MainScene.C_SKY.ARGB, screen.Pixel(136, 90));
		Assert.True(colours.Count > 1);
	}

	[Fact]
	public void ASecondKillAtTheLargestSizeWinsThenTheTitleReturns() {
		var squirrels = Play.Match();
		Squirrel one = squirrels[0], two = squirrels[1];
		// Player one, at size 2 with one UberKill already, kills two on its last life point and
		// wins within three steps.
		one.SquirrelEvolution = 2;
		one.UberKill = 1;
		two.SquirrelLifePoints = 1;
		two.Position = new Vector2(360, one.Position.Y);
		Swipe(two);
		for (int i = 0; i < 3 && Scene.CurrentScene != Program.WinScene; i++)
			Play.Step();
		Assert.Same(Program.WinScene, Scene.CurrentScene);
		Assert.Equal(GamepadIndex.One, WinScene.Index);
		Assert.Same(Resources.FanFareMusic, WinScene.BackgroundMusic.Data);
		Assert.Equal(AudioPlayerState.Playing, WinScene.BackgroundMusic.State);
		Assert.True(Play.Screen.Ink(610, 680, 200, 40) > 300);
		Assert.Equal(PlayerOneColour, Play.Screen.Pixel(1000, 800));
		// The win screen lasts at least 239 more steps and gives way to the title within two more.
		Play.Step(239);
		Assert.Same(Program.WinScene, Scene.CurrentScene);
		Play.Step(2);
		Assert.Same(Program.TitleScene, Scene.CurrentScene);
	}

	[Fact]
	public void ClosingTheWindowAsksNoPlaysOnAndYesEnds() {
		int turns = 0;
		float closedAt = 0, playedOn = 0;
		Play.Run(Play.Main, () => {
			// At turn 3, closing is answered No and Game.Time is noted. At turn 8, more than 100
			// units of game time must have passed before Yes closes every window.
			if (++turns == 3) {
				Play.Close("No");
				closedAt = Game.Time;
			} else if (turns == 8) {
				playedOn = Game.Time - closedAt;
				Play.Close("Yes");
			}
		});
		Assert.True(playedOn > 100);
		Assert.Empty(Application.OpenForms);
	}
}
