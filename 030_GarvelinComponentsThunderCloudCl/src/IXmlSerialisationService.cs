using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Serialises and deserialises objects into std xml
	/// </summary>
	public interface IXmlSerialisationService
	{

		/// <summary>
		/// Serialises an object to a file.
		/// </summary>
		/// <param name="obj">The object to serialise to file.</param>
		/// <param name="path">The path of the file to save.</param>
		/// <param name="rethrow">Whether to rethrow an exception if one occurs.</param>
		void SerialiseToFile([NotNull]object obj, string path, bool rethrow=false);

		/// <summary>
		/// Serialises an xml string from an object.
		/// </summary>
		/// <param name="obj">The output object to serialise into a string form.</param>
		/// <param name="rethrow">Whether to rethrow an exception if one occurs.</param>
		/// <returns>The string representation of object as xml.</returns>
		string SerialiseToString([NotNull]object obj, bool rethrow=false);

		/// <summary>
		/// Returns a type from a file containing xml.
		/// </summary>
		/// <typeparam name="TType">The type of object to be instantiated from the string.</typeparam>
		/// <param name="path">The xml serialised file path to the type.</param>
		/// <param name="rethrow">Whether to rethrow an exception if one occurs.</param>
		/// <returns>The deserialised object from the xml in the file.</returns>
		TType DeserialiseFromFile<TType>([NotNull]string path, bool rethrow=false);

		/// <summary>
		/// Returns a type given a string containing an xmlns-less xml serialised type.
		/// </summary>
		/// <typeparam name="TType">The type of object to be instantiated from the string.</typeparam>
		/// <param name="xml">The xml string representing the object serialised.</param>
		/// <param name="rethrow">Whether to rethrow an exception if one occurs.</param>
		/// <returns>The deserialised object from the xmlstring</returns>
		TType DeserialiseFromString<TType>([CanBeNull]string xml, bool rethrow=false);
	}
}
