/*
 * Tracks up to four XInput controllers through SharpDX in a static registry keyed by slot. Each
 * engine tick, InternalUpdate drops controllers that are no longer connected and raises
 * Disconnected. It then rescans for new ones, which raises Connected, and refreshes every
 * remaining pad. Button states cycle Released, JustPressed, Pressed, JustReleased, with each Just
 * state lasting one update. Sticks are scaled to -1..1, passed through a deadzone and have Y
 * flipped; triggers are scaled to 0..1.
 */
using SharpDX.XInput;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyneDor.Engine {
	public enum GamepadIndex:uint {
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3,
	}

	/// <summary>
	/// Each value equals its XInput flag so updateState can cast a button straight back to the flag
	/// it tests.
	/// </summary>
	public enum GamepadButton {
		A = (int)GamepadButtonFlags.A,
		B = (int)GamepadButtonFlags.B,
		X = (int)GamepadButtonFlags.X,
		Y = (int)GamepadButtonFlags.Y,

		LB = (int)GamepadButtonFlags.LeftShoulder,
		RB = (int)GamepadButtonFlags.RightShoulder,

		RThumb = (int)GamepadButtonFlags.RightThumb,
		LThumb = (int)GamepadButtonFlags.LeftThumb,

		DPadDown = (int)GamepadButtonFlags.DPadDown,
		DPadRight = (int)GamepadButtonFlags.DPadRight,
		DPadUp = (int)GamepadButtonFlags.DPadUp,
		DPadLeft = (int)GamepadButtonFlags.DPadLeft,

		Start = (int)GamepadButtonFlags.Start,
		Back = (int)GamepadButtonFlags.Back,
	}

	public enum GamepadButtonState {
		Released = 0,
		JustPressed = 1,
		Pressed = 2,
		JustReleased = 3,
	}

	public class Gamepad {
		/// <summary>
		/// Raised in the constructor and lowered when InternalUpdate finds a pad disconnected.
		/// </summary>
		public static int ConnectedCount { get; private set; } = 0;
		public static event Action<Gamepad> Connected;
		public static event Action<Gamepad> Disconnected;

		private static Dictionary<GamepadIndex, Gamepad> _Gamepads = new Dictionary<GamepadIndex, Gamepad>();

		public const float Deadzone = 0.18f;

		private int _PreviousPacketNumber = 0;
		private Controller _Controller;

		public Vector2 LeftThumb { get; private set; }
		public Vector2 RightThumb { get; private set; }
		public float LeftTrigger { get; private set; }
		public float RightTrigger { get; private set; }
		/// <summary>
		/// Relies on GamepadIndex using the same numbers as the XInput user index.
		/// </summary>
		public GamepadIndex Index => (GamepadIndex) (_Controller.UserIndex);
		public GamepadButtonState this[GamepadButton button] {
			get {
				return _Buttons[button];
			}
		}
		private Dictionary<GamepadButton, GamepadButtonState> _Buttons = new Dictionary<GamepadButton, GamepadButtonState>();

		public Gamepad(Controller c) {
			_Controller = c;
			ConnectedCount++;
			// Every button gets an entry, so the indexer's lookup never misses.
			foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton))) {
				_Buttons[button] = GamepadButtonState.Released;
			}
		}

		public static IEnumerable<Gamepad> GetConnectedGamepads() {
			return _Gamepads.Values;
		}

		public static void DetectGamepads() {
			foreach(var controller in detectConnectedControllers()) {
				var index = (GamepadIndex)controller.UserIndex;
				if (!_Gamepads.ContainsKey(index)) {
					_Gamepads[index] = new Gamepad(controller);
					// Connected fires only for slots not yet in the registry, so a pad already
					// known is not announced again.
					if (Connected != null) {
						Connected.Invoke(_Gamepads[index]);
					}
				}
			}
		}

		public static bool IsGamepadConnected(GamepadIndex index) {
			return _Gamepads.ContainsKey(index);
		}

		public static Gamepad GetGamepad(GamepadIndex index) {
			if (IsGamepadConnected(index)) {
				return _Gamepads[index];
			}
			return null;
		}

		private static IEnumerable<Controller> detectConnectedControllers() {
			var indexes = new[] {
				UserIndex.One,
				UserIndex.Two,
				UserIndex.Three,
				UserIndex.Four
			};
			foreach(var index in indexes) {
				var con = new Controller(index);
				if (con.IsConnected) {
					yield return con;
				}
			}
		}

		internal static void InternalUpdate() {
			// Removals are collected first because removing from a dictionary while enumerating it
			// throws.
			List<Gamepad> toRemove = new List<Gamepad>();
			foreach(var gamepad in _Gamepads.Values) {
				if (!gamepad._Controller.IsConnected) {
					ConnectedCount--;
					if (Disconnected != null) {
						Disconnected.Invoke(gamepad);
					}
					toRemove.Add(gamepad);
				}
			}
			foreach(var gamepad in toRemove) {
				_Gamepads.Remove(gamepad.Index);
			}

			// Rescanning after removal lets a controller that came back in the same slot get a
			// fresh Gamepad with all buttons Released.
			DetectGamepads();

			foreach(var gamepad in GetConnectedGamepads()) {
				gamepad.updateState();
			}
		}

		public GamepadButtonState GetState(GamepadButton button) {
			return this[button];
		}

		private void updateState() {
			var state = _Controller.GetState();
			foreach(GamepadButton button in Enum.GetValues(typeof(GamepadButton))) {
				// Just states decay before any new packet is read, so they last exactly one update
				// even when input does not change.
				if (_Buttons[button] == GamepadButtonState.JustPressed) {
					_Buttons[button] = GamepadButtonState.Pressed;
				}
				if (_Buttons[button] == GamepadButtonState.JustReleased) {
					_Buttons[button] = GamepadButtonState.Released;
				}
			}
			// An unchanged packet number means no input changed, so axes and buttons keep their
			// values.
			if (_PreviousPacketNumber != state.PacketNumber) {
				_PreviousPacketNumber = state.PacketNumber;
				var gamepad = state.Gamepad;

				// Trigger bytes 0..255 become 0..1; 128 gives about 0.502.
				LeftTrigger = gamepad.LeftTrigger / 255.0f;
				RightTrigger = gamepad.RightTrigger / 255.0f;

				Vector2 leftThumb = Vector2.Zero;
				leftThumb.X = deadzone(gamepad.LeftThumbX / 32767.0f);
				// Y is negated so pushing the stick up gives negative Y.
				leftThumb.Y = -deadzone(gamepad.LeftThumbY / 32767.0f);

				Vector2 rightThumb = Vector2.Zero;
				rightThumb.X = deadzone(gamepad.RightThumbX / 32767.0f);
				rightThumb.Y = -deadzone(gamepad.RightThumbY / 32767.0f);

				LeftThumb = leftThumb;
				RightThumb = rightThumb;

				foreach(GamepadButton button in Enum.GetValues(typeof(GamepadButton))) {
					if (gamepad.Buttons.HasFlag((GamepadButtonFlags) button)) {
						// Only a Released button becomes JustPressed, so holding it does not
						// retrigger.
						if (_Buttons[button] == GamepadButtonState.Released) {
							_Buttons[button] = GamepadButtonState.JustPressed;
						}
					} else {
						if (_Buttons[button] == GamepadButtonState.Pressed) {
							_Buttons[button] = GamepadButtonState.JustReleased;
						}
					}
				}
			}
		}

		/// <summary>
		/// Magnitudes below Deadzone return exactly 0 (0.1 gives 0); larger values go to
		/// Calc.Between with the deadzone and 1, or their negatives, as bounds.
		/// </summary>
		private float deadzone(float x) {
			if (Calc.Abs(x) < Deadzone) {
				return 0f;
			} else if (x > 0.0f) {
				return Calc.Between(x, Deadzone, 1);
			} else {
				return -Calc.Between(x, -Deadzone, -1);
			}
		}

		public override string ToString() {
			return "XInput: " + Index;
		}
	}
}
