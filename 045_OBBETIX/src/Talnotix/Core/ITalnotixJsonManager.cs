/*
 * JSON serialisation contract that can also read one named field from a JSON string.
 */
namespace Talnotix.Core
{
	public interface ITalnotixJsonManager
	{
		T DeserializeObject<T>( string value );

		string SerializeObject( object obj );

		string GetField( string fieldName, string json );
	}
}
