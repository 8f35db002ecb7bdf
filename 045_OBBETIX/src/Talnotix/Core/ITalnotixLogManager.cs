/*
 * Log levels from Debug to Error, and a sink that takes a level and a message.
 */
namespace Talnotix.Core
{
	public enum TalnotixLogLevel
	{
		Debug,
		Info,
		Warn,
		Error
	}

	public interface ITalnotixLogManager
	{
		void Log( TalnotixLogLevel level, string msg );
	}
}
