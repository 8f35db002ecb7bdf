/*
 * Reads and writes objects as XML through XmlSerializer, to and from files and strings, logging
 * each failure together with every nested inner exception. The rethrow flag chooses between
 * propagating the error and returning a default value, default(TType) or null, so callers that
 * leave it false must check for that default.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Talnotix.Core;
using OBBETIX.Standard.RESTServices.Extensions;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Simple XML serialisation service
	/// </summary>
	public class XmlSerialisationService : IXmlSerialisationService
	{
		#region Class Members

		private readonly ITalnotixLogManager _logger;

		#endregion

		#region Constructor

		public XmlSerialisationService(ITalnotixLogManager logger)
		{
			_logger = logger;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The file is opened with FileShare.ReadWrite so other processes holding it open for
		/// writing do not block the read. An IOException, such as a missing file, returns default
		/// even when rethrow is true, because only the inner catch consults the flag.
		/// </summary>
		public TType DeserialiseFromFile<TType>([NotNull] string path, bool rethrow = false)
		{
			try
			{
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					var s = new XmlSerializer(typeof(TType));

					try
					{
						return (TType)s.Deserialize(stream);
					}
					catch (Exception ex)
					{
						_logger.LogError<XmlSerialisationService>(string.Format("failed to deserialise {0}", typeof(TType)), ex);
						_logger.LogError<XmlSerialisationService>("Offending file path: " + path, null);

						// Walks the whole inner-exception chain, since serializer errors usually
						// hold the actual cause one or more levels down.
						var e = ex.InnerException;
						while (e != null)
						{
							_logger.LogError<XmlSerialisationService>("Inner exception", e);
							e = e.InnerException;
						}

						if (rethrow)
							throw;

						return default(TType);
					}
				}
			}
			catch (IOException)
			{
				return default(TType);
			}
		}

		/// <summary>
		/// A null input returns default without logging anything.
		/// </summary>
		public TType DeserialiseFromString<TType>([CanBeNull] string xml, bool rethrow = false)
		{
			if (xml == null)
				return default(TType);

			try
			{
				using (var reader = new StringReader(xml))
				{
					var s = new XmlSerializer(typeof(TType));
					return (TType)s.Deserialize(reader);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError<XmlSerialisationService>(string.Format("failed deserialise {0}", typeof(TType)), ex);
				// Logs at most the first 60 characters, so a 200-character string logs characters
				// 0 to 59 and a 10-character string logs all of it.
				_logger.LogError<XmlSerialisationService>("Offending XML begins: " + xml.Substring(0, Math.Min(60, xml.Length)), null);

				var e = ex.InnerException;
				while (e != null)
				{
					_logger.LogError<XmlSerialisationService>("Inner exception", e);
					e = e.InnerException;
				}

				if (rethrow)
					throw;

				return default(TType);
			}
		}

		/// <summary>
		/// Creates missing parent folders first; a bare file name has an empty directory part and
		/// skips that step. FileMode.Create replaces the contents of any existing file.
		/// </summary>
		public void SerialiseToFile([NotNull] object obj, string path, bool rethrow = false)
		{
			try
			{
				// Make sure that the directory in which to store the file exists
				var dirName = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
					Directory.CreateDirectory(dirName);

				// First create the file
				using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					var xmlSerializer = new XmlSerializer(obj.GetType());
					xmlSerializer.Serialize(stream, obj);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError<XmlSerialisationService>(string.Format("Failed to serialise to file type={0}\n path={1}", obj.GetType(), path), ex);

				var e = ex.InnerException;
				while (e != null)
				{
					_logger.LogError<XmlSerialisationService>("Inner exception", e);
					e = e.InnerException;
				}

				if (rethrow)
					throw;
			}
		}

		/// <summary>
		/// Serialises into memory, rewinds and decodes the bytes as UTF-8; after the rewind the
		/// offset is 0 and the length is the full stream, so the whole buffer is copied out.
		/// </summary>
		public string SerialiseToString([NotNull] object obj, bool rethrow = false)
		{
			try
			{
				using (var stream = new MemoryStream())
				{
					var serialiser = new XmlSerializer(obj.GetType());
					serialiser.Serialize(stream, obj);

					stream.Seek(0, SeekOrigin.Begin);

					var offset = (uint)stream.Position;
					var length = (int)(stream.Length - stream.Position);

					// Bound checks
					if (offset < 0 || length < 0 || offset + (long)length > stream.Length)
						throw new IndexOutOfRangeException(string.Format("Start: {0}; Length: {1}; StreamLength: {2}", offset, length, stream.Length));

					var bytes = new byte[length];
					stream.Seek(offset, SeekOrigin.Begin);
					stream.Read(bytes, 0, length);

					return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

				}
			}
			catch (Exception ex)
			{
				_logger.LogError<XmlSerialisationService>(string.Format("failed to serialise to string type={0}", obj.GetType()), ex);

				var e = ex.InnerException;
				while (e != null)
				{
					// Inner exceptions are logged at information level here, while the other
					// methods log them as errors.
					_logger.LogInformation<XmlSerialisationService>("Inner exception", e);
					e = e.InnerException;
				}

				if (rethrow)
					throw;

				return null;
			}
		}

		#endregion
	}
}
