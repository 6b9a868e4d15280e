/// <summary>
/// Mutable record of list layout progress: position, text, marker status and height.
/// </summary>
internal class ListLayoutState {
    public bool Completed;
    public float Y;
    public string Text;
    public string MarkerText;
    public bool MarkerWritten;
    public float MarkerWidth;
    public float Height;
}
