using System.IO;
using System.Text;

/// <summary>
/// The character source of the RTF reader (RtfReader's buffer, read by the tokenizer RtfTokenReader): the bytes of the
/// stream as characters (RTF is 7-bit text; other characters come as escapes), one at a time or as a run of plain
/// text. c_FCC counts the characters read; at the end ReadChar returns '\0' and still counts, so a reader that loops
/// while c_FCC &lt;= CharacterCount stops one read past the end.
/// </summary>
internal class RtfCharacterBuffer
{
    private readonly string text;
    private int position;

    public RtfCharacterBuffer(Stream stream)
    {
        MemoryStream buffer = new MemoryStream();
        stream.CopyTo(buffer);
        text = Encoding.GetEncoding(28591).GetString(buffer.ToArray());
    }

    /// <summary>
    /// Gets the number of characters read.
    /// </summary>
    public int c_FCC
    {
        get { return position; }
    }

    /// <summary>
    /// Gets the number of characters in the stream.
    /// </summary>
    public int CharacterCount
    {
        get { return text.Length; }
    }

    /// <summary>
    /// Reads the next character ('\0' past the end).
    /// </summary>
    public char ReadChar()
    {
        char c = position < text.Length ? text[position] : '\0';
        position++;
        return c;
    }

    /// <summary>
    /// Reads a run of plain text: the characters up to the next backslash, brace, semicolon or line break, which stays
    /// unread.
    /// </summary>
    public string ReadPlainText()
    {
        if (position >= text.Length)
            return string.Empty;
        int start = position;
        while (position < text.Length && "\\{};\r\n".IndexOf(text[position]) < 0)
            position++;
        return text.Substring(start, position - start);
    }
}
