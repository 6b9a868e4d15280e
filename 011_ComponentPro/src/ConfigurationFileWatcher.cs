/*
 * Wraps a FileSystemWatcher on one folder and turns its change, create and rename notifications
 * into a single ConfigurationChanged event carrying the affected file's full path. Construction
 * only subscribes the handlers; nothing is raised until Start sets EnableRaisingEvents, and Stop
 * pauses events again. Dispose releases the watcher and must come last.
 */
using System;
using System.IO;

/// <summary>
/// Watches a configuration folder and reports changed, created or renamed files.
/// </summary>
internal class ConfigurationFileWatcher : IDisposable
{
    private FileSystemWatcher _watcher;

    /// <summary>
    /// Occurs when a configuration file has changed.
    /// </summary>
    public event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

    public ConfigurationFileWatcher(string path)
    {
        // Uses the default filter and notify settings, so every file in the folder is watched; a
        // path that does not exist makes the FileSystemWatcher constructor throw
        // ArgumentException.
        _watcher = new FileSystemWatcher(path);
        _watcher.Changed += new FileSystemEventHandler(OnFileChanged);
        _watcher.Created += new FileSystemEventHandler(OnFileChanged);
        // Deleted is not subscribed, so removing a file raises nothing.
        _watcher.Renamed += new RenamedEventHandler(OnFileRenamed);
    }

    public static ConfigurationFileWatcher Create(string path)
    {
        return new ConfigurationFileWatcher(path);
    }

    /// <summary>
    /// FileSystemWatcher raises its events on a thread-pool thread, so subscribers run there, and a
    /// single save can produce several Changed events in a row.
    /// </summary>
    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        if (ConfigurationChanged != null)
        {
            ConfigurationChanged(this, new ConfigurationChangedEventArgs(e.FullPath));
        }
    }

    private void OnFileRenamed(object sender, RenamedEventArgs e)
    {
        if (ConfigurationChanged != null)
        {
            // Reports the new full path after the rename, not the old one.
            ConfigurationChanged(this, new ConfigurationChangedEventArgs(e.FullPath));
        }
    }

    /// <summary>
    /// Starts raising change events.
    /// </summary>
    public void Start()
    {
        _watcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Stops raising change events.
    /// </summary>
    public void Stop()
    {
        _watcher.EnableRaisingEvents = false;
    }

    public void Dispose()
    {
        // After Dispose the field is null, so Start and Stop must not be called afterwards.
        _watcher.Dispose();
        _watcher = null;
    }

    private static class ConfigurationAttributes
    {
        public const string RestartOnConfigurationChange = "restartOnConfigurationChange";
    }
}
