/*
 * Machine-wide settings store that saves to MachineSettings.xml under the common application data
 * folder. It has no store provider, so values are loaded and saved as they are.
 */
using System;

namespace Foundation
{
    public class NSMachineDefaultsStore : NSDefaultsStore
    {
        public override string FileName { get { return "MachineSettings.xml"; } }

        public override string GetStorePathRoot()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
