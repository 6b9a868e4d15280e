using System.Text.RegularExpressions;
using ComponentPro.Net.Mail;

/// <summary>
/// Contains a bounce classification rule.
/// </summary>
internal class BounceRule {
    /// <summary>
    /// A regex matching a bounce message.
    /// </summary>
    public Regex Regex;

    /// <summary>
    /// Bounce category.
    /// </summary>
    public BounceCategory Category;

    /// <summary>
    /// Bounce type.
    /// </summary>
    public BounceType Type;

    /// <summary>
    /// Whether it is a system failure.
    /// </summary>
    public bool IsSystemFailure;

    /// <summary>
    /// The part of the message to be matched within.
    /// </summary>
    public BounceSignaturePart SearchPart;

    /// <summary>
    /// Whether the rule is a bilt-in rule, or a customized rule.
    /// </summary>
    public bool BuiltIn;

    /// <summary>
    /// Creates a bounce rule with the specified parameters.
    /// </summary>
    /// <param name="regex"></param>
    /// <param name="category"></param>
    /// <param name="type"></param>
    /// <param name="isSystemFailure"></param>
    public BounceRule(string regex, BounceCategory category, BounceType type, bool isSystemFailure, BounceSignaturePart searchPart) {
        // The pattern is parsed once here, so an invalid pattern throws from this constructor and
        // no rule object is created. RegexOptions.Compiled trades a slower first build for faster
        // repeated matching across many messages.
        Regex = new Regex(regex, RegexOptions.Compiled);
        Category = category;
        Type = type;
        IsSystemFailure = isSystemFailure;
        SearchPart = searchPart;
        // Every rule made through this constructor counts as built-in; a caller adding a
        // customized rule has to clear this flag itself afterwards.
        BuiltIn = true;

    }
}
