/// <summary>
/// Delegate for converter events, taking the sender and a c_ATO argument.
/// </summary>
internal delegate void ConverterEventHandler(object sender, c_ATO e);
