/*
 * Locates spans between double quotes in a string, skipping quotes that are backslash-escaped or
 * doubled. Find returns the first span from a position, Next continues after its end, and Contains
 * and IsBefore test positions against the inclusive bounds.
 */
using System;
internal class QuotedSpan {
    private int start;
    private int end;
    public static QuotedSpan Find(string text, int startIndex) {
        int open = FindQuote(text, startIndex);
        if (open < 0) {
            return null;
        }
        QuotedSpan span = new QuotedSpan();
        span.start = open;
        span.end = FindQuote(text, open + 1);
        if (span.end > span.start) {
            return span;
        }
        // An opening quote with no closing one ends in c_KK rather than null.
        throw new c_KK("Provided data string is not in correct format, unclosed string quotes found.");
    }
    private static int FindQuote(string text, int startIndex) {
        if (startIndex >= text.Length) {
            return -1;
        }
        int index = startIndex;
        do {
            index = text.IndexOf('"', index);
            // A quote is accepted at position 0, as an unescaped last character, or when neither
            // escaped nor doubled. For x="a\"b" from 0 this returns 2; from 3 it skips the escaped
            // quote at 5 and returns 7.
            if (index < 0 || index == 0 || index == text.Length - 1 && !IsEscaped(text, index) || !IsDoubled(text, index) && !IsEscaped(text, index)) {
                return index;
            }
            if (IsEscaped(text, index)) {
                index++;
            } else if (IsDoubled(text, index)) {
                index += 2;
            } else {
                throw new c_KK("This is ");
            }
        } while (index < text.Length);
        return -1;
    }
    private static bool IsEscaped(string text, int index) {
        int previous = index - 1;
        return previous >= 0 && text[previous] == '\\';
    }
    private static bool IsDoubled(string text, int index) {
        int next = index + 1;
        return next < text.Length && text[next] == '"';
    }
    public bool Contains(int index) {
        return start <= index && !(index > end);
    }
    public bool IsBefore(int index) {
        return end < index;
    }
    public QuotedSpan Next(string text) {
        return Find(text, end + 1);
    }
}
