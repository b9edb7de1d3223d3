/*
 * Stand-in for SharpDX.XInput, which talks to Windows' gamepad driver. The pads are lines of a text
 * file, named by the environment variable XINPUT_PADS, else pads.txt in the working folder. Each
 * line is one connected pad: its index (One to Four), the buttons held by their flag names, and any
 * of LX=, LY=, RX=, RY= (-32768 to 32767) and LT=, RT= (0 to 255), e.g. "One Start A LX=32767".
 * A pad with no line is not connected; '#' starts a comment. The file is read afresh at every call,
 * and a pad's PacketNumber changes whenever its line changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SharpDX.XInput {
	public enum UserIndex {
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3,
	}

	[Flags]
	public enum GamepadButtonFlags {
		DPadUp = 0x1,
		DPadDown = 0x2,
		DPadLeft = 0x4,
		DPadRight = 0x8,
		Start = 0x10,
		Back = 0x20,
		LeftThumb = 0x40,
		RightThumb = 0x80,
		LeftShoulder = 0x100,
		RightShoulder = 0x200,
		A = 0x1000,
		B = 0x2000,
		X = 0x4000,
		Y = 0x8000,
	}

	public struct Gamepad {
		public GamepadButtonFlags Buttons;
		public byte LeftTrigger;
		public byte RightTrigger;
		public short LeftThumbX;
		public short LeftThumbY;
		public short RightThumbX;
		public short RightThumbY;
	}

	public struct State {
		public int PacketNumber;
		public Gamepad Gamepad;
	}

	public class Controller {
		private static Dictionary<UserIndex, string> lastLines = new Dictionary<UserIndex, string>();
		private static Dictionary<UserIndex, int> packetNumbers = new Dictionary<UserIndex, int>();

		public UserIndex UserIndex { get; private set; }
		public bool IsConnected => readLine() != null;

		public Controller(UserIndex userIndex) {
			UserIndex = userIndex;
		}

		public State GetState() {
			var line = readLine() ?? "";
			string last;
			if (!lastLines.TryGetValue(UserIndex, out last) || last != line) {
				lastLines[UserIndex] = line;
				packetNumbers[UserIndex] = (packetNumbers.ContainsKey(UserIndex) ? packetNumbers[UserIndex] : 0) + 1;
			}
			var state = new State { PacketNumber = packetNumbers[UserIndex] };
			foreach (var word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)) {
				var parts = word.Split('=');
				switch (parts[0]) {
					case "LX": state.Gamepad.LeftThumbX = short.Parse(parts[1]); break;
					case "LY": state.Gamepad.LeftThumbY = short.Parse(parts[1]); break;
					case "RX": state.Gamepad.RightThumbX = short.Parse(parts[1]); break;
					case "RY": state.Gamepad.RightThumbY = short.Parse(parts[1]); break;
					case "LT": state.Gamepad.LeftTrigger = byte.Parse(parts[1]); break;
					case "RT": state.Gamepad.RightTrigger = byte.Parse(parts[1]); break;
					default: state.Gamepad.Buttons |= (GamepadButtonFlags)Enum.Parse(typeof(GamepadButtonFlags), word); break;
				}
			}
			return state;
		}

		/// <summary>
		/// This pad's line of the file without its comment, or null when it has none.
		/// </summary>
		private string readLine() {
			var path = Environment.GetEnvironmentVariable("XINPUT_PADS") ?? "pads.txt";
			if (!File.Exists(path)) {
				return null;
			}
			foreach (var line in File.ReadAllLines(path)) {
				var words = line.Split('#')[0].Trim();
				if (words.Split(' ', '\t')[0] == UserIndex.ToString()) {
					return words;
				}
			}
			return null;
		}
	}
}
