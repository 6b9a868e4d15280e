/// <summary>
/// Provides lexical unit for a text block in template script.
/// </summary>
/// <remarks>Any thing outside of markup brackets is a text block.</remarks>
internal class TextBlock : TemplateNode
{
	/// <summary>
	/// Holds text outside markup; the lexer has already removed comments and collapsed escaped
	/// delimiters in it.
	/// </summary>
	private readonly string _text;

	/// <summary>
	/// Returns the text block.
	/// </summary>
	public string Text
	{
		get { return _text; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="TextBlock"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the text block is started.</param>
	/// <param name="column">the column in source file where the text block is started.</param>
	/// <param name="position">the position in source file where the text block is started.</param>
	/// <param name="text">the text block.</param>
	public TextBlock(int line, int column, int position, string text) 
		: base(line, column, position, NodeKind.Text)
	{
		_text = text;
	}
}
