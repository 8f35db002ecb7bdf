namespace Garvelin.Core
{
	/// <summary>
	/// One pitch map of the situational data, as held in <see cref="PitchMapList"/>. Nothing in the
	/// program reads or writes its content, so it carries no fields of its own.
	/// </summary>
	public class PitchMap
	{
	}
}
