/// <summary>
/// Tests whether received text ends with one of a fixed set of prompt strings, allowing only '\r',
/// '\n' or characters accepted by matcher.c_a71ef1ff after it. Create returns null instead of an
/// instance when no prompts are given, so callers must check for null.
/// </summary>
internal class PromptMatcher
{
    readonly string[] prompts;
    readonly c_q matcher;

    private PromptMatcher(c_bx options, string[] values)
    {
        matcher = new c_q(options);
        prompts = new string[values.Length];
        for (int i = 0; i < prompts.Length; i++)
        {
            string text = values[i];
            prompts[i] = text;
        }
    }

    public static PromptMatcher Create(c_bx options, string[] values)
    {
        if (values != null && values.Length > 0)
        {
            return new PromptMatcher(options, values);
        }
        return null;
    }

    public bool IsMatch(string received)
    {
        for (int i = 0; i < prompts.Length; i++)
        {
            string text = prompts[i];
            // Only the last occurrence of each prompt is tested. For example, "$ " in "a$ b$ \r\n"
            // is found at index 4, and the trailing "\r\n" passes.
            int num = received.LastIndexOf(text);
            if (num >= 0)
            {
                matcher.c_61854da3();
                bool matched = true;
                int j;
                for (j = num + text.Length; j < received.Length; j++)
                {
                    if (received[j] != '\r' && received[j] != '\n' && !matcher.c_a71ef1ff(received[j]))
                    {
                        matched = false;
                        break;
                    }
                }
                if (matched)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
