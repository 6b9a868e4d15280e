/// <summary>
/// Enumerates stream modes; only a single default value is defined.
/// </summary>
internal enum StreamMode {
	Default
}
