/*
 * Chooses the backing store for the user defaults. Once migration to the app-data store is done,
 * that store is used directly; otherwise a migrating store wrapping the old and new stores is
 * used. The chosen store is then loaded.
 */
using Garvelin.Components.Common;
using Foundation;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary>
	/// Old settings class compatibility
	/// </summary>
	public class LocalUserDefaults:NSDefaults
	{
		public LocalUserDefaults()
		{
            var store = new NSUserDefaultsStore(new ProgramDataStoreProvider());
		    var appStore = new NSUserDefaultsStore(new LocalAppDataStoreProvider());
            var migratingStore = new NSMigrateToLocalAppDataStore(store, appStore);

            if (migratingStore.IsMigrated())
            {
                _store = appStore;
            }
            else
            {
                _store = migratingStore;
            }

			_store.Load<NSUserDefaultsStore>();
		}
	}
}
