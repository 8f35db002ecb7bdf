/*
 * Keeps the user's flight-log buttons in an XML file in the user data directory. The file name and
 * the embedded default resource both depend on the application scope. When no user file exists,
 * the constructor copies the default out of the assembly and then deserialises the file into
 * FlightLogButtons. Adding a button puts it at the head of the list and rewrites the whole file.
 * FlightLogButtonsList is the serialised root and FlightLogButton is one entry.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Core;
using Garvelin.IO.Serialisation;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Garvelin.Windows.UI.MissionLogging
{
    public class FlightLogButtonsManager
    {
        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static readonly FlightLogButtonsManager Instance = new FlightLogButtonsManager();

        /// <summary>
        /// The user LogBook Buttons Configuration
        /// </summary>
        [XmlArray]
        public FlightLogButtonsList FlightLogButtons { get; set; }

        /// <summary>
        /// Private path to the Log Book Buttons configuration
        /// </summary>
        private readonly string _buttonsPath = SettingsManager.AppScope == Components.Common.AppScope.YodaProfessional ? Path.Combine(SystemSettings.Current.UserDataDirectory, "JourneyLogButtons.xml") : Path.Combine(SystemSettings.Current.UserDataDirectory, "MissionLogButtons.xml");

        /// <summary>
        /// Constructor
        /// </summary>
        public FlightLogButtonsManager()
        {
            // The copy runs only when the file is missing, so an existing user file is never
            // overwritten here.
            if (!File.Exists(_buttonsPath))
            {
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string resourceName = SettingsManager.AppScope == Components.Common.AppScope.YodaProfessional ? "Garvelin.Windows.UI.JourneyLogButtons.xml" : "Garvelin.Windows.UI.MissionLogButtons.xml";
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string buttonsXml = reader.ReadToEnd();
                            // The resource text is written unchanged. If any step throws, the
                            // error is logged and loading below still runs.
                            File.WriteAllText(_buttonsPath, buttonsXml);
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError(this.GetType().ToString() + " FlightLogButtonsManager, failed to initialize constructor", ex);
                }
                
            }

            // Loading happens whether or not the copy succeeded. A failed load leaves
            // FlightLogButtons at its prior value.
            loadUserFlightLogButtons();
        }

        public void AddNewFlightLogButton(FlightLogButton button)
        {
            // Index 0 places the newest button ahead of all existing entries.
            FlightLogButtons.FlightLogButtons.Insert(0, button);
            // The whole list is serialised again after each add, so the file matches the in-memory
            // list.
            XmlSerialisationSupport.SerialiseToFile(FlightLogButtons, _buttonsPath);
        }

        /// <summary>
        /// tries to load the user's previously saved buttons
        /// </summary>
        public void loadUserFlightLogButtons()
        {
            LoadButtons(_buttonsPath);
        }

        /// <summary>
        /// Loads buettonconfiguration
        /// </summary>
        private void LoadButtons(string path)
        {
            try
            {
                // The property is assigned only after a successful read, so a failed read keeps
                // the previous value.
                FlightLogButtons = XmlSerialisationSupport.DeserialiseFromFile<FlightLogButtonsList>(path);
            }catch (Exception ex)
            {
                Logging.Instance.LogError(this.GetType().ToString() + " LoadButtons, failed to load log buttons", ex);
            }
            
        }
    }

    /// <summary>
    /// The root element must be named Xml for the file to deserialise.
    /// </summary>
    [XmlRoot("Xml")]
    [XmlInclude(typeof(FlightLogButton))]
    public class FlightLogButtonsList
    {
        public FlightLogButtonsList()
        {
            // The list starts empty rather than null, so entries can be added to it straight away.
            FlightLogButtons = new ObservableCollection<FlightLogButton>();
        }
        [XmlArray("FlightLogButtons")]
        public ObservableCollection<FlightLogButton> FlightLogButtons { get; set; }
    }


    [XmlType("FlightLogButton")]
    public class FlightLogButton
    {
        public string ButtonName { get; set; } // shown on button

        public string LoggedName { get; set; } // passed into LogBookEntry

        public bool NotesEnabled { get; set; }

        public string Note { get; set; }

        public uint IconColour { get; set; }
        
        public FlightLogButton()
        {

        }

    }

}
