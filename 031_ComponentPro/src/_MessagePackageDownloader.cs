/// <summary>
/// Delegate for download events, taking the sender and a c_YSO argument.
/// </summary>
internal delegate void DownloadEventHandler(object sender, c_YSO e);
