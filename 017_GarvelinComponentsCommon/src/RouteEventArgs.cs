/*
 * Event data that carries a route and a save path, both set once by the constructor and read-only
 * after that.
 */
using System;

using Garvelin.Components.Common;

namespace Garvelin.Components.Common
{
	public class RouteEventArgs : EventArgs
	{
		public Route Route { get; private set; }
		public string SavePath { get; private set; }

		public RouteEventArgs(Route route, string savePath)
		{
			Route = route;
			SavePath = savePath;
		}

	}
}
