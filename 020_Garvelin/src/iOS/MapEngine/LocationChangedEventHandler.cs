/*
 * Declares the handler signature for location changes, taking the sender and
 * LocationChangedEventArgs.
 */
namespace Garvelin.iOS.MapEngine
{
	using Components.Common;

	public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
}
