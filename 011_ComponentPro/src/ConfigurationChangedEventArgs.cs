/*
 * Event data carrying the full path of the file whose change, creation or rename raised
 * ConfigurationFileWatcher.ConfigurationChanged.
 */
using System;

/// <summary>
/// Carries the path of a configuration file that has changed.
/// </summary>
internal class ConfigurationChangedEventArgs : EventArgs
{
    private string _fileName;

    internal ConfigurationChangedEventArgs(string fileName)
    {
        _fileName = fileName;
    }

    /// <summary>
    /// Gets the full path of the changed file.
    /// </summary>
    public string FileName
    {
        get { return _fileName; }
    }
}
