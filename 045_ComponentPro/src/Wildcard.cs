using System;
namespace ComponentPro
{
    
/// <summary>
/// Matches strings against patterns where '*' stands for any run of characters and '?' for exactly
/// one character; '^' has a meaning only in IsPathMatch.
/// </summary>
internal static class Wildcard
{
    private const char PathAnchor = '^';

    internal static readonly char[] WildcardChars = new char[] { '*', '?' };

    /// <summary>
    /// Returns a value indicating whether the specified string matches a wildcard string. 
    /// </summary>
    /// <param name="wildcard">Wildcard.</param>
    /// <param name="input">String to check.</param>
    /// <returns>Value indicating whether the specified string matches a wildcard string.</returns>
    public static bool IsMatch( string wildcard, string input ) {
    	return IsMatch( wildcard, input, false );
    }

    /// <summary>
    /// Gets a value indicating whether the specified string matches a wildcard string with case-insensitice switch.
    /// </summary>
    /// <param name="wildcard">Wildcard.</param>
    /// <param name="input">String to check.</param>
    /// <param name="ignoreCase">Value indicating whether to ignore case.</param>
    /// <returns>Value indicating whether the specified string matches a wildcard string.</returns>
	public static bool IsMatch( string wildcard, string input, bool ignoreCase ) {
    	// if wildcard is null, "*.*" or "*", returns true.
		if( null == wildcard || ( wildcard.Length == 3 && String.CompareOrdinal( wildcard, "*.*" ) == 0 ) ||
        	( wildcard.Length == 1 && '*' == wildcard[0] ) ) {
            return true;
        }
		
		// With no '*' or '?' present, the pattern is compared as a plain string, so "com" matches
		// only "com" and never "a.com".
		if( wildcard.IndexOfAny( WildcardChars ) == -1 ) {
		    
		    // no wildcard characters, direct compare
            return String.Compare( input, wildcard, ignoreCase ) == 0 ;
        }
        if( input == null ) {
            return false;
        }
        		
        // check if ignore case is required
        if( ignoreCase ) {
		    // Both sides are lowered before the walk, so the character-by-character comparisons
		    // below can test plain equality.
		    wildcard = wildcard.ToLower();
    		input = input.ToLower();
		}
		
        int inputIndex = 0, wildcardIndex = 0;
        char ch;
        		
		// Compares up to the first *.
		while( inputIndex < input.Length && wildcardIndex < wildcard.Length && '*' != ( ch = wildcard[wildcardIndex] ) ) {
		    if( ch != input[inputIndex] && '?' != ch ) {
				return false;
            }

            wildcardIndex++;
            inputIndex++;
        }
        // The pattern ran out without meeting a '*', so the match holds only if the input is used
        // up too; "ab" against "abc" gives false.
        if( wildcardIndex == wildcard.Length ) {
            return input.Length == wildcard.Length;
        }
        int nextInputIndex = 0;
        int starIndex = 0;
    
        // Backtracking walk: starIndex marks the pattern position after the last '*', and
        // nextInputIndex is where the next retry starts in the input.
        while( inputIndex < input.Length ) {
		    if( wildcardIndex < wildcard.Length && wildcard[wildcardIndex] == '*' ) {
		        if( ( wildcardIndex++ >= wildcard.Length ) ) {
		            return true;
                }
                starIndex = wildcardIndex; 
                nextInputIndex = inputIndex + 1;
		    } else {
		        if (  wildcardIndex < wildcard.Length && ( wildcard[wildcardIndex] == input[inputIndex] || wildcard[wildcardIndex] == '?' ) ) {
		            wildcardIndex++;
		            inputIndex++;
		            continue;
                }
		        // On a mismatch, the last '*' takes one more input character and the rest of the
		        // pattern is tried again from starIndex.
		        wildcardIndex = starIndex ; 
                inputIndex = nextInputIndex++;
            }         
        }
        // Trailing stars match the empty remainder, so "a*" matches "a".
        while( wildcardIndex < wildcard.Length && wildcard[wildcardIndex] == '*' )
        	wildcardIndex++;
        
        return wildcardIndex >= wildcard.Length;
    }

