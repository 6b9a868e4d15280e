using Xunit;

namespace TemplateEngineTests
{
    // The template language's statements and expressions as the engine implements them.
    public class LanguageTests
    {
        [Theory]
        [InlineData("{%if a > 5%}big{%elseif a > 1%}mid{%else%}small{$if%}", "mid")]
        [InlineData("{%if a > 5%}big{%else%}small{$if%}", "small")]
        [InlineData("{%for i = 1 to 3%}[$i$]{$for%}", "[1][2][3]")]
        [InlineData("{%foreach x, n in {7, 8, 9}%}$n$=$x${%if _IsLast%}.{%else%},{$if%}{$foreach%}", "0=7,1=8,2=9.")]
        [InlineData("{%set i = 0/}{%while i < 5%}{%i++/}{%if i == 2%}{%continue/}{$if%}{%if i == 4%}{%break/}{$if%}$i${$while%}", "13")]
        [InlineData("{%set i = 0/}{%do i < 0%}d$i${%i += 1/}{$do%}", "d0")]
        [InlineData("{%int n = 5/}{%n *= 2; n -= 1/}$n$ {%string s/}{%s += \"q\"/}$s$", "9 q")]
        [InlineData("{%template t x%}<$x$>{$template%}{%rendertemplate t x = a * 3/}", "<6>")]
        [InlineData("a{! comment !}b", "ab")]
        [InlineData("c$$d", "c$d")]
        [InlineData("{%foreach x in {7, 8}%}{%if _IsFirst%}F{$if%}$x${$foreach%}{%for i = 1 to 2%}{%if _IsFirst%}f{$if%}$i${$for%}", "F78f12")]
        [InlineData("a{! comment !}{%if true%}b{$if%}c{! comment !}$a$", "abc2")]
        [InlineData("c$$d{! comment !}e", "c$de")]
        public void Statements(string source, string expected)
        {
            Assert.Equal(expected, Run.Template(source, "a", 2));
        }

        [Theory]
        [InlineData("$1 + 2 * 3$ $(1 + 2) * 3$ $7 / 2$ $7 % 3$ $1 << 3$ $6 & 3$ $6 | 1$ $6 ^ 3$ $-a$ $~0$", "7 9 3 1 8 2 7 5 -2 -1")]
        [InlineData("$a > 1 && a < 3$ $a == 2 || false$ $!(a != 2)$ $a >= 3$ $a > 1 ? \"y\" : \"n\"$ $10 # 5$", "True True True False y True")]
        [InlineData("$(string)a + \"x\"$ $(double)a / 4$ $1.5 + 1$ $2.5f$ $5L$ $'c'$ $'\\x41'$ $\"v=$a$!\"$", "2x 0.5 2.5 2.5 5 c A v=2!")]
        [InlineData("{%set d = [\"k\", 1, \"j\", 2]/}$d[\"j\"]$ {%set l = {3, 4, 5}/}$l[1]$ $Len(l)$", "2 4 3")]
        [InlineData("$\"abc\".Substring(1).Length$ $System.Math.Max(3, 9)$ $Upper(\"ab\")$ $IsDefined(\"zz\")$", "2 9 AB False")]
        [InlineData("$5L + 6L$ $10000000000000000L + 1L$ $7L / 2L$", "11 10000000000000001 3")]
        [InlineData("$IsEmpty(zz)$ $Lower(zz)$ $\"abc\".Equals(zz)$", "True  False")]
        [InlineData("$a == 2 || zz.Length > 0$ $a == 3 && zz.Length > 0$", "True False")]
        [InlineData("$(a + 1) == 3$ $System.Math.Max((a + 1), 2)$", "True 3")]
        public void Expressions(string source, string expected)
        {
            Assert.Equal(expected, Run.Template(source, "a", 2));
        }
    }
}
