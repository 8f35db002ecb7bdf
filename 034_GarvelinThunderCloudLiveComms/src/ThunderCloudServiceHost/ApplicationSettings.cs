/*
 * Loads and saves the application's configuration as XML in Settings.config beside the executable.
 * BuildInstance writes a fresh default file when none exists, and otherwise deserialises the
 * existing one. Save overwrites the file with the current state of every section. The private
 * constructor fills each section with its defaults before the serializer assigns properties, so a
 * section that is missing from the file keeps those defaults after loading.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class ApplicationSettings
    {
        /// <summary>
        /// A single serializer is built once and shared by both loading and saving.
        /// </summary>
        private static readonly XmlSerializer Serialiser = new XmlSerializer(typeof(ApplicationSettings));

        public static ApplicationSettings BuildInstance()
        {
            string filename = GetFilename();
            if (!File.Exists(filename))
            {
                //Create default settings:
                ApplicationSettings result = new ApplicationSettings();
                // Writing the defaults straight away means the next start finds a file to load.
                result.Save();

                return result;
            }

            //Exists, load it:
            using (TextReader tr = new StringReader(File.ReadAllText(filename)))
                return ((ApplicationSettings)Serialiser.Deserialize(tr));
        }

        public GeneralSettings GeneralSettings
        { get; set; }

        public LocationSettings LocationSettings
        { get; set; }

        public WhiteboardSettings WhiteboardSettings
        { get; set; }

        public AnnotationSettings AnnotationSettings
        { get; set; }

        public AwesSettings AwesSettings
        { get; set; }

        private ApplicationSettings()
        {
            GeneralSettings = new GeneralSettings();
            LocationSettings = new LocationSettings();
            WhiteboardSettings = new WhiteboardSettings();
            AnnotationSettings = new AnnotationSettings();
            AwesSettings = new AwesSettings();
        }

        public void Save()
        {
            // StreamWriter truncates any existing file, so the saved XML fully replaces the
            // previous contents.
            using (TextWriter tr = new StreamWriter(GetFilename()))
                Serialiser.Serialize(tr, this);
        }

        private static string GetFilename()
        {
            // The path is based on the application's base directory rather than the working
            // directory, so it does not depend on how the host is launched.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                "Settings.config");
        }
    }
}