    /// <summary>
    /// Path-aware matching: a single '*' stops at the separator, "**" crosses separators, and '^'
    /// marks a point that must fall on a separator. Only separators[0] is used, so the array must
    /// hold at least one element.
    /// </summary>
    public static bool IsPathMatch( string wildcard, string input, char[] separators, bool ignoreCase ) {
        char separator = separators[0];

        // if wildcard is null, returns true.
		if( null == wildcard )
            return true;

        // if test string is empty, return false if there's still wildcard.
        if( 0 == input.Length && wildcard.Length > 0 ) {
            return false;
        }
        
        // check if ignore case is required
        if( ignoreCase ) {
		    wildcard = wildcard.ToLower();
    		input = input.ToLower();
		}
		        
        // the checking flags
        int inputIndex = 0, wildcardIndex = 0, inputAnchor = 0, wildcardAnchor = 0; 
        char ch;
        char stopChar = '\0'; 

        // The outer loop starts over each time a single '*' reaches a separator in the input. The
        // anchors record where the restarted segment begins in the input and the pattern.
        while( true ) {
		    // Compares up to the next *.
		    while( inputIndex < input.Length && wildcardIndex < wildcard.Length && '*' != ( ch = wildcard[wildcardIndex] ) )
            {
            	if( stopChar == ch )
            	{
            		stopChar = '\0';
            	}
		        if( ch != input[inputIndex] && '?' != ch ) {
				    return false;
                }

                wildcardIndex++;
		        inputIndex++;   				           
            }
     
            if( wildcardIndex == wildcard.Length ) {                
                // The lengths are compared from the anchors on, so only the current segment has to
                // line up.
                return input.Length - inputAnchor == wildcard.Length - wildcardAnchor;
            }               
        
            int nextInputIndex = 0, starIndex = 0; 
            bool restart = false;
    
            while( inputIndex < input.Length ) { 
		        if( wildcardIndex < wildcard.Length && ( ch = wildcard[wildcardIndex] ) == '*' ) {
		            // With "**", the first star is skipped and stopChar is cleared, so this star
		            // can span separators.
		            if( wildcardIndex < wildcard.Length - 1 && wildcard[ wildcardIndex + 1 ] == '*' ) {
	        		    stopChar = '\0';
	        		    wildcardIndex ++; // skip last '*', same as typical unix wildcard
		            } else {
		        	    // stops at the separator, check it in next iterator. 
		        	    stopChar = separator;
		            }

		            if( ( wildcardIndex++ >= wildcard.Length ) ) {
		                return true;
                    }
                
                    starIndex = wildcardIndex; 
                    nextInputIndex = inputIndex + 1;
                    continue;
		        }
                
                if( wildcardIndex < wildcard.Length && ( wildcard[wildcardIndex] == input[inputIndex] || wildcard[wildcardIndex] == '?' ) ) {
      	            wildcardIndex++;
    	            inputIndex++;

                    // After a matched character, a '^' asks for a separator at this point. A
                    // doubled "^^" makes the walk step over one '^'.
                    if( wildcardIndex < wildcard.Length && wildcard[ wildcardIndex ] == '^' ) {
                        if( wildcardIndex < wildcard.Length - 1 && wildcard[ wildcardIndex + 1 ] == '^' ) {
                            wildcardIndex++;
                            continue;
                        }
                            
            	        stopChar = separator;
                        if( ++wildcardIndex < wildcard.Length && ( ch = wildcard[ wildcardIndex ] ) == stopChar ) {
                        	stopChar = '\0';
                        }
                    }
                    continue;
                }
                
		        wildcardIndex = starIndex ; 
                inputIndex = nextInputIndex ++ ;
                if( inputIndex > 0 && input[ inputIndex - 1 ] == stopChar ) {
                	return false;
                }

                // A single '*' may not take a separator: the pattern must hold the same separator
                // at its resume point, or the match fails.
                if( inputIndex < input.Length && input[ inputIndex ] == stopChar ) {
                	if( wildcardIndex >= wildcard.Length || wildcard[ wildcardIndex ] != stopChar )
                	{
                		return false;
                	}
                	
                	inputAnchor = inputIndex;
                	wildcardAnchor = wildcardIndex;
                	restart = true;
                	break;
                }
            }

            if( !restart ) {
                break;
            }
        }
        // At most one trailing star group is consumed here, and a lone or double star at the end
        // matches whatever input is left.
        while( wildcardIndex < wildcard.Length )
        {
        	ch = wildcard[ wildcardIndex ];
        	if( ch != '*' )
        	{
        		break;
        	}
        	
        	if( wildcardIndex < wildcard.Length - 1 && wildcard[ wildcardIndex + 1 ] == '*' ) {
        		stopChar = '\0';
        		wildcardIndex++; // skip last '*', same as typical unix wildcard
        	} else {
        		// stop at the separator, check it in next iterator. 
        		stopChar = separator;
        	}
        	 
        	wildcardIndex++;
        	break;
        }
        
        if( wildcardIndex >= wildcard.Length ) {
            return true;
        }
        
        // A pattern left with a single '^' after the whole input is used counts as a match. A
        // doubled '^' does not.
        if( inputIndex >= input.Length && input.Length > 0) {
            if( wildcard[ wildcardIndex ] == '^' &&
                wildcardIndex < wildcard.Length && wildcard[ wildcardIndex ] == '^' ) {
                if( wildcardIndex < wildcard.Length - 1 && wildcard[ wildcardIndex + 1 ] == '^' ) {
                    wildcardIndex++;
                    return false;
                }

                return true;
            }
        } 
        return false;
    }
}

}
