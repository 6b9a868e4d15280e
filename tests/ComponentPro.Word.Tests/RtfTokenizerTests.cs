using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The RTF reader's tokenizer (RtfTokenReader, which RtfReader drives as RtfTokenizer over its character buffer RtfCharacterBuffer).
    public class RtfTokenizerTests
    {
        private static List<string> Tokens(string rtf, bool textMode)
        {
            RtfCharacterBuffer buffer = new RtfCharacterBuffer(new MemoryStream(Encoding.ASCII.GetBytes(rtf)));
            RtfTokenizer tokenizer = new RtfTokenizer(buffer);
            tokenizer.c_O60 = textMode;
            List<string> tokens = new List<string>();
            // RtfReader reads while c_FCC <= CharacterCount: the last read passes the end.
            string token = tokenizer.c_R60();
            while (buffer.c_FCC <= buffer.CharacterCount)
            {
                tokens.Add(token);
                token = tokenizer.c_R60();
            }
            return tokens;
        }

        [Fact]
        public void SplitsGroupsControlWordsEscapesAndText()
        {
            const string rtf = "{\\rtf1\\ansi{\\fonttbl{\\f0 Arial;}}\\pard\\b Hello\\b0  world, again\\par\n\\'e9t\\}}";
            // In text mode the space that ends a control word is dropped, spaces inside text stay.
            Assert.Equal(new[] { "{", "\\rtf1", "\\ansi", "{", "\\fonttbl", "{", "\\f0", "Arial", ";", "}", "}", "\\pard",
                "\\b", "Hello", "\\b0", " world, again", "\\par", "\n", "\\'e9t", "\\}", "}" }, Tokens(rtf, true));
            // Outside text mode the delimiting space stays with the text that follows.
            Assert.Contains(" Hello", Tokens(rtf, false));
        }
    }
}
