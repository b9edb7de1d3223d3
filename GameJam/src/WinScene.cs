/*
 * Shows the winner for 240 updates, then returns to the title screen. Squirrel sets the static
 * Index before switching here. Draw uses it to pick the winner's first-stage jump sheet, building
 * a fresh sprite held at frame 20 on every draw.
 */
using System;
using SyneDor.Engine;

namespace GameJam {
  public class WinScene : Scene {
    public static GamepadIndex Index;
    public static AudioChannel BackgroundMusic;
    private int timer = 240;

    protected override void Start() {
      timer = 240;
      BackgroundMusic = AudioSystem.Play(Resources.FanFareMusic, false);
      BackgroundMusic.Play();
    }
    protected override void Stop() {
      BackgroundMusic.Stop(); 
    }
    protected override void Update() {
      // Post-decrement, so the switch fires once the count has passed zero.
      if (timer-- <= 0) {
        Scene.GotoScene(Program.TitleScene);
      }
    }
    protected override void Draw() {
      int kind = Index == GamepadIndex.One ? 0 : 1;
      //a sqirrel winning picture
      Sprite SquirrelWin = new Sprite("", Resources.SquirrelJump[kind, 0]);
      SquirrelWin.CurrentFrame = 20;

      Graphics.Clear(0xFFFFFFFF);
      Graphics.DrawImage(Resources.BackgroundWin, Vector2.Zero, new Vector2(Program.SCREEN_RES_X, Program.SCREEN_RES_Y));
      Graphics.DrawImage(SquirrelWin, new Vector2(840, 580), new Vector2(250, 250));
      Graphics.DrawText("Player " + Index + " Wins!", new Vector2(610, 680));
    }
  }
}
