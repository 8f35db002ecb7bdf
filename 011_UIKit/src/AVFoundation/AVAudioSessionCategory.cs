namespace AVFoundation
{
	/// <summary>
	/// A mimic of iOS AVAudioSessionCategory, with the member callers use.
	/// </summary>
	public enum AVAudioSessionCategory
	{
		Ambient
	}
}
