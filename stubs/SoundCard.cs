/*
 * Stand-in for the sound card, which this machine does not have. It makes no sound: it prints one
 * line for each start, stop and volume change, with the asset's name, the loop flag and the volume.
 */
using System;

namespace SyneDor.Engine {
	internal static class SoundCard {
		internal static void Open() {
			Console.WriteLine("sound: output opened (silent stand-in)");
		}

		internal static void Start(string name, bool loop, float volume) {
			print("start", name, loop, volume);
		}

		internal static void Stop(string name, bool loop, float volume) {
			print("stop", name, loop, volume);
		}

		internal static void SetVolume(string name, bool loop, float volume) {
			print("volume", name, loop, volume);
		}

		private static void print(string change, string name, bool loop, float volume) {
			Console.WriteLine($"sound: {change} {name} loop={loop} volume={volume}");
		}
	}
}
