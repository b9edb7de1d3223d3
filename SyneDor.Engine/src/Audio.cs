/*
 * Reads an audio asset fully into memory, then plays it through channels that report each start,
 * stop and volume change to SoundCard. AudioSystem.Play only creates a channel. AudioChannel.Play
 * lists the channel in the shared Channels and starts it, and InternalUpdate later drops channels
 * whose State is Stopped.
 */
using System.Collections.Generic;
using System.IO;

namespace SyneDor.Engine {
	public class AudioData {
		public string Name { get; private set; }
		internal byte[] Bytes { get; private set; }

		public AudioData(AssetStream stream) {
			// The asset stream is disposed here, so the caller must not use it afterwards.
			using (stream) {
				var bytes = new MemoryStream();
				stream.CopyTo(bytes);
				Bytes = bytes.ToArray();
				Name = stream.Name;
			}
		}
	}

	public class AudioChannel {
		internal AudioData Data { get; private set; }
		internal bool Loop { get; private set; }
		internal float Volume { get; private set; } = 1f;
		public AudioPlayerState State { get; private set; } = AudioPlayerState.Stopped;

		internal AudioChannel(AudioData data, bool loop) {
			Data = data;
			Loop = loop;
		}

		/// <summary>
		/// Starts from the beginning, also when already playing.
		/// </summary>
		public void Play() {
			State = AudioPlayerState.Playing;
			AudioSystem.Start(this);
		}

		public void Stop() {
			if (State != AudioPlayerState.Stopped) {
				State = AudioPlayerState.Stopped;
				SoundCard.Stop(Data.Name, Loop, Volume);
			}
		}

		public void SetVolume(float volume) {
			// The volume is sent even while the channel is stopped, and it is kept for the next
			// start.
			Volume = volume;
			SoundCard.SetVolume(Data.Name, Loop, Volume);
		}
	}

	public static class AudioSystem {
		internal static List<AudioChannel> Channels = new List<AudioChannel>();

		/// <summary>
		/// A new channel for the data, not yet playing.
		/// </summary>
		public static AudioChannel Play(AudioData data, bool loop) {
			return new AudioChannel(data, loop);
		}

		public static void SetupAudioSystem() {
			SoundCard.Open();
		}

		internal static void Start(AudioChannel channel) {
			// Contains keeps a replayed channel from being listed twice.
			if (!Channels.Contains(channel)) {
				Channels.Add(channel);
			}
			SoundCard.Start(channel.Data.Name, channel.Loop, channel.Volume);
		}

		/// <summary>
		/// Forgets the channels that have stopped.
		/// </summary>
		internal static void InternalUpdate() {
			Channels.RemoveAll(c => c.State == AudioPlayerState.Stopped);
		}
	}
}
