/// <summary>
/// A parameterless function returning T. BeginExecute runs it on a new thread, and EndExecute waits
/// for its value.
/// </summary>
internal delegate T AsyncFunction<T>();
