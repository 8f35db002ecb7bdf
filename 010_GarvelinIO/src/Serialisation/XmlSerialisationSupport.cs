using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.IO.Serialisation
{
    /// <summary>
    /// The static form of the XML serialisation service, logging through the program's log. A
    /// failure gives default (null) unless rethrow is set.
    /// </summary>
    public static class XmlSerialisationSupport
    {
        [NotNull]
        private static readonly IXmlSerialisationService s_service = new XmlSerialisationService(Logging.Instance);

        public static void SerialiseToFile([NotNull] object obj, string path, bool rethrow = false)
        {
            s_service.SerialiseToFile(obj, path, rethrow);
        }

        public static string SerialiseToString([NotNull] object obj, bool rethrow = false)
        {
            return s_service.SerialiseToString(obj, rethrow);
        }

        public static T DeserialiseFromFile<T>([NotNull] string path, bool rethrow = false)
        {
            return s_service.DeserialiseFromFile<T>(path, rethrow);
        }

        public static T DeserialiseFromString<T>([CanBeNull] string xml, bool rethrow = false)
        {
            return s_service.DeserialiseFromString<T>(xml, rethrow);
        }
    }
}
