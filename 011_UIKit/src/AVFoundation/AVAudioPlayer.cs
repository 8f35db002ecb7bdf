using System.IO;
using System.Media;
using Foundation;

namespace AVFoundation
{
	/// <summary>
	/// A mimic of iOS AVAudioPlayer over System.Media.SoundPlayer, which plays WAV data (the
	/// desktop's sounds are the .wav files NSBundle.PathForResource gives for ".caf").
	/// </summary>
	public class AVAudioPlayer
	{
		private readonly SoundPlayer _player;

		private AVAudioPlayer(byte[] bytes)
		{
			_player = new SoundPlayer(new MemoryStream(bytes));
			_player.Load();
		}

		public static AVAudioPlayer FromData(NSData data)
		{
			return new AVAudioPlayer(data.Bytes);
		}

		/// <summary>
		/// Starts the sound and returns at once, as on iOS.
		/// </summary>
		public bool Play()
		{
			_player.Play();
			return true;
		}
	}
}
