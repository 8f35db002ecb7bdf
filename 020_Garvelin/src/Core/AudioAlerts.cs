/*
 * Loads the alert sounds from the app bundle's Sounds folder once, into a single shared instance,
 * and plays them on request. Most play methods do nothing when sounds are disabled in settings;
 * the message sound is also limited to one play per second, and the air traffic alert depends on
 * its own setting.
 */
using System;
using System.IO;
using AVFoundation;
using Foundation;

namespace Garvelin.Core
{
	public class AudioAlerts
	{
		readonly AVAudioPlayer _approachingAirspaceSound;
		readonly AVAudioPlayer _inAirspaceSound;
		readonly AVAudioPlayer _obstructionSound;
		readonly AVAudioPlayer _strikeSound;
		readonly AVAudioPlayer _messageSound;
		readonly AVAudioPlayer _flarmAlertSound;
        readonly AVAudioPlayer _alarm1Sound;
        readonly AVAudioPlayer _alarm2Sound;

		const int WAIT_INTERVAL_SECS = 1;
		public bool VibrateEnabled { get; set; } = true;
		DateTime _lastPlayed = DateTime.MinValue;
		public static readonly AudioAlerts Instance = new AudioAlerts();

		AudioAlerts()
		{
			// The Ambient category lets these sounds mix with other audio and respects the
			// device's silent switch.
			AVAudioSession.SharedInstance().SetCategory(AVAudioSessionCategory.Ambient);

			// low frequency alert
			_approachingAirspaceSound = LoadAudioFile("pips");

			// low frequency beeps
			_inAirspaceSound = LoadAudioFile("beeps");

            // Low flying object in close proximity at low altitude
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "obstruction"), "caf")))
            {
                // Each optional sound is loaded only if its .caf file exists in the bundle;
                // otherwise its field stays null.
                _obstructionSound = LoadAudioFile("obstruction");
            }

            // Above low flying aircraft
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "strike"), "caf")))
            {
                _strikeSound = LoadAudioFile("strike");
            }

            // Message alert
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "messagealert"), "caf")))
            {
                _messageSound = LoadAudioFile("messagealert");
            }

            // GPWS
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "FlarmAlert"), "caf")))
            {
                _flarmAlertSound = LoadAudioFile("FlarmAlert");
            }

            // GPWS Alarm
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "alarm1"), "caf")))
            {
                _alarm1Sound = LoadAudioFile("alarm1");
            }

            // GPWS Alarm
            if(File.Exists(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", "alarm2"), "caf")))
            {
                _alarm2Sound = LoadAudioFile("alarm2");
            }
		}

		static AVAudioPlayer LoadAudioFile(string name)
		{
			return AVAudioPlayer.FromData(NSData.FromFile(NSBundle.MainBundle.PathForResource(Path.Combine("Sounds", name), "caf")));
		}

		public void PlayApproachingAirspace() 
		{
			if (!SettingsManager.DisableSounds) {
				_approachingAirspaceSound.Play ();
			}
		}

		public void PlayInAirspaceSound()
		{
			if (!SettingsManager.DisableSounds) {
				_inAirspaceSound.Play ();
			}
		}

        public void PlayObstructionSound()
        {
			if (!SettingsManager.DisableSounds) {
				_obstructionSound.Play ();
			}
        }

        public void PlayStrikeSound()
        {
            // This one does not check DisableSounds.
            _strikeSound.Play();
        }

        public void PlayAlarm1Sound()
        {
			if (!SettingsManager.DisableSounds) {
				_alarm1Sound.Play ();
			}
        }

        public void PlayAlarm2Sound()
        {
			if (!SettingsManager.DisableSounds) {
				_alarm2Sound.Play ();
			}
        }

		public void PlayMessageSound()
		{
			// The first call always plays because _lastPlayed starts at MinValue. Calls at 0, 0.5
			// and 1.2 seconds play at 0 and 1.2 only.
			if (!SettingsManager.DisableSounds)
            if ((DateTime.Now - _lastPlayed).TotalSeconds > WAIT_INTERVAL_SECS) {
				_messageSound.Play ();
				_lastPlayed = DateTime.Now;
			}
		}

		public void PlayAirTrafficAlertSound()
		{
		    // Plays only when FLARM alerts are selected, and it ignores DisableSounds.
		    if (SettingsManager.AirTrafficAlerts == AirTrafficAlerts.FlarmEnabled)
		    {
		        _flarmAlertSound.Play();
		    }
		}

		public void PlayVibrate()
		{
		}
	}
}
