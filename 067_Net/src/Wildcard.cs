using System;

/// <summary>
/// Wildcard
/// </summary>
internal static class Wildcard
{
  #region Constants

  /// <summary>
  /// The stop character ('^')
  /// </summary>
  private const char StopChar = '^';

  #endregion Constants

  /// <summary>
  /// Matches the specified name to the pattern.
  /// </summary>
  /// <param name="pattern">The pattern.</param>
  /// <param name="name">The name.</param>
  public static bool Match(string pattern, string name)
  {
    // Case-sensitive by default.
    return Match(pattern, name, false);
  }

  /// <summary>
  /// Matches the specified name to the pattern.
  /// </summary>
  /// <param name="pattern">The pattern.</param>
  /// <param name="name">The name.</param>
  /// <param name="ignoreCase">Whether or not to ignore the case</param>
  public static bool Match(string pattern, string name, bool ignoreCase)
  {
    // A null pattern, "*" or "*.*" matches any name without looking at it, so "*.*" also matches
    // names with no dot.
    if (pattern == null || (pattern.Length == 3 && string.CompareOrdinal(pattern, "*.*") == 0) || (pattern.Length == 1 && pattern[0] == '*'))
    {
      return true;
    }
    // Without '*' or '?' this is a whole-string comparison, so "com" does not match "example.com".
    if (pattern.IndexOfAny(WildcardChars) == -1)
    {
      return string.Compare(name, pattern, ignoreCase) == 0;
    }
    if (name == null)
    {
      return false;
    }
    // Both sides are lowered with the current culture before the character-by-character loop; the
    // plain comparison above relies on the ignoreCase flag instead.
    if (ignoreCase)
    {
      pattern = pattern.ToLower();
      name = name.ToLower();
    }

    var nameIndex = 0;
    var patternIndex = 0;
    char current;

    // Literal prefix before the first '*': each character must be equal or faced by '?'. Example:
    // "ex?mple*" passes "example.com" through its first seven characters.
    while (nameIndex < name.Length && patternIndex < pattern.Length && (current = pattern[patternIndex]) != '*')
    {
      if (current != name[nameIndex] && current != '?')
      {
        return false;
      }

      nameIndex++;
      patternIndex++;
    }

    // No '*' was reached, so the lengths must agree; "ab?" fails against "abcd".
    if (patternIndex == pattern.Length)
    {
      return name.Length == pattern.Length;
    }

    // Backtrack state: where the pattern resumes after the last '*', and the next name position
    // that '*' will try to absorb.
    var backtrackName = 0;
    var backtrackPattern = 0;

    while (nameIndex < name.Length)
    {
      if (patternIndex < pattern.Length && pattern[patternIndex] == '*')
      {
        // The increment steps past the '*'; the check is made on the old index, which the loop
        // guard keeps in range, so this return is never taken.
        if (patternIndex++ >= pattern.Length)
        {
          return true;
        }
        backtrackPattern = patternIndex;
        backtrackName = nameIndex + 1;
      }
      else
      {
        if (patternIndex < pattern.Length && (pattern[patternIndex] == name[nameIndex] || pattern[patternIndex] == '?'))
        {
          patternIndex++;
          nameIndex++;
          continue;
        }
        // Mismatch: return to just after the last '*' and let it swallow one more name character.
        // If no '*' has been seen yet both values are 0, which restarts the scan from the front.
        patternIndex = backtrackPattern;
        nameIndex = backtrackName++;
      }
    }

    // Trailing stars match the empty rest of the name, so "ab*" matches "ab".
    while (patternIndex < pattern.Length && pattern[patternIndex] == '*')
    {
      patternIndex++;
    }

    return patternIndex >= pattern.Length;
  }

