/*
 * Keeps one shared NotamReader that Start creates and Stop closes, both under the public Lock.
 * Stop keeps the reader's filters and the renderer zoom level so the next Start hands them to the
 * new reader.
 */
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Vector;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
	public static class NotamHolder
	{
		private static NotamReader _default;
		private static NotamFilters _filters;
		private static int _zoomLevel;

		public static readonly object Lock = new object();
		public static NotamReader Default { get { return _default; } }

		public static void Start()
		{
			lock (Lock)
			{
				_default = new NotamReader(SettingsManager.AppScope == AppScope.Airport);
				// A negative zoom level returned by RemoveRenderer is not restored; before any
				// Stop the field is 0.
				if (_zoomLevel >= 0)
					VectorManager.Instance.SetRendererZoomLevel<NotamDefinition>(_zoomLevel);

				IsRunning = true;

				if (_filters != null)
				{
					_default.Filters = _filters;
					_filters = null;
				}
			}
		}
		public static void Stop()
		{
			lock (Lock)
			{
				_filters = _default.Filters;
				_default.CloseStreams();
				_zoomLevel = VectorManager.Instance.RemoveRenderer<NotamDefinition>();
				IsRunning = false;
			}
		}

		public static bool IsRunning { get; private set; }
	}
}
