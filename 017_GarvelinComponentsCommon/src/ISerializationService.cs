namespace Garvelin.Components.Common
{
	/// <summary>
	/// Turns objects into strings and turns strings back into a requested type TResult.
	/// </summary>
	public interface ISerializationService
	{
		string SerializeObject(object source);

		TResult DeserializeObject<TResult>(string source);
	}
}
