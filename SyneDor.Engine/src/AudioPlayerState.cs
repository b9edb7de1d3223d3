/*
 * Lists the three playback states, with Stopped as the zero value.
 */
namespace SyneDor.Engine {
	public enum AudioPlayerState {
		Stopped = 0,
		Playing = 1,
		Paused = 2,
	}
}
