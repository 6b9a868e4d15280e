/*
 * Splits a shell-style command line into arguments, options and a trailing redirection, then
 * expands $NAME references in the arguments from a string dictionary. One left-to-right pass
 * drives a small state machine. Unquoted spaces, '>' and '|' end the current token, quotes group
 * text, and a leading '-' or '--' starts short or long options. A backslash makes the next
 * character literal. Results go into separate lists plus one combined list in input order and are
 * read back through the getters, while c_4031394f looks up an option's value.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class c_db
{
    /// <summary>
    /// Holds each short option letter as its own entry and each long option without its dashes,
    /// e.g. "-la" gives "l" and "a", "--color=auto" gives "color=auto".
    /// </summary>
    private List<string> options;
    /// <summary>
    /// Arguments and options interleaved in the order read; arguments stay as written here because
    /// expansion later rewrites only the arguments list.
    /// </summary>
    private List<string> allArguments;
    /// <summary>
    /// Text from the first unquoted '&gt;' or '|' to the end of input, including that symbol; stays
    /// null when there is none.
    /// </summary>
    private string redirection;
    private List<string> arguments;
    /// <summary>
    /// The input text exactly as given, before parsing.
    /// </summary>
    private string commandLine;

    /// <summary>
    /// A null string becomes a null builder, so the main constructor raises the
    /// ArgumentNullException.
    /// </summary>
    public c_db(string input, Dictionary<string, string> environment, bool parseOptions)
        : this((input != null) ? new StringBuilder(input) : null, environment, parseOptions)
    {
    }

    /// <summary>
    /// Both input and environment are required; a null for either throws ArgumentNullException
    /// before any parsing.
    /// </summary>
    public c_db(StringBuilder input, Dictionary<string, string> environment, bool parseOptions)
        : base()
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }
        if (environment == null)
        {
            throw new ArgumentNullException("environment");
        }
        this.commandLine = input.ToString();
        this.arguments = new List<string>();
        this.options = new List<string>();
        this.allArguments = new List<string>();
        // quote is 0 outside quotes, 1 inside single quotes and 2 inside double quotes; escaped
        // applies to the next character only.
        c_db.ParserState state = c_db.ParserState.None;
        int quote = 0;
        bool escaped = false;
        StringBuilder token = new StringBuilder();
        int index = 0;
        // Example: ls -la --color=auto "my file" > out.txt gives arguments ls and my file, options
        // l, a and color=auto, and redirection "> out.txt".
        while (index < input.Length)
        {
            char ch = input[index];
            // Control characters other than tab are dropped, so they neither end nor join a token.
            if (ch < ' ' && ch != '\t')
            {
            }
            else
            {
                if (ch == '\t')
                {
                    // A tab counts as a space separator.
                    ch = ' ';
                }
                // kind picks the switch branch while ch is what gets stored; forcing kind to 'a'
                // routes the character to the default branch as literal text.
                char kind = ch;
                if (escaped)
                {
                    escaped = false;
                    kind = 'a';
                }
                // With option parsing off a dash is plain text, so "-x" becomes an argument.
                if (kind == '-' && !parseOptions)
                {
                    kind = 'a';
                }
                switch (kind)
                {
                    case ' ':
                    case '>':
                    case '|':
                        // Inside quotes, separators are literal, so "a b" stays one token.
                        if (quote > 0)
                        {
                            token.Append(ch);
                        }
                        else
                        {
                            // Once a redirection starts, everything to the end of input, spaces
                            // included, joins the redirection token.
                            if (state == c_db.ParserState.Redirection)
                            {
                                token.Append(ch);
                            }
                            else
                            {
                                // Short options were already stored one letter at a time, so only
                                // argument and long-option tokens are stored here.
                                if (state == c_db.ParserState.Argument)
                                {
                                    this.AddArgument(token.ToString());
                                }
                                else
                                {
                                    if (state == c_db.ParserState.LongOption)
                                    {
                                        this.AddOption(token.ToString());
                                    }
                                }
                                token.Length = 0;
                                // The '>' or '|' starts the redirection token itself, so the
                                // stored text keeps its leading symbol.
                                if (ch == '|' || ch == '>')
                                {
                                    state = c_db.ParserState.Redirection;
                                    token.Append(ch);
                                }
                                else
                                {
                                    state = c_db.ParserState.None;
                                }
                            }
                        }
                        break;
                    case '!':
                    default:
                        // An ordinary character outside any token starts a new argument.
                        if (state == c_db.ParserState.None)
                        {
                            state = c_db.ParserState.Argument;
                        }
                        // In a short-option run each character is its own option: "-la" adds "l"
                        // then "a".
                        if (state == c_db.ParserState.ShortOptions)
                        {
                            this.AddOption(ch.ToString());
                        }
                        else
                        {
                            token.Append(ch);
                        }
                        break;
                    case '"':
                    case '\'':
                        if (state == c_db.ParserState.None)
                        {
                            state = c_db.ParserState.Argument;
                        }
                        int quoteKind = (ch == '"') ? 2 : 1;
                        if (quote == 0)
                        {
                            quote = quoteKind;
                            // A quote right after a single dash switches to QuotedShortOptions, so
                            // later characters build a token instead of separate letters.
                            if (state == c_db.ParserState.ShortOptions)
                            {
                                state = c_db.ParserState.QuotedShortOptions;
                            }
                        }
                        else
                        {
                            // The other kind of quote inside a quoted span is literal, so "it's"
                            // keeps its apostrophe.
                            if (quote != quoteKind)
                            {
                                token.Append(ch);
                            }
                            else
                            {
                                // A doubled closing quote stands for one literal quote and keeps
                                // the span open: 'it''s' yields it's.
                                if (index + 1 < input.Length && input[index + 1] == ch)
                                {
                                    index++;
                                    token.Append(ch);
                                }
                                else
                                {
                                    quote = 0;
                                }
                            }
                        }
                        break;
                    case '-':
                        // A dash inside a token is literal, as in a-b or --dry-run.
                        if (state != c_db.ParserState.None)
                        {
                            token.Append(ch);
                        }
                        else
                        {
                            // "--" opens a long option and the second dash is skipped; a single
                            // dash opens a run of short options.
                            if (index < input.Length - 1 && input[index + 1] == ch)
                            {
                                state = c_db.ParserState.LongOption;
                                index++;
                            }
                            else
                            {
                                state = c_db.ParserState.ShortOptions;
                            }
                        }
                        break;
                    case '\\':
                        // The backslash itself is not stored; only the following character is,
                        // taken literally.
                        escaped = true;
                        break;
                }
            }
            index++;
        }
        // The last token has no trailing separator, so it is stored here by the same state rules.
        if (token.Length > 0)
        {
            if (state == c_db.ParserState.Argument)
            {
                this.AddArgument(token.ToString());
            }
            else
            {
                if (state == c_db.ParserState.LongOption)
                {
                    this.AddOption(token.ToString());
                }
                else
                {
                    if (state == c_db.ParserState.Redirection)
                    {
                        this.redirection = token.ToString();
                    }
                }
            }
        }
        // Expansion applies to each space-separated word of each argument, so a quoted argument
        // with spaces is handled word by word; options and the combined list keep their text as
        // read.
        if (environment != null)
        {
            for (int argIndex = 0; argIndex < this.arguments.Count; argIndex++)
            {
                string argument = this.arguments[argIndex];
                if (argument.IndexOf('$') >= 0)
                {
                    string[] words = argument.Split(new char[] { ' ' });
                    bool changed = false;
                    for (int wordIndex = 0; wordIndex < words.Length; wordIndex++)
                    {
                        string word = words[wordIndex];
                        if (word.Length >= 2)
                        {
                            // Example: with HOME = "/root", "$HOME/x" scans H, O, M, E, stops at
                            // '/', and becomes "/root/x".
                            int dollar = 0;
                            while ((dollar = word.IndexOf('$', dollar)) >= 0)
                            {
                                int end;
                                for (end = dollar + 1; end < word.Length; end++)
                                {
                                    char upper = char.ToUpper(word[end]);
                                    // Name characters are ASCII letters in either case (compared
                                    // after ToUpper), digits, '?' and '_'.
                                    if ((upper < 'A' || upper > 'Z') && (upper < '0' || upper > '9') && upper != '?' && upper != '_')
                                    {
                                        break;
                                    }
                                }
                                int nameLength = end - dollar - 1;
                                if (nameLength > 0)
                                {
                                    changed = true;
                                    string name = word.Substring(dollar + 1, nameLength);
                                    string value;
                                    if (!environment.TryGetValue(name, out value))
                                    {
                                        // Unknown names expand to nothing, e.g. "a$NOPE" becomes
                                        // "a".
                                        value = "";
                                    }
                                    word = word.Substring(0, dollar) + value + word.Substring(end);
                                    // Skipping past the inserted value stops a value that contains
                                    // '$' from being expanded again.
                                    dollar += value.Length;
                                }
                                else
                                {
                                    // A '$' with no name after it, as in "5$" or "$-", is kept and
                                    // the scan moves on.
                                    dollar++;
                                }
                            }
                            words[wordIndex] = word;
                        }
                    }
                    if (changed)
                    {
                        // An argument that expands to a single empty word, like "$NOPE", is
                        // removed, and argIndex steps back so the next argument is not skipped.
                        if (words.Length == 1 && words[0] == "")
                        {
                            this.arguments.RemoveAt(argIndex);
                            argIndex--;
                        }
                        else
                        {
                            this.arguments[argIndex] = string.Join(" ", words);
                        }
                    }
                }
            }
        }
    }
    
    private void AddArgument(string argument)
    {
        this.arguments.Add(argument);
        this.allArguments.Add(argument);
    }
    
    private void AddOption(string option)
    {
        this.options.Add(option);
        this.allArguments.Add(option);
    }
    
    /// <summary>
    /// Returns "" for a bare flag, the text after '=' for name=value, and null when name is null or
    /// nothing matches; the first match in stored order wins. With options "l" and "color=auto":
    /// "color" gives "auto", "l" gives "", "colo" gives null because the next character is 'r'.
    /// </summary>
    public string c_4031394f(string name)
    {
        if (name == null)
        {
            return null;
        }
        foreach (string option in this.options)
        {
            if (option.StartsWith(name))
            {
                if (option.Length == name.Length)
                {
                    return "";
                }
                if (option[name.Length] == '=')
                {
                    return option.Substring(name.Length + 1);
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Returns the live arguments list after expansion, so changes by the caller affect this
    /// parser.
    /// </summary>
    public List<string> get_SeldaniaListG1()
    {
        return this.arguments;
    }
    
    /// <summary>
    /// Returns the live options list.
    /// </summary>
    public List<string> get_SeldaniaListG11()
    {
        return this.options;
    }
    
    /// <summary>
    /// Returns the combined list in input order, with arguments as written before expansion.
    /// </summary>
    public List<string> get_SeldaniaListG12()
    {
        return this.allArguments;
    }
    
    /// <summary>
    /// Redirection text including its leading '&gt;' or '|', or null.
    /// </summary>
    public string get_SeldaniaString()
    {
        return this.redirection;
    }
    
    /// <summary>
    /// The original input text.
    /// </summary>
    public string get_SeldaniaString1()
    {
        return this.commandLine;
    }
    
    /// <summary>
    /// Redirection is final: once entered, no later character changes the state.
    /// </summary>
    private enum ParserState
    {
        None,
        Argument,
        ShortOptions,
        LongOption,
        QuotedShortOptions,
        Redirection
    }
}
