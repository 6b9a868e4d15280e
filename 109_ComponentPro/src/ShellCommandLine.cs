/*
 * Splits a shell-style command line into arguments, options and a trailing redirection using a
 * small state machine. It then expands $NAME references in the arguments from the supplied
 * environment. Quotes, backslash escapes and doubled quote characters are handled during the scan,
 * and options are recognized only when parseOptions is true. Items holds arguments and options
 * together in input order, and all results are fixed once the constructor finishes.
 */
using System;

using System.Collections.Generic;

using System.Text;

internal class ShellCommandLine
{
	/// <summary>
	/// Redirection absorbs the rest of the input once a '&gt;' or '|' appears outside quotes.
	/// </summary>
	private enum TokenState
	{
		None,
		Argument,
		ShortOptions,
		LongOption,
		QuotedShortOptions,
		Redirection
	}

	private List<string> options;

	private List<string> items;

	private string redirection;

	private List<string> arguments;

	private string commandLine;

	public ShellCommandLine(string input, Dictionary<string, string> environment, bool parseOptions): this(input != null ? new StringBuilder(input) : null, environment, parseOptions)
	{}

	public ShellCommandLine(StringBuilder input, Dictionary<string, string> environment, bool parseOptions)
	{
		if(input == null)
			throw new ArgumentNullException("input");
		if(environment == null)
			throw new ArgumentNullException("environment");
		commandLine = input.ToString();
		arguments = new List<string>();
		options = new List<string>();
		items = new List<string>();
		TokenState state = TokenState.None;
		int quote = 0;
		bool escaped = false;
		StringBuilder token = new StringBuilder();
		for(int position = 0;position < input.Length;position++)
		{
			char current = input[position];
			// Control characters other than tab are dropped, and tab acts as a space.
			if(current < ' ')
			{
				if(current != '\t')
					continue;
				current = ' ';
			}
			char kind = current;
			// An escaped character is classified as an ordinary letter, so it cannot end a token
			// or open a quote, but its real character is still appended.
			if(escaped)
			{
				escaped = false;
				kind = 'a';
			}
			if(kind == ' ' || kind == '>' || kind == '|')
			{
				// Inside quotes or a redirection, separators are kept literally. For example, "a >
				// b c" gives the argument "a" and the redirection "> b c".
				if(quote > 0 || state == TokenState.Redirection)
				{
					token.Append(current);
					continue;
				}
				if(state == TokenState.Argument)
					AddArgument(token.ToString());
				else if(state == TokenState.LongOption)
					AddOption(token.ToString());
				token.Length = 0;
				if(current == '>' || current == '|')
				{
					state = TokenState.Redirection;
					token.Append(current);
				}
				else 
					state = TokenState.None;
			}
			else if(kind == '"' || kind == '\'')
			{
				if(state == TokenState.None)
					state = TokenState.Argument;
				// Double quotes are kind 2 and single quotes kind 1. A quote of the other kind
				// inside an open quote is literal. A doubled closing quote adds one literal quote,
				// so 'it''s' yields it's.
				int quoteKind = current == '"'?2:1;
				if(quote == 0)
				{
					quote = quoteKind;
					if(state == TokenState.ShortOptions)
						state = TokenState.QuotedShortOptions;
				}
				else if(quote != quoteKind)
					token.Append(current);
				else if(position + 1 < input.Length && input[position + 1] == current)
				{
					position++;
					token.Append(current);
				}
				else 
					quote = 0;
			}
			else if(kind == '-' && parseOptions)
			{
				// A dash inside a token is literal. "--" consumes both dashes and starts a long
				// option, while a single dash makes each following letter its own option. With
				// parseOptions, "-ab --name=x" gives the options "a", "b" and "name=x".
				if(state != TokenState.None)
					token.Append(current);
				else if(position < input.Length - 1 && input[position + 1] == current)
				{
					state = TokenState.LongOption;
					position++;
				}
				else 
					state = TokenState.ShortOptions;
			}
			else if(kind == '\\')
				escaped = true;
			else 
			{
				if(state == TokenState.None)
					state = TokenState.Argument;
				if(state == TokenState.ShortOptions)
					AddOption(current.ToString());
				else 
					token.Append(current);
			}
		}
		// Flushes the last token. Because the Redirection state swallows the rest of the line,
		// only this flush can set the redirection.
		if(token.Length > 0)
			if(state == TokenState.Argument)
				AddArgument(token.ToString());
			else if(state == TokenState.LongOption)
				AddOption(token.ToString());
			else if(state == TokenState.Redirection)
				redirection = token.ToString();
		// Each argument containing '$' is split on spaces. In each word, a name made of letters,
		// digits, '?' or '_' is replaced by its environment value, or by "" if unknown, and the
		// lookup uses the name's original case. With HOME=/u, "$HOME/x" becomes "/u/x".
		if(environment != null)
			for(int index = 0;index < arguments.Count;index++)
			{
				string argument = arguments[index];
				if(argument.IndexOf('$') >= 0)
				{
					string[] words = argument.Split(new char[]{' '});
					bool changed = false;
					for(int wordIndex = 0;wordIndex < words.Length;wordIndex++)
					{
						string word = words[wordIndex];
						// Words shorter than two characters, such as a lone "$", are left as they
						// are.
						if(word.Length >= 2)
						{
							int start = 0;
							while(true)
							{
								start = word.IndexOf('$', start);
								if(start < 0)
									break;
								int end = start + 1;
								int length;
								for(;end < word.Length;end++)
								{
									char ch = char.ToUpper(word[end]);
									if((ch < 'A' || ch > 'Z') && ((ch < '0' || ch > '9') && (ch != '?' && ch != '_')))
										break;
								}
								length = end - start - 1;
								if(length > 0)
								{
									changed = true;
									string name = word.Substring(start + 1, length);
									string value;
									if(!environment.TryGetValue(name, out value))
										value = "";
									word = word.Substring(0, start) + value + word.Substring(end);
									// Moving past the inserted value stops a '$' inside a
									// substituted value from being expanded again.
									start += value.Length;
								}
								else 
									start++;
							}
							words[wordIndex] = word;
						}
					}
					// An argument that expands to a single empty word, such as "$UNSET", is
					// removed, and index steps back so the next argument is not skipped.
					if(changed)
						if(words.Length == 1 && words[0] == "")
						{
							arguments.RemoveAt(index);
							index--;
						}
						else 
							arguments[index] = string.Join(" ", words);
				}
			}
	}

	private void AddArgument(string value)
	{
		arguments.Add(value);
		items.Add(value);
	}

	private void AddOption(string value)
	{
		options.Add(value);
		items.Add(value);
	}

	/// <summary>
	/// Matches by prefix. An option exactly equal to name returns "", "name=value" returns "value",
	/// other options sharing the prefix are skipped, and no match returns null. With the option
	/// "verbose", GetOption("verb") returns null because the character after the prefix is 'o', not
	/// '='.
	/// </summary>
	public string GetOption(string name)
	{
		if(name == null)
			return null;
		foreach(string option in options)
			if(option.StartsWith(name))
			{
				if(option.Length == name.Length)
				{
					string empty = "";
					return empty;
				}
				if(option[name.Length] == '=')
				{
					string value = option.Substring(name.Length + 1);
					return value;
				}
			}
		return null;
	}

	public List<string> Arguments
	{
		get { return arguments; }
	}

	public List<string> Options
	{
		get { return options; }
	}

	public List<string> Items
	{
		get { return items; }
	}

	public string Redirection
	{
		get { return redirection; }
	}

	public string CommandLine
	{
		get { return commandLine; }
	}
}
