namespace ComponentPro.IO
{
    /// <summary>
    /// Represents the methods that will handle the <see cref="E:ComponentPro.IO.FileSystem.TransferQueueStateChanged"/> events.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void TransferQueueStateChangedEventHandler(object sender, TransferQueueStateChangedEventArgs e);
}
