/*
 * Holds the two shared defaults instances, user and machine, each created and loaded from disk
 * when the class is first used.
 */
using Foundation;

namespace Foundation
{
	/// <summary>
	/// ns user defaults.
	/// </summary>
	public class NSUserDefaults
	{
		public static readonly NSDefaults StandardUserDefaults = new UserDefaults();
        public static readonly NSDefaults MachineDefaults = new MachineDefaults();   
    }
}
