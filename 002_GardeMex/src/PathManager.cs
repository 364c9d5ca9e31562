/*
 * Central table of file-system and registry locations for the application, all exposed as static
 * read-only properties. Most locations are built on each get by Path.Combine on the fixed root
 * \Hard Disk\TC. The USB key paths are absolute, and ExportLogPath is a bare relative name. No
 * field changes after the type loads, so no call order is needed.
 */
using System.IO;

namespace GardeMex
{
    public class PathManager
    {
        /// <summary>
        /// The root has no trailing separator, so Path.Combine inserts one. ProtocolPath becomes
        /// \Hard Disk\TC\Protocols\, and the relative part keeps its trailing backslash.
        /// </summary>
        private static string rootPath = @"\Hard Disk\TC";
        private static string protocolPath = @"Protocols\";
        /// <summary>
        /// The USB key paths are absolute and are returned as they stand, not placed under
        /// rootPath.
        /// </summary>
        private static string usbKeyPath = @"\Hard Disk2";
        private static string usbKeyProtocolPath = @"\Hard Disk2\Protocols";
        private static string userPath = @"Users\";
        private static string soundPath = @"Sounds\";
        private static string logPath = @"Log\";
        private static string backupFile1 = "ProtocolRun1.xml";
        private static string backupFile0 = "ProtocolRun0.xml";
        
        /// <summary>
        /// Every member is static, so an instance carries no state.
        /// </summary>
        public PathManager()
        {
        }

        public static string RootPath
        {
            get { return rootPath; }
        }

        public static string ProtocolPath
        {
            get { return Path.Combine(rootPath, protocolPath); }
        }

        public static string USBKeyPath
        {
            get { return PathManager.usbKeyPath; }
        }

        public static string USBKeyProtocolPath
        {
            get { return PathManager.usbKeyProtocolPath; }
        }

        public static string UserPath
        {
            get { return Path.Combine(rootPath, userPath); }
        }

        public static string SoundPath
        {
            get { return Path.Combine(rootPath, soundPath); }
        }

        public static string LogPath
        {
            get { return Path.Combine(rootPath, logPath); }
        }
        /// <summary>
        /// Returned as a bare name with no root combined in, unlike the other log path.
        /// </summary>
        public static string ExportLogPath{ get { return "FC1_TC_Logs"; } }

        public static string HardwareConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\HardwareConfig.xml"); }
        }

        public static string SoftwareConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\SoftwareConfig.xml"); }
        }

        public static string RampRatesConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\RampRatesConfig.xml"); }
        }

        public static string NetworkConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\NetworkConfig.xml"); }
        }

        public static string GroupMembershipConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\GroupConfig.xml"); }
        }

        public static string CalibrationConfigurationFile
        {
            // The %BOARDSERIAL% token is returned literally; this getter performs no substitution.
            get { return Path.Combine(rootPath, @"Configuration\HardwareCalibration_%BOARDSERIAL%.xml"); }
        }
        
        public static string DefaultCalibrationConfigurationFile
        {
            get { return Path.Combine(rootPath, @"Configuration\DefaultHardwareCalibrationConfig.xml"); }
        }

        public static string ProtocolRunPath
        {
            get { return Path.Combine(rootPath, @"ProtocolRuns"); }
        }

        public static string BackupFile1
        {
            get { return backupFile1; }
        }

        public static string BackupFile0
        {
            get { return backupFile0; }
        }

        /// <summary>
        /// For example \Hard Disk\TC\ProtocolRuns\ProtocolRun1.xml. Combine adds the separator
        /// because ProtocolRunPath ends without one.
        /// </summary>
        public static string BackupFile1Path
        {
            get { return Path.Combine(ProtocolRunPath, backupFile1); }
        }

        public static string BackupFile0Path
        {
            get { return Path.Combine(ProtocolRunPath, backupFile0); }
        }

        public static string RegistryRoot
        {
            // A registry key path string, not a file path, so it is not combined with rootPath.
            get { return @"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCApplication"; }
        }
    }
}
