using Foundation;

namespace AVFoundation
{
	/// <summary>
	/// A mimic of iOS AVAudioSession. The desktop has no audio session: the category is kept and
	/// changes nothing in how sounds play.
	/// </summary>
	public class AVAudioSession
	{
		private static readonly AVAudioSession _sharedInstance = new AVAudioSession();

		public static AVAudioSession SharedInstance()
		{
			return _sharedInstance;
		}

		public AVAudioSessionCategory Category { get; private set; }

		public NSError SetCategory(AVAudioSessionCategory category)
		{
			Category = category;
			return null;
		}
	}
}
