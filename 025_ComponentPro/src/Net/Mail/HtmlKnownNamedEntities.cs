/*
 * Turns the text between an HTML character reference's '&' and ';' into the characters it stands
 * for. A lookup table is filled once by the static constructor and only read afterwards. GetEntity
 * tries three things in order. First it tries a numeric reference of the form '#' plus a number.
 * If that fails, it looks the name up in the table. If that fails too, it rebuilds the reference
 * text, so unknown references stay in the output unchanged. Callers pass the name without the '&'
 * and ';', because the fallback adds both back.
 */
namespace ComponentPro.Net.Mail
{
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

    using System.Collections.Generic;


      /// <summary>
      /// Known Named Html Entities and the format is EntityName=Value 
      /// </summary>
      static class HtmlKnownNamedEntities
      {
          /// <summary>
          /// Maps entity names to their replacement text. It uses the default ordinal comparer, so
          /// lookups are case-sensitive: "Auml" and "auml" are separate keys, and "AMP" finds
          /// nothing and comes back as "&amp;AMP;". Only the static constructor writes to it.
          /// </summary>
          private static Dictionary<string, string> _entities = new Dictionary<string, string>();

          /// <summary>
          /// Runs once, before GetEntity is first used. Dictionary.Add throws on a duplicate key,
          /// so adding a name that is already listed would make type initialization fail, and every
          /// later call to GetEntity would then throw TypeInitializationException.
          /// </summary>
          static HtmlKnownNamedEntities()
          {
              // These first five entries are the characters that have meaning in markup itself:
              // the quote marks, ampersand, and angle brackets.
              _entities.Add("quot", "\"");
              _entities.Add("amp", "&");
              _entities.Add("apos", "'");
              _entities.Add("lt", "<");
              _entities.Add("gt", ">");
              _entities.Add("nbsp", " ");
              _entities.Add("iexcl", "¡");
              _entities.Add("cent", "¢");
              _entities.Add("pound", "£");
              _entities.Add("curren", "¤");
              _entities.Add("yen", "¥");
              _entities.Add("brvbar", "¦");
              _entities.Add("sect", "§");
              _entities.Add("uml", "¨");
              _entities.Add("copy", "©");
              _entities.Add("ordf", "ª");
              _entities.Add("laquo", "«");
              _entities.Add("not", "¬");
              _entities.Add("shy", "\u00AD");
              _entities.Add("reg", "®");
              _entities.Add("macr", "¯");
              _entities.Add("deg", "°");
              _entities.Add("plusmn", "±");
              _entities.Add("sup2", "²");
              _entities.Add("sup3", "³");
              _entities.Add("acute", "´");
              _entities.Add("micro", "µ");
              _entities.Add("para", "¶");
              _entities.Add("middot", "·");
              _entities.Add("cedil", "¸");
              _entities.Add("sup1", "¹");
              _entities.Add("ordm", "º");
              _entities.Add("raquo", "»");
              _entities.Add("frac14", "¼");
              _entities.Add("frac12", "½");
              _entities.Add("frac34", "¾");
              _entities.Add("iquest", "¿");
              _entities.Add("Agrave", "À");
              _entities.Add("Aacute", "Á");
              _entities.Add("Acirc", "Â");
              _entities.Add("Atilde", "Ã");
              _entities.Add("Auml", "Ä");
              _entities.Add("Aring", "Å");
              _entities.Add("AElig", "Æ");
              _entities.Add("Ccedil", "Ç");
              _entities.Add("Egrave", "È");
              _entities.Add("Eacute", "É");
              _entities.Add("Ecirc", "Ê");
              _entities.Add("Euml", "Ë");
              _entities.Add("Igrave", "Ì");
              _entities.Add("Iacute", "Í");
              _entities.Add("Icirc", "Î");
              _entities.Add("Iuml", "Ï");
              _entities.Add("ETH", "Ð");
              _entities.Add("Ntilde", "Ñ");
              _entities.Add("Ograve", "Ò");
              _entities.Add("Oacute", "Ó");
              _entities.Add("Ocirc", "Ô");
              _entities.Add("Otilde", "Õ");
              _entities.Add("Ouml", "Ö");
              _entities.Add("times", "×");
              _entities.Add("Oslash", "Ø");
              _entities.Add("Ugrave", "Ù");
              _entities.Add("Uacute", "Ú");
              _entities.Add("Ucirc", "Û");
              _entities.Add("Uuml", "Ü");
              _entities.Add("Yacute", "Ý");
              _entities.Add("THORN", "Þ");
              _entities.Add("szlig", "ß");
              _entities.Add("agrave", "à");
              _entities.Add("aacute", "á");
              _entities.Add("acirc", "â");
              _entities.Add("atilde", "ã");
              _entities.Add("auml", "ä");
              _entities.Add("aring", "å");
              _entities.Add("aelig", "æ");
              _entities.Add("ccedil", "ç");
              _entities.Add("egrave", "è");
              _entities.Add("eacute", "é");
              _entities.Add("ecirc", "ê");
              _entities.Add("euml", "ë");
              _entities.Add("igrave", "ì");
              _entities.Add("iacute", "í");
              _entities.Add("icirc", "î");
              _entities.Add("iuml", "ï");
              _entities.Add("eth", "ð");
              _entities.Add("ntilde", "ñ");
              _entities.Add("ograve", "ò");
              _entities.Add("oacute", "ó");
              _entities.Add("ocirc", "ô");
              _entities.Add("otilde", "õ");
              _entities.Add("ouml", "ö");
              _entities.Add("divide", "÷");
              _entities.Add("oslash", "ø");
              _entities.Add("ugrave", "ù");
              _entities.Add("uacute", "ú");
              _entities.Add("ucirc", "û");
              _entities.Add("uuml", "ü");
              _entities.Add("yacute", "ý");
              _entities.Add("thorn", "þ");
              _entities.Add("yuml", "ÿ");
              // Entries from here on lie outside Latin-1. They cover ligatures, caron letters, and
              // spacing modifier marks.
              _entities.Add("OElig", "Œ");
              _entities.Add("oelig", "œ");
              _entities.Add("Scaron", "Š");
              _entities.Add("scaron", "š");
              _entities.Add("Yuml", "Ÿ");
              _entities.Add("fnof", "ƒ");
              _entities.Add("circ", "ˆ");
              _entities.Add("tilde", "˜");
              // Greek capitals and then lowercase letters. Each pair differs only in the case of
              // the name, which works because keys are case-sensitive.
              _entities.Add("Alpha", "Α");
              _entities.Add("Beta", "Β");
              _entities.Add("Gamma", "Γ");
              _entities.Add("Delta", "Δ");
              _entities.Add("Epsilon", "Ε");
              _entities.Add("Zeta", "Ζ");
              _entities.Add("Eta", "Η");
              _entities.Add("Theta", "Θ");
              _entities.Add("Iota", "Ι");
              _entities.Add("Kappa", "Κ");
              _entities.Add("Lambda", "Λ");
              _entities.Add("Mu", "Μ");
              _entities.Add("Nu", "Ν");
              _entities.Add("Xi", "Ξ");
              _entities.Add("Omicron", "Ο");
              _entities.Add("Pi", "Π");
              _entities.Add("Rho", "Ρ");
              _entities.Add("Sigma", "Σ");
              _entities.Add("Tau", "Τ");
              _entities.Add("Upsilon", "Υ");
              _entities.Add("Phi", "Φ");
              _entities.Add("Chi", "Χ");
              _entities.Add("Psi", "Ψ");
              _entities.Add("Omega", "Ω");
              _entities.Add("alpha", "α");
              _entities.Add("beta", "β");
              _entities.Add("gamma", "γ");
              _entities.Add("delta", "δ");
              _entities.Add("epsilon", "ε");
              _entities.Add("zeta", "ζ");
              _entities.Add("eta", "η");
              _entities.Add("theta", "θ");
              _entities.Add("iota", "ι");
              _entities.Add("kappa", "κ");
              _entities.Add("lambda", "λ");
              _entities.Add("mu", "μ");
              _entities.Add("nu", "ν");
              _entities.Add("xi", "ξ");
              _entities.Add("omicron", "ο");
              _entities.Add("pi", "π");
              _entities.Add("rho", "ρ");
              // The final-form sigma has its own name, "sigmaf", kept separate from "sigma".
              _entities.Add("sigmaf", "ς");
              _entities.Add("sigma", "σ");
              _entities.Add("tau", "τ");
              _entities.Add("upsilon", "υ");
              _entities.Add("phi", "φ");
              _entities.Add("chi", "χ");
              _entities.Add("psi", "ψ");
              _entities.Add("omega", "ω");
              _entities.Add("thetasym", "ϑ");
              _entities.Add("upsih", "ϒ");
              _entities.Add("piv", "ϖ");
              _entities.Add("ensp", "\u2002");
              _entities.Add("emsp", "\u2003");
              _entities.Add("thinsp", "\u2009");
              _entities.Add("zwnj", "\u200C");
              _entities.Add("zwj", "\u200D");
              _entities.Add("lrm", "\u200E");
              _entities.Add("rlm", "\u200F");
              // General punctuation such as dashes, typographic quotes, daggers, bullet, and
              // ellipsis.
              _entities.Add("ndash", "–");
              _entities.Add("mdash", "—");
              _entities.Add("lsquo", "‘");
              _entities.Add("rsquo", "’");
              _entities.Add("sbquo", "‚");
              _entities.Add("ldquo", "“");
              _entities.Add("rdquo", "”");
              _entities.Add("bdquo", "„");
              _entities.Add("dagger", "†");
              _entities.Add("Dagger", "‡");
              _entities.Add("bull", "•");
              _entities.Add("hellip", "…");
              _entities.Add("permil", "‰");
              _entities.Add("prime", "′");
              _entities.Add("Prime", "″");
              _entities.Add("lsaquo", "‹");
              _entities.Add("rsaquo", "›");
              _entities.Add("oline", "‾");
              _entities.Add("frasl", "⁄");
              _entities.Add("euro", "€");
              _entities.Add("image", "ℑ");
              _entities.Add("weierp", "℘");
              _entities.Add("real", "ℜ");
              _entities.Add("trade", "™");
              _entities.Add("alefsym", "ℵ");
              // Single and double arrows. Names starting with a capital letter, like "lArr", are
              // separate keys from their lowercase forms.
              _entities.Add("larr", "←");
              _entities.Add("uarr", "↑");
              _entities.Add("rarr", "→");
              _entities.Add("darr", "↓");
              _entities.Add("harr", "↔");
              _entities.Add("crarr", "↵");
              _entities.Add("lArr", "⇐");
              _entities.Add("uArr", "⇑");
              _entities.Add("rArr", "⇒");
              _entities.Add("dArr", "⇓");
              _entities.Add("hArr", "⇔");
              // Mathematical operators and relations, followed by ceiling, floor, angle brackets,
              // and the card suits.
              _entities.Add("forall", "∀");
              _entities.Add("part", "∂");
              _entities.Add("exist", "∃");
              _entities.Add("empty", "∅");
              _entities.Add("nabla", "∇");
              _entities.Add("isin", "∈");
              _entities.Add("notin", "∉");
              _entities.Add("ni", "∋");
              _entities.Add("prod", "∏");
              _entities.Add("sum", "∑");
              _entities.Add("minus", "−");
              _entities.Add("lowast", "∗");
              _entities.Add("radic", "√");
              _entities.Add("prop", "∝");
              _entities.Add("infin", "∞");
              _entities.Add("ang", "∠");
              _entities.Add("and", "∧");
              _entities.Add("or", "∨");
              _entities.Add("cap", "∩");
              _entities.Add("cup", "∪");
              _entities.Add("int", "∫");
              _entities.Add("there4", "∴");
              _entities.Add("sim", "∼");
              _entities.Add("cong", "≅");
              _entities.Add("asymp", "≈");
              _entities.Add("ne", "≠");
              _entities.Add("equiv", "≡");
              _entities.Add("le", "≤");
              _entities.Add("ge", "≥");
              _entities.Add("sub", "⊂");
              _entities.Add("sup", "⊃");
              _entities.Add("nsub", "⊄");
              _entities.Add("sube", "⊆");
              _entities.Add("supe", "⊇");
              _entities.Add("oplus", "⊕");
              _entities.Add("otimes", "⊗");
              _entities.Add("perp", "⊥");
              _entities.Add("sdot", "⋅");
              _entities.Add("vellip", "⋮");
              _entities.Add("lceil", "⌈");
              _entities.Add("rceil", "⌉");
              _entities.Add("lfloor", "⌊");
              _entities.Add("rfloor", "⌋");
              _entities.Add("lang", "〈");
              _entities.Add("rang", "〉");
              _entities.Add("loz", "◊");
              _entities.Add("spades", "♠");
              _entities.Add("clubs", "♣");
              _entities.Add("hearts", "♥");
              _entities.Add("diams", "♦");
          }

