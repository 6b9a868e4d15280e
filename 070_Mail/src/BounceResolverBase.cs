/*
 * Holds format strings for error messages, each with a {0} placeholder, and a string hash that
 * XORs each UTF-16 character into a running value and multiplies after each step.
 */
using System;
using ComponentPro.Net.Mail;

internal static class ErrorMessages {
public const string BounceCategoryNotFound = "Bounce Category Code '{0}' not found.";
public const string BounceTypeNotFound = "Bounce Type Code '{0}' not found.";
public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
}

internal sealed class StringHash {
    // Fowler-Noll-Vo 32-bit algorithm for hashing strings.
    internal static uint ComputeHash(string s) {
        // A null string hashes to 0, while an empty string returns the starting value 2166136261
        // unchanged.
        uint hash = 0;
        if (s != null) {
            hash = 2166136261;
            for (int i = 0; i < s.Length; i++)
                hash = ((uint)s[i] ^ hash) * 16777619;
        }
        return hash;
    }
}
