/*
 * Waits until both gamepads have pressed Start, then moves to the main game, with music running
 * for the scene's lifetime. Each ready flag latches once set and is cleared only when the scene
 * starts again, so players may press in either order. A pad disconnected after pressing Start
 * stays ready.
 */
using SyneDor.Engine;

namespace GameJam {
  public class TitleScene : Scene {
    private bool playerOneReady, playerTwoReady;
    public static AudioChannel BackgroundMusic;

    protected override void Start() {
      playerOneReady = playerTwoReady = false;
      BackgroundMusic = AudioSystem.Play(Resources.LightMusic, true);
      BackgroundMusic.Play();
    }
    protected override void Stop() {
      BackgroundMusic.Stop();
    }
    protected override void Update() {
      //Player one is ready when the press start
      if (Gamepad.IsGamepadConnected(GamepadIndex.One)) {
        if (Gamepad.GetGamepad(GamepadIndex.One)[GamepadButton.Start] == GamepadButtonState.Pressed) {
          playerOneReady = true;
        }
      }
      //Player two is ready when the press start
      if (Gamepad.IsGamepadConnected(GamepadIndex.Two)) {
        if (Gamepad.GetGamepad(GamepadIndex.Two)[GamepadButton.Start] == GamepadButtonState.Pressed) {
          playerTwoReady = true;
        }
      }
      //when both are ready, start game.
      if (playerOneReady && playerTwoReady) {
        Scene.GotoScene(Program.MainScene); 
      }
    }
    protected override void Draw() {
      //Back ground.
      Graphics.Clear(0xFFFFFFFF); //white background
      Graphics.DrawImage(Resources.BackgroundTitle, Vector2.Zero, new Vector2(Program.SCREEN_RES_X, Program.SCREEN_RES_Y));

      //Tells players to connect their gamepads
      Graphics.DrawText("Connect two xbox controllers and press start to begin.", new Vector2(360, 680));

      //ready status
      Graphics.DrawText("Player One: " + (playerOneReady ? "Ready" : "Waiting"), new Vector2(310, 725));
      Graphics.DrawText("Player Two: " + (playerTwoReady ? "Ready" : "Waiting"), new Vector2(910, 725));
    }
  }
}
