/*
 * Keeps each aircraft as a string-keyed archive file named after its registration in the
 * configured aircraft directory, and tracks which aircraft is selected. Saving writes a version
 * entry, the aircraft serialised as XML and, when present, its image bytes; loading reads the same
 * keys back and returns null instead of throwing on any failure. SelectedAircraft caches one
 * aircraft in a static field, filling it on demand from desktop settings, the saved files or a
 * built-in default. Saving and selecting raise the static AircraftSaved and ActiveAircraftChanged
 * events, whose argument classes are declared here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Serialisation;

namespace PRITEDEX.Freedom.Domain
{
    public class ActiveAircraftChangedEventArgs : EventArgs
    {
        public ActiveAircraftChangedEventArgs(Aircraft from, Aircraft to)
        {
            From = from;
            To = to;
        }

        public Aircraft From { get; private set; }

        public Aircraft To { get; private set; }
    }

    public class AircraftEventArgs : EventArgs
    {
        public AircraftEventArgs(Aircraft aircraft)
        {
            Aircraft = aircraft;
        }

        public Aircraft Aircraft { get; private set; }
    }

    public static class AircraftManager
    {
        #region Fields

        private const String AIRCRAFT_FILE_EXTENSION = "abac";
        private const String ARCHIVE_AIRCRAFT_VERSION_NUMBER = "VERSION";
        private const String ARCHIVE_AIRCRAFT_XML_NAME = "AIRCRAFT";
        private const String ARCHIVE_AIRCRAFT_IMAGE_NAME = "IMAGE";

        #endregion Fields

        #region Properties

        /// <summary>
        /// Builds an unsaved aircraft with the localised default registration and three arms (front
        /// seats, back seats, baggage) whose descriptions come from the vocabulary service; every
        /// other value keeps the Aircraft constructor's defaults.
        /// </summary>
        [NotNull]
        public static Aircraft CreateDefaultAircraft()
        {
            VocabularyService service = VocabularyService.Instance;
            List<WeightBalanceArm> defaultArms = new List<WeightBalanceArm>();
            defaultArms.Add(new WeightBalanceArm() { Description = service.GetText("AircraftManager.DefaultFrontSeatsWeightDescription") });
            defaultArms.Add(new WeightBalanceArm() { Description = service.GetText("AircraftManager.DefaultBackSeatsWeightDescription") });
            defaultArms.Add(new WeightBalanceArm() { Description = service.GetText("AircraftManager.DefaultBaggageDescription") });

            return new Aircraft()
            {
                Registration = DefaultAircraftRegistration,
                WeightBalanceArms = defaultArms
            };
        }

        public static String DefaultAircraftRegistration
        {
            get
            {
                return VocabularyService.Instance.GetText("AircraftManager.DefaultAircraftRegistration");
            }
        }

        public static event EventHandler<ActiveAircraftChangedEventArgs> ActiveAircraftChanged;

        public static event EventHandler<AircraftEventArgs> AircraftSaved;

        [CanBeNull]
        public static Aircraft AircraftFromFile([CanBeNull] String path)
        {
            // A null, empty or missing path yields null without touching the archive or the log.
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            try
            {
                using (KeyedArchiveReader<String> archive = ArchiveFactory.OpenStringKeyedArchive(path, false))
                {
                    // Only archives whose version entry equals 1 are read; any other value throws
                    // here and ends up in the catch below as a null result.
                    if (archive.GetStream(ARCHIVE_AIRCRAFT_VERSION_NUMBER).GetStructure<uint>() != 1)
                        throw new NotSupportedException("Aircraft file version is not supported");
                    Aircraft aircraft = XmlSerialisationSupport.DeserialiseFromString<Aircraft>(
                        archive.GetStream(ARCHIVE_AIRCRAFT_XML_NAME).GetString(), false);
                    // The image entry is optional, so an aircraft saved without image bytes loads
                    // with ImageBytes left unset.
                    if (archive.ContainsKey(ARCHIVE_AIRCRAFT_IMAGE_NAME))
                        aircraft.ImageBytes = archive.GetStream(ARCHIVE_AIRCRAFT_IMAGE_NAME).GetBytes();
                    return aircraft;
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Could not load aircraft", e);
                return null;
            }
        }
        
        [CanBeNull]
        public static Aircraft AircraftFromRegistration(String registration)
        {
            return AircraftFromFile(Path.Combine(AircraftDirectoryPath, GetAircraftFileName(registration)));
        }

        public static void SaveAircraft([NotNull] Aircraft aircraft, [NotNull] String path)
        {
            // Runs before the file is written, so when the directory holds no aircraft files yet,
            // the first aircraft saved becomes the favourite.
            if(SavedAircraft.Length == 0)
                FavouriteAircraft = aircraft;

            // An existing file at the path is deleted before a new archive is built there.
            if (File.Exists(path))
                File.Delete(path);

            using (KeyedArchiveBuilder<String> archive = ArchiveFactory.CreateStringKeyedArchive(path))
            {
                archive.AddStructure(ARCHIVE_AIRCRAFT_VERSION_NUMBER, 1U);
                archive.AddString(ARCHIVE_AIRCRAFT_XML_NAME, XmlSerialisationSupport.SerialiseToString(aircraft));
                if (aircraft.ImageBytes != null)
                    archive.AddBytes(ARCHIVE_AIRCRAFT_IMAGE_NAME, aircraft.ImageBytes);
            }

            // Checking the field first avoids the SelectedAircraft getter loading an aircraft;
            // when the saved aircraft has the selected registration, it replaces the cached one
            // without raising ActiveAircraftChanged.
            if (_activeAircraft != null && SelectedAircraft.Registration == aircraft.Registration)
                _activeAircraft = aircraft;

            if (AircraftSaved != null)
                AircraftSaved(aircraft, new AircraftEventArgs(aircraft));
        }

        public static void SaveAircraft([NotNull] Aircraft aircraft)
        {
            SaveAircraft(aircraft, Path.Combine(AircraftDirectoryPath, 
                                                GetAircraftFileName(aircraft.Registration)));
        }

        public static void DeleteAircraft([NotNull] Aircraft aircraft)
        {
            DeleteAircraft(aircraft.Registration);
        }

        public static void DeleteAircraft([NotNull] String registration)
        {
            // The file name comes from the same GetAircraftFileName rule used for saving, so a
            // registration maps to the file its save produced.
            File.Delete(Path.Combine(AircraftDirectoryPath, GetAircraftFileName(registration)));
        }

        private static String GetAircraftFileName([NotNull] String registration)
        {
            return FileHelper.SafeFilename(registration) + "." + AIRCRAFT_FILE_EXTENSION;
        }

        public static String[] SavedAircraft
        {
            get
            {
                try
                {
                    // find all the files in the aircraft directory
                    return Directory.GetFiles(AircraftDirectoryPath, String.Format("*.{0}", AIRCRAFT_FILE_EXTENSION));
                }
                catch (DirectoryNotFoundException)
                {
                    // If directory doesn't exist then create it
                    Directory.CreateDirectory(AircraftDirectoryPath);
                    // After the directory is created, the recursive call lists it again, normally
                    // returning an empty array.
                    return SavedAircraft;
                }
            }
        }

        public static IDictionary<String, Aircraft> GetAllManagedAircraft()
        {
            Dictionary<String, Aircraft> aircraft = new Dictionary<String, Aircraft>();
            foreach (String savedAircraftPath in SavedAircraft)
            {
                Aircraft current = AircraftFromFile(savedAircraftPath);
                // Files that fail to load are skipped, and when two files hold the same
                // registration, the one listed first is kept.
                if (current != null && !aircraft.ContainsKey(current.Registration))
                    aircraft.Add(current.Registration, current);
            }
            return aircraft;
        }

        public static String AircraftDirectoryPath
        {
            get { return SystemSettings.Current.AircraftDirectoryPath; }
        }

        /// <summary>
        /// Initialised when the class is first used, by running the SelectedAircraft getter while
        /// the field is still null.
        /// </summary>
        private static Aircraft _activeAircraft = SelectedAircraft;

        [NotNull]
        public static Aircraft SelectedAircraft
        {
            // Falls back in order: last selected registration, favourite registration, the first
            // aircraft found on disk, then a freshly created default aircraft; the first non-null
            // result is cached.
            get
            {
                if(_activeAircraft == null)
                {
                    _activeAircraft  = AircraftFromRegistration(DesktopSettings.Current.LastSelectedAircraftRegistration);
                }

                if(_activeAircraft == null)
                {
                    _activeAircraft  = AircraftFromRegistration(DesktopSettings.Current.FavouriteAircraftRegistration);
                }

                if (_activeAircraft == null)
                {
                    _activeAircraft = GetAllManagedAircraft().Values.First();
                }

                if (_activeAircraft == null)
                {
                    _activeAircraft = CreateDefaultAircraft();
                }

                return _activeAircraft;
            }
            set
            {
                // Selecting an aircraft with the default registration is ignored, so it is never
                // stored as last selected and raises no event.
                if (value.Registration == DefaultAircraftRegistration)
                    return;

                // The registration is persisted before the cache changes, so it is saved even if a
                // handler later throws.
                DesktopSettings.Current.LastSelectedAircraftRegistration = value.Registration;
                DesktopSettings.Current.Save();
                Aircraft formerSelectedAircraft = _activeAircraft;
                _activeAircraft = value;
                if(ActiveAircraftChanged != null)
                    ActiveAircraftChanged(null, new ActiveAircraftChangedEventArgs(formerSelectedAircraft, value));
            }
        }

        public static Aircraft FavouriteAircraft
        {
            // Each read reloads the favourite from disk by registration and returns null if its
            // file is missing or unreadable.
            get { return AircraftFromRegistration(DesktopSettings.Current.FavouriteAircraftRegistration); }
            set 
            {
                DesktopSettings.Current.FavouriteAircraftRegistration = value.Registration;
                DesktopSettings.Current.Save();
            }
        }

        #endregion Properties
    }
}
