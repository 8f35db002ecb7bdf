namespace Garvelin.Components.Common
{
    /// <summary>
    /// This class provides JSON supports.
    /// </summary>
    public interface ITalnotixJsonManager
    {
        /// <summary>
        /// Convert the JSON string to a object with given type
        /// </summary>
        /// <typeparam name="T">Return type</typeparam>
        /// <param name="value">JSON string</param>
        /// <returns>Deseriallized objects</returns>
        T DeserializeObject<T>(string value);

        /// <summary>
        /// Converts the given object to JSON string in different way for .Net and Java compatiblility
        /// </summary>
        /// <param name="obj">data for JSON serialisation</param>
        /// <returns>serialised JSON string</returns>
        string SerializeObject(object obj);

        /// <summary>
        /// Gets the given field from the json string.
        /// </summary>
        /// <param name="fieldName">The name of the field</param>
        /// <param name="json">The json</param>
        /// <returns>The field</returns>
        string GetField(string fieldName, string json);
    }
}
