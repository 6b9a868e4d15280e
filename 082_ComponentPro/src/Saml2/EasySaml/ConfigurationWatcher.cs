using System.IO;

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Monitors a folder for changes to the configuration file and raises an event when a file
    /// is changed, created or renamed.
    /// </summary>
    internal class ConfigurationWatcher : System.IDisposable
    {
        /// <summary>
        /// Key names as stored in configuration; RestartOnConfigurationChange names the setting
        /// that controls restarting when the watched file changes.
        /// </summary>
        private static class ConfigKeys
        {
            public const string RestartOnConfigurationChange = "restartOnConfigurationChange";
        }

        /// <summary>
        /// Owned by this instance and set to null by Dispose, so any member called after Dispose
        /// fails on the null reference.
        /// </summary>
        private FileSystemWatcher fileSystemWatcher;

        /// <summary>
        /// Occurs when the file that contains the EasySaml configuration changes.
        /// </summary>
        public event System.EventHandler<ConfigurationFileChangedEventArgs> ConfigurationChanged;

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // delegate a call to Dispose of the watcher
            fileSystemWatcher.Dispose();
            // Clearing the field makes a second Dispose call throw rather than dispose the watcher
            // twice.
            fileSystemWatcher = null;
        }

        /// <summary>
        /// Handles both Changed and Created, so a file created in the folder is reported the same
        /// way as an edit; one save can raise several events.
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // raise event when the config file has changed
            if (ConfigurationChanged != null)
            {
                // Raised on the watcher's own thread, not the caller's; handlers must tolerate
                // concurrent and repeated calls.
                ConfigurationChanged(this, new ConfigurationFileChangedEventArgs(e.FullPath));
            }
        }

        /// <summary>
        /// Reports the new full path after a rename, so a file renamed into the configuration name
        /// is picked up.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            // raise event when the config file has changed
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, new ConfigurationFileChangedEventArgs(e.FullPath));
            }
        }

        /// <summary>
        /// Creates a watcher for a provided folder path.
        /// </summary>
        /// <param name="path">The folder path to watch for file changes.</param>
        /// <returns>A new monitor watching on the folder path.</returns>
        public static ConfigurationWatcher CreateWatch(string path)
        {
            // The new watcher starts with raising disabled; call EnableWatch to receive events.
            return new ConfigurationWatcher(path);
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationWatcher class.
        /// Detects changed, created and renamed files and raises an event for each.
        /// </summary>
        /// <param name="path">The folder path to watch for file changes.</param>
        public ConfigurationWatcher(string path)
        {
            // create a new FSW for the configuration file change monitoring
            fileSystemWatcher = new FileSystemWatcher(path);
            // No filter is set, so every file in the folder triggers the event, not only the
            // configuration file.
            fileSystemWatcher.Changed += OnFileChanged;
            fileSystemWatcher.Created += OnFileChanged;
            fileSystemWatcher.Renamed += OnFileRenamed;
        }

        /// <summary>
        /// Enables monitoring for file changes.
        /// </summary>
        public void EnableWatch()
        {
            // enable raising events from the monitor
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Disables monitoring for file changes.
        /// </summary>
        public void DisableWatch()
        {
            // disable raising events from the monitor
            fileSystemWatcher.EnableRaisingEvents = false;
        }
    }
}
