/*
 * Event data carrying the group and the player handed to the constructor when a change is
 * reported.
 */
using System;

namespace Garvelin.Core {
	public class OrbatChangedEventArgs : EventArgs {
		public OrbatGroup GroupChanged { get; set; }
		public OrbatPlayer PlayerChanged { get; set; }
		public OrbatChangedEventArgs(OrbatGroup group, OrbatPlayer player) {
			GroupChanged = group;
			PlayerChanged = player;
		}
	}
}
