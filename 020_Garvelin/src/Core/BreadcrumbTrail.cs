using System.Collections.Generic;

namespace Garvelin.Core
{
	/// <summary>
	/// The trail of one user, oldest crumb first. Locations are the crumbs recorded since the
	/// program started; StaticLocations are the user's earlier crumbs as last synchronised from the
	/// server. Readers lock a list while they walk it.
	/// </summary>
	public class BreadcrumbTrail
	{
		public BreadcrumbTrail(int userId, BreadcrumbColour colour)
		{
			UserId = userId;
			Colour = colour;
			Enabled = true;
			Locations = new List<BreadcrumbLocation>();
			StaticLocations = new List<BreadcrumbLocation>();
		}

		public int UserId { get; private set; }

		public BreadcrumbColour Colour { get; set; }

		/// <summary>
		/// A trail that is not enabled is not drawn.
		/// </summary>
		public bool Enabled { get; set; }

		public List<BreadcrumbLocation> Locations { get; private set; }

		public List<BreadcrumbLocation> StaticLocations { get; private set; }
	}
}
