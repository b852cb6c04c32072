/*
 * Holds the state shown for one phone or tablet, as filled in by the device info commands, and
 * decides whether an iOS device may take the backup path.
 */
using System;

namespace DalreTix.Phone.Base
{
    public class Device
    {
        const int MINIMUM_IOS_VERSION_FOR_BACKUP_PATH = 27;

        public enum DeviceType
        {
            iPhone, iPad, Android
        }
        public DeviceType Type;
        public string Name;
        public string Id;
        public string SerialNumber;
        public string OsVersion;
        public bool IsSuperVised, IsFindMyEnabled, IsEncrypted, IsApkInstalled, HasActiveAccounts;
        public string Error;
        public bool IsPaired;
        public string OrganizationName;

        /// <summary>
        /// True only for iPhone or iPad with a parsable OsVersion below 27.0: 17.5 gives true, 27.1
        /// false, and a bare 17 fails Version.TryParse and gives false.
        /// </summary>
        public bool CanBeSupervisedUsingBackup
        {
            get
            {
                if (Type == DeviceType.iPhone || Type == DeviceType.iPad)
                {
                    if(Version.TryParse(OsVersion, out var version))
                    {
                        if (version < new Version(MINIMUM_IOS_VERSION_FOR_BACKUP_PATH, 0))
                            return true;
                    }
                }
                return false;
            }
        }
    }
}
