/*
 * Holds the geo-referencing data for a document's pages and stores it as XML in a sidecar file
 * next to the document. Save and a later FromFile on GetGeoMetaDataPath of the same document path
 * meet at the same file.
 */
using System.Collections.Generic;
using Garvelin.IO.Serialisation;
using System.IO;
using System.Xml.Serialization;

namespace Garvelin.Documents
{
	public class DocumentGeoRef
	{
		public const string FileExtension = "geoinfo";

		[XmlArray]
		public List<PageGeoRef> GeoReferencedPages { get; set; }	

		public static DocumentGeoRef FromFile(string path)
		{
			return XmlSerialisationSupport.DeserialiseFromFile<DocumentGeoRef>(path);
		}

		public DocumentGeoRef()
		{
			GeoReferencedPages = new List<PageGeoRef>();
		}

		public void AddPageGeoRef(PageGeoRef pageGeoRef)
		{
			GeoReferencedPages.Add(pageGeoRef);
		}

		public static string GetGeoMetaDataPath(string documentPath)
		{
			// Keeps the folder and name but swaps the extension, e.g. /docs/chart.pdf gives
			// /docs/chart.geoinfo.
			return Path.Combine(Path.GetDirectoryName(documentPath), Path.GetFileNameWithoutExtension(documentPath) + "." + FileExtension);
		}

		public void Save(string documentPath)
		{
			var path = GetGeoMetaDataPath(documentPath);
			XmlSerialisationSupport.SerialiseToFile(this, path);
		}
	}
}
