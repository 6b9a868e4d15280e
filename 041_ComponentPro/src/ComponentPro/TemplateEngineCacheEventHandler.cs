namespace ComponentPro
{
    /// <summary>
    /// Handles the events fired by a particular cache engine.
    /// </summary>
    /// <param name="sender">The object which fired the event.</param>
    /// <param name="e">Information about the event.</param>
    public delegate void TemplateEngineCacheEventHandler(
        object sender,
        TemplateEngineCacheEventArgs e
    );
}
