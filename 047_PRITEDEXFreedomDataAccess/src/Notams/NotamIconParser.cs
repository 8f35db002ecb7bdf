/*
 * Picks a map icon for a NOTAM from its Q code and free-text description. The two-argument
 * overload switches on the first two letters of the Q code, some cases narrowing the choice by
 * words in the description; when that leaves no icon, the one-argument overload scans the
 * lower-cased description for keys of _iconWords and returns the icon of the first key found.
 * NOTAMsIcons maps icon names to the same file names NotamIconPainter loads.
 */
using System.Collections.Generic;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
	public class NotamIconParser
	{
		/// <summary>
		/// Keys are lower-case substrings matched with Contains, so stems such as "parachut" or
		/// "skydiv" match longer words, and the trailing space in "uav " and "uas " requires a
		/// space after the letters.
		/// </summary>
		private readonly IDictionary<string, NotamCentreIcon> _iconWords= new Dictionary<string, NotamCentreIcon>();

		public NotamIconParser()
		{
			_iconWords.Add("aerobatic", NotamCentreIcon.AerobaticDisplay);
			_iconWords.Add("balloon", NotamCentreIcon.Balloon);
			_iconWords.Add("danger", NotamCentreIcon.DangerArea);
			_iconWords.Add("explosives", NotamCentreIcon.DangerArea);
			_iconWords.Add("kite", NotamCentreIcon.KiteFlying);
			_iconWords.Add("laser", NotamCentreIcon.Laser);
			_iconWords.Add("military", NotamCentreIcon.Military);
			_iconWords.Add("miltary", NotamCentreIcon.Military);
			_iconWords.Add("fast jet", NotamCentreIcon.Military);
			_iconWords.Add("obstacle", NotamCentreIcon.Obstacle);
			_iconWords.Add("obstruction", NotamCentreIcon.Obstacle);
			_iconWords.Add("crane", NotamCentreIcon.Crane);			
			_iconWords.Add("mast", NotamCentreIcon.Obstacle);
			_iconWords.Add("ordnance", NotamCentreIcon.Ordnance);
			_iconWords.Add("firework", NotamCentreIcon.Fireworks);
			_iconWords.Add("firing area", NotamCentreIcon.Ordnance);
			_iconWords.Add("naval gunnery", NotamCentreIcon.Ordnance);
			_iconWords.Add("parachut", NotamCentreIcon.Parachute);
			_iconWords.Add("pje", NotamCentreIcon.Parachute);
			_iconWords.Add("skydiv", NotamCentreIcon.Parachute);
			_iconWords.Add("drop zone", NotamCentreIcon.Parachute);
			_iconWords.Add("airdrop", NotamCentreIcon.Parachute);
			_iconWords.Add("uav ", NotamCentreIcon.Uav);
			_iconWords.Add("uas ", NotamCentreIcon.Uav);
			_iconWords.Add("(uas)", NotamCentreIcon.Uav);
			_iconWords.Add("unmanned aerial", NotamCentreIcon.Uav);
			_iconWords.Add("uninhabited aircraft", NotamCentreIcon.Uav);
			_iconWords.Add("unmanned aircraft", NotamCentreIcon.Uav);
			_iconWords.Add("turbine", NotamCentreIcon.WindTurbine);
			_iconWords.Add("wind power", NotamCentreIcon.WindTurbine);
			_iconWords.Add("model flying", NotamCentreIcon.RadioControlled);
			_iconWords.Add("model aircraft", NotamCentreIcon.RadioControlled);
			_iconWords.Add("modelfly", NotamCentreIcon.RadioControlled);
			_iconWords.Add("restricted", NotamCentreIcon.TempRestrictedAirspace);
			_iconWords.Add("paragliding", NotamCentreIcon.Hangglider);
			_iconWords.Add("hanggliding", NotamCentreIcon.Hangglider);
			_iconWords.Add("aerial", NotamCentreIcon.Obstacle);
			_iconWords.Add("searchlight", NotamCentreIcon.Fireworks);
			_iconWords.Add("display", NotamCentreIcon.AerobaticDisplay);
			_iconWords.Add("equestrian", NotamCentreIcon.Equestrian);
		}

		/// <summary>
		/// Several keys can match one text: "unmanned aerial" also contains "aerial" (Obstacle),
		/// and "aerobatic display" contains "display", so the icon depends on which key the scan
		/// meets first. Returns null when no key is found.
		/// </summary>
		public NotamCentreIcon? SelectNotamIcon(string description)
		{
			description = description.ToLower();

			foreach (string key in _iconWords.Keys)
			{
				if (description.Contains(key))
					return _iconWords[key];
			}
	
			return null;
		}

		public NotamCentreIcon? SelectNotamIcon(string qcode, string description)
		{
			// The Q code must have at least two characters; upper-casing lets "rd" match the "RD"
			// case.
			qcode = qcode.Substring(0, 2).ToUpper();
			description = description.ToLower();

			NotamCentreIcon? returnIcon = null;

			switch (qcode)
			{
				case "RD":
					returnIcon = NotamCentreIcon.DangerArea;
					// A deactivated area gets null here, which lets the keyword scan below decide
					// and may still yield an icon.
					if (description.ToUpper().Contains("DEACTIVATED"))
						returnIcon = null;
					break;
				case "RO":
					// Only equestrian text gets an icon here; other RO codes go to the keyword
					// scan.
					if (description.Contains("equestrian"))
						returnIcon = NotamCentreIcon.Equestrian;
					break;
				case "RT":
					returnIcon = NotamCentreIcon.TempRestrictedAirspace;
					break;
				case "WA":
					returnIcon = NotamCentreIcon.AerobaticDisplay;
					break;
				case "WB":
					returnIcon = NotamCentreIcon.AerobaticDisplay;
					break;
				case "WC":
					// Kite text chooses KiteFlying; any other WC description gives Balloon.
					returnIcon = description.Contains("kite") ? NotamCentreIcon.KiteFlying : NotamCentreIcon.Balloon;
					break;
				case "WD":
					returnIcon = NotamCentreIcon.DangerArea;
					if (description.ToUpper().Contains("DEACTIVATED"))
						returnIcon = null;
					break;
				case "WE":
					returnIcon = description.Contains("laser") ? NotamCentreIcon.Laser : NotamCentreIcon.Military;
					break;
				case "WF":
					returnIcon = NotamCentreIcon.Military;
					break;
				case "WG":
					returnIcon = NotamCentreIcon.Hangglider;
					break;
				case "WH":
					returnIcon = NotamCentreIcon.Ordnance;
					// In the WH, WM and WS cases firework text replaces Ordnance with Fireworks;
					// WO does the same with Laser.
					if (description.ToLower().Contains("firework"))
						returnIcon = NotamCentreIcon.Fireworks;
					break;
				case "WL":
					returnIcon = NotamCentreIcon.Balloon;
					break;
				case "WM":
					returnIcon = NotamCentreIcon.Ordnance;
					if (description.ToLower().Contains("firework"))
						returnIcon = NotamCentreIcon.Fireworks;
					break;
				case "WO":
					returnIcon = NotamCentreIcon.Laser;
					if (description.ToLower().Contains("firework"))
						returnIcon = NotamCentreIcon.Fireworks;
					break;
				case "WP":
					returnIcon = NotamCentreIcon.Parachute;
					break;
				case "WS":
					returnIcon = NotamCentreIcon.Ordnance;
					if (description.ToLower().Contains("firework"))
						returnIcon = NotamCentreIcon.Fireworks;
					break;
				case "WU":
					returnIcon = NotamCentreIcon.Uav;
					// Model text makes a UAV NOTAM RadioControlled, e.g. WU with "model aircraft
					// flying".
					if (description.ToLower().Contains("model"))
						returnIcon = NotamCentreIcon.RadioControlled;
					break;
				case "WZ":
					returnIcon = NotamCentreIcon.Fireworks;
					break;
				case "OB":
					// Crane is tested before turbine, so a description mentioning both gives
					// Crane.
					if (description.Contains("crane"))
						returnIcon = NotamCentreIcon.Crane;
					else if (description.Contains("turbine"))
						returnIcon = NotamCentreIcon.WindTurbine;
					else
						returnIcon = NotamCentreIcon.Obstacle;
					break;
			}

			// Codes with no case, and cases that left null, fall back to the keyword scan.
			if (returnIcon == null)
				returnIcon = SelectNotamIcon(description);

			return returnIcon;
		}
		/// <summary>
		/// Keyed by the enum name string, e.g. "Uav" maps to "UAV.png".
		/// </summary>
		public static readonly Dictionary<string, string> NOTAMsIcons = new Dictionary<string, string>
																   {
																	{NotamCentreIcon.AerobaticDisplay.ToString(), "AerobaticDisplay.png"},
																	{NotamCentreIcon.Balloon.ToString(), "Balloon.png"},
																	{NotamCentreIcon.DangerArea.ToString(), "DangerArea.png"},
																	{NotamCentreIcon.KiteFlying.ToString(), "KiteFlying.png"},
																	{NotamCentreIcon.Laser.ToString(), "Laser.png"},
																	{NotamCentreIcon.Military.ToString(), "Military.png"},
																	{NotamCentreIcon.Obstacle.ToString(), "Obstacle.png"},
																	{NotamCentreIcon.Crane.ToString(), "Crane.png"},
																	{NotamCentreIcon.Ordnance.ToString(), "Ordnance.png"},
																	{NotamCentreIcon.Fireworks.ToString(), "Fireworks.png"},
																	{NotamCentreIcon.Parachute.ToString(), "Parachute.png"},
																	{NotamCentreIcon.Uav.ToString(), "UAV.png"},
																	{NotamCentreIcon.WindTurbine.ToString(), "WindTurbine.png"},
																	{NotamCentreIcon.RadioControlled.ToString(), "RadioControlled.png"},
																	{NotamCentreIcon.TempRestrictedAirspace.ToString(), "TempRestrictedAirspace.png"},
																	{NotamCentreIcon.Hangglider.ToString(), "Hangglider.png"},
																	{NotamCentreIcon.Equestrian.ToString(), "Equestrian.png"},
																   };																									
	}
}
