/*
 * Describes one video as public fields and turns them into display text: name, type label, local
 * timestamp and a compact length string. Equality and hashing use only ID, so two instances with
 * the same ID match in sets and dictionaries whatever their other fields hold.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.Core
{

    /// <summary>
    /// Holds information about a video
    /// </summary>
    public class VideoInfo
	{
        public List<VideoFile> VideoTypes;
        public DateTime Timestamp;
		public int Duration;
		public Guid Session;
		public Guid ID;
		public string Poster;
		public string Name;
		public int Type;
		public int Length;
		public TrackedPeerInfo Peer;

		/// <summary>
		/// All other fields are ignored, and a null or non-VideoInfo argument returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is VideoInfo))
			{
				return false;
			}
			
			return ID.Equals(((VideoInfo)obj).ID);
		}
		
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		public string GetNameDisplay()
		{
            // A blank name or "--" counts as absent and shows as an empty string.
            if (!(String.IsNullOrWhiteSpace(Name) || Name=="--"))
                return Name;
            else
                return "";
		}

		public string GetTypeDisplay()
		{
            // Any code other than 1, 2 or 3 gives an empty label.
            if (Type == 1)
                return "Streamed video";
            else if (Type == 2)
                return "Georeferenced video";
            else if (Type == 3)
                return "Recorded video";
            else
                return "";
        }
		public string GetTimestampDisplay()
		{
            return Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Returns a string with friendly display of duration, ex: 2h 5m 14s
        /// </summary>
        /// <returns>String of duration</returns>
        public string GetLengthDisplay()
        {
            // Worked example: Length 7514 appends "2h" and leaves 314, then appends " 5m" and
            // leaves 14, then appends " 14s". With no hours part the result starts with a space,
            // and Length 0 gives an empty string.
            var strDisplay = new System.Text.StringBuilder(16);
            var remainingSeconds = Length;
            if (remainingSeconds > 3600)
            {
                strDisplay.AppendFormat("{0}h", remainingSeconds / 3600);
                remainingSeconds %= 3600; // modulo operator
            }
            if (remainingSeconds > 60)
            {
                strDisplay.AppendFormat(" {0}m", remainingSeconds / 60);
                remainingSeconds %= 60; // modulo operator
            }
            if (remainingSeconds > 0)
            {
                strDisplay.AppendFormat(" {0}s", remainingSeconds);
            }

            return strDisplay.ToString();
        }

    
    }
}