  /// <summary>
  /// Matches the specified name to the pattern.
  /// pattern^ = wildcard to end up match "abc/"  is := "abc/**"
  /// pattern^^ = no wildcard to end up
  /// not results in not matching ^
  /// </summary>
  /// <param name="pattern">The pattern.</param>
  /// <param name="name">The name.</param>
  /// <param name="pathSep">The path separators; the first one is used.</param>
  /// <param name="ignoreCase">Whether or not to ignore the case</param>
  public static bool MatchPath(string pattern, string name, char[] pathSep, bool ignoreCase)
  {
    // Read before the null check, so pathSep must have at least one element even when pattern is
    // null.
    var separator = pathSep[0];

    if (pattern == null)
    {
      return true;
    }

    // An empty name never matches a non-empty pattern, even "*".
    if (name.Length == 0 && pattern.Length > 0) return false;

    if (ignoreCase)
    {
      pattern = pattern.ToLower();
      name = name.ToLower();
    }

    var nameIndex = 0;
    var patternIndex = 0;

    char current;
    // stop holds the separator that a single '*' may not cross; '\0' means no limit.
    char stop = '\0';
    var nameOffset = 0;
    var patternOffset = 0;

    while (true)
    {
      #region First for loop, scans until first star

      for (; nameIndex < name.Length && patternIndex < pattern.Length; //also has ^ flag support
          nameIndex++, patternIndex++)
      {
        if ((current = pattern[patternIndex]) == '*')
        {
          break;
        }
        if (stop == current)
          stop = '\0';
        if (current != name[nameIndex] && current != '?')
        {
          return false;
        }
      }

      #endregion First for loop, scans until first star

      if (patternIndex == pattern.Length)
      {
        // After a restart only the part after the offsets is compared, so lengths are measured
        // from there.
        return name.Length - nameOffset == pattern.Length - patternOffset;
      }

      #region Second for loop

      var backtrackName = 0;
      var backtrackPattern = 0;
      var restart = false;

      while (nameIndex < name.Length)
      {
        if (patternIndex < pattern.Length && (current = pattern[patternIndex]) == '*') //Star Support
        {
          // "**" clears the stop, so the star may run over separators; a single '*' sets stop to
          // the separator.
          if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '*') //Double Star Support
          {
            stop = '\0';
            patternIndex++; // if there is two consecutive wildcard empty but no end ^ setter it
          }
          else
          {
            // if there is one wildcard make it stop at every separator
            stop = separator;
          }
          if (patternIndex++ >= pattern.Length)
          {
            return true;
          }
          backtrackPattern = patternIndex;
          backtrackName = nameIndex + 1;
        }
        else
        {
          if (patternIndex < pattern.Length && (pattern[patternIndex] == name[nameIndex] || pattern[patternIndex] == '?')) //Question support
          {
            patternIndex++;
            nameIndex++;
            // A '^' following a matched character sets the stop; "^^" skips the first '^' and sets
            // nothing.
            if (patternIndex < pattern.Length && pattern[patternIndex] == '^') //Stop support
            {
              if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '^')
              {
                patternIndex++; //No set stop flag
                continue;
              }
              else
              {
                stop = separator;
                // Reads the character after '^'; a pattern that ends in a single '^' reads '\0'.
                current = ++patternIndex < pattern.Length ? pattern[patternIndex] : '\0';
                if (current != stop) //Set stop flag
                  continue;
                else
                {
                  stop = '\0';
                  continue;
                }
              }
            }
            continue;
          }

          patternIndex = backtrackPattern;
          nameIndex = backtrackName++;
          if (nameIndex > 0 && name[nameIndex - 1] == stop)
            return false;
          // The backtracked name position lands on the stop character: a single '*' may not pass
          // it unless the pattern also has the separator next.
          if (nameIndex < name.Length && name[nameIndex] == stop) //Stop Support
          {
            if (patternIndex >= pattern.Length || pattern[patternIndex] != stop) //Stop
              return false;
            else
            {
              // The scan restarts from the separator with the prefix before it treated as
              // consumed.
              nameOffset = nameIndex;
              patternOffset = patternIndex;

              restart = true;
              break;
            }
          }
        }
      }

      #endregion Second for loop

      if (!restart)
      {
        break;
      }
    }

    #region Finish up

    // Only the first trailing star is consumed, setting the stop like the loop above.
    for (; patternIndex < pattern.Length; patternIndex++)
    {
      if ((current = pattern[patternIndex]) != '*')
      {
        break;
      }
      if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '*') //Double Star Support
      {
        stop = '\0';
        patternIndex++; // if there is two consecutive wildcard empty but no end ^ setter it
      }
      else
      {
        // if there is one wildcard make it stop at every separator
        stop = separator;
      }
      patternIndex++;
      break;
    }

    if (patternIndex >= pattern.Length)
    {
      return true;
    }

    // change the caracter of the ^ in "ab^" to "ab^^" to remove this action
    if (nameIndex >= name.Length && name.Length > 0 && pattern[patternIndex] == '^' && patternIndex < pattern.Length && pattern[patternIndex] == '^') // has ^ flag, try close it
      if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '^') // ^^ case
      {
        patternIndex++; //discard
        return false;
      }
      else
      {
        return true;
      }

    return false; //No match

    #endregion Finish up
  }

  /// <summary>
  /// Checked in Match to choose between plain comparison and wildcard scanning.
  /// </summary>
  internal static readonly char[] WildcardChars = { '*', '?' };
}
