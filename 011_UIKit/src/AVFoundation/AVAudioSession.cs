using Foundation;

namespace AVFoundation
{
	/// <summary>
	/// A mimic of iOS AVAudioSession. The desktop has no audio session: setting the category changes
	/// nothing in how sounds play.
	/// </summary>
	public class AVAudioSession
	{
		private static readonly AVAudioSession _sharedInstance = new AVAudioSession();

		public static AVAudioSession SharedInstance()
		{
			return _sharedInstance;
		}

		public NSError SetCategory(AVAudioSessionCategory category)
		{
			return null;
		}
	}
}
