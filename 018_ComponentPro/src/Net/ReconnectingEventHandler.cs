namespace ComponentPro.Net
{
    /// <summary>
    /// Represents the method that will handle the <see cref="E:ComponentPro.Net.IReconnectableClient.Reconnecting"/> event and the <see cref="E:ComponentPro.Net.IReconnectableClient.Reconnecting"/> event.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void ReconnectingEventHandler(object sender, ReconnectingEventArgs e);
}