          /// <summary>
          ///  Returns the converted named entity
          /// </summary>
          public static string GetEntity(string name)
          {
              // An empty name returns an empty string, so an empty reference disappears from the
              // output instead of being rebuilt as "&;". This check also protects the name[0]
              // access below. A null name would throw on the Length read.
              if (name.Length == 0)
                  return name;
              int value;
              // All four conditions must hold: the leading '#', at least one character after it, a
              // successful parse of the rest (Remove strips the '#'), and a value within the
              // Unicode range 0 to 0x10FFFF. For example, "#65" parses to 65 and goes to the
              // conversion below. A bare "#" fails the length test, misses the table, and comes
              // back as "&#;". "#-5" either fails to parse or fails the range test, and is rebuilt
              // as "&#-5;".
              if (name[0] == '#' && name.Length > 1 && StringUtil.TryParseInt32(name.Remove(0, 1), out value) && value >= 0 && value <= 0x10FFFF)
              {
                  // Values above 0xFFFF need a UTF-16 surrogate pair, so ConvertFromUtf32 returns
                  // a two-character string; for example, 0x1F600 gives two chars. Smaller values
                  // are cast straight to a single char. That path also accepts 0, giving "\0", and
                  // values in the surrogate range 0xD800 to 0xDFFF, which ConvertFromUtf32 would
                  // reject with an exception.
                  return value > 0xFFFF ? char.ConvertFromUtf32(value) : ((char)(value)).ToString();
              }


              string s;
              // Reached for every name that is not a valid numeric reference, including '#' forms
              // that failed the checks above. For example, "eacute" returns "é" and "amp" returns
              // "&".
              if (_entities.TryGetValue(name, out s))
              {
                  return s;
              }

              // Unknown names are wrapped back into their original reference syntax, so text is
              // kept rather than lost. For example, "foo" returns "&foo;" and "#xyz" returns
              // "&#xyz;". A caller that decodes in a loop would see that result as a new
              // reference.
              return '&' + name + ';';
          }


    }
#pragma warning restore 1591
}
