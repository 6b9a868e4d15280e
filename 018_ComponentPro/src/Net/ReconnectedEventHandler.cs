namespace ComponentPro.Net
{
    /// <summary>
    /// Represents the method that will handle the <see cref="E:ComponentPro.Net.IReconnectableClient.Reconnected"/> event.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void ReconnectedEventHandler(object sender, ReconnectedEventArgs e);
}
