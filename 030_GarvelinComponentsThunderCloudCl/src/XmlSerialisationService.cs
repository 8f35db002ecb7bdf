/*
 * Wraps XmlSerializer to read and write objects as XML files or strings, building a serializer for
 * the requested or runtime type on each call. Except for I/O errors when opening a file to read,
 * failures are logged together with each nested inner exception through the injected logger. The
 * method then either rethrows when rethrow is true or returns a fallback: default for reads, null
 * for SerialiseToString and nothing for SerialiseToFile.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class XmlSerialisationService : IXmlSerialisationService
    {
        private readonly ITalnotixLogManager _logger;

        public XmlSerialisationService(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Deserialise and return an instance of TType from the XML document found at the given path.
        ///
        /// If an error occurs, or the file does not exist, the default value for TType is returned.
        /// </summary>
        public TType DeserialiseFromFile<TType>([NotNull] string path, bool rethrow = false)
        {
            try
            {
                // ReadWrite sharing lets the file be opened while another handle is writing it. A
                // missing file or directory raises an IOException subtype, which the outer catch
                // handles.
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var serialiser = new XmlSerializer(typeof(TType));

                    try
                    {
                        return (TType)serialiser.Deserialize(fileStream);
                    }
                    catch (Exception ex)
                    {
                        // Deserialize reports bad XML as an InvalidOperationException whose inner
                        // exceptions carry the detail, hence the loop below.
                        _logger.LogError<XmlSerialisationService>($"failed to deserialise {typeof(TType)}", ex);
                        _logger.LogError<XmlSerialisationService>("Offending file path: " + path, null);

                        for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                        {
                            _logger.LogError<XmlSerialisationService>("Inner exception", inner);
                        }

                        if (rethrow)
                        {
                            // throw; keeps the original stack trace.
                            throw;
                        }
                        else
                        {
                            return default; // null or 0
                        }
                    }
                }
            }
            catch (IOException)
            {
                // I/O failures, including a missing file, return default without logging, even
                // when rethrow is true.
                return default;
            }
        }

        /// <summary>
        /// Deserialise and return an instance of TType from the given XML string.
        ///
        /// If an error occurs, or the string is null or empty, the default value for TType is returned.
        /// </summary>
        public TType DeserialiseFromString<TType>([CanBeNull] string xml, bool rethrow = false)
        {
            // Only null is short-circuited. An empty string goes through Deserialize, fails, is
            // logged and returns default.
            if (xml == null)
            {
                return default;
            }

            try
            {
                using (var reader = new StringReader(xml))
                {
                    var serialiser = new XmlSerializer(typeof(TType));
                    return (TType)serialiser.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError<XmlSerialisationService>($"failed deserialise {typeof(TType)}", ex);

                // Logs at most the first 60 characters: a 200-character document logs 60, and a
                // 20-character one logs all 20.
                _logger.LogError<XmlSerialisationService>("Offending XML begins: " + xml.Substring(0, Math.Min(60, xml.Length)), null);

                for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                {
                    _logger.LogError<XmlSerialisationService>("Inner exception", inner);
                }

                if (rethrow)
                {
                    throw;
                }
                else
                {
                    return default;
                }
            }
        }

        /// <summary>
        /// Serialise the given object instance to the given path.
        /// If the destination file path does not already exist, it will be created.
        /// If the destination file path does already exist, it will be overwritten.
        /// </summary>
        public void SerialiseToFile([NotNull] object obj, string path, bool rethrow = false)
        {
            try
            {
                // GetDirectoryName is empty for a bare file name, which means the current
                // directory, so nothing is created.
                var directoryPath = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // FileMode.Create truncates an existing file before writing.
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    // Uses the runtime type of obj, so a derived instance serialises with its own
                    // members and root.
                    var serialiser = new XmlSerializer(obj.GetType());
                    serialiser.Serialize(fileStream, obj);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError<XmlSerialisationService>($"Failed to serialise to file type={obj.GetType()}\n path={path}", ex);

                for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                {
                    _logger.LogError<XmlSerialisationService>("Inner exception", inner);
                }

                // Without rethrow the failure is only logged, and the caller gets no signal.
                if (rethrow)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Return a string containing the XML serialisation of the given object instance.
        /// </summary>
        public string SerialiseToString([NotNull] object obj, bool rethrow = false)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    var serialiser = new XmlSerializer(obj.GetType());
                    serialiser.Serialize(stream, obj);

                    // Serialize leaves the position at the end, so the stream is rewound and the
                    // whole content is read back from offset 0.
                    stream.Seek(0, SeekOrigin.Begin);

                    int start = (int)stream.Position;
                    int length = (int)(stream.Length - stream.Position);

                    if (start < 0 || length < 0 || start + length > stream.Length)
                    {
                        throw new IndexOutOfRangeException($"Start: {start}; Length: {length}; StreamLength: {stream.Length}");
                    }

                    byte[] byteArray = new byte[length];
                    stream.Seek(start, SeekOrigin.Begin);
                    stream.Read(byteArray, 0, length);

                    // The bytes are decoded as UTF-8.
                    return Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError<XmlSerialisationService>($"failed to serialise to string type={obj.GetType()}", ex);

                for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                {
                    // Inner exceptions here are logged at information level, unlike the error
                    // level used by the other methods.
                    _logger.LogInformation<XmlSerialisationService>("Inner exception", inner);
                }

                if (rethrow)
                {
                    throw;
                }
                else
                {
                    // Failure is signalled to the caller by null rather than by default.
                    return null;
                }
            }
        }
    }
}
