/*
 * Represents a Word IF field. The text before the first backslash, with its first "IF" removed, is
 * kept in c_P2W and split lazily into a left operand, a comparison operator, a right operand and
 * true and false results. Each piece is wrapped in an IfFieldPart on first access. MergeFields
 * gathers the pieces that refer to merge fields, and UpdateFieldCode writes edited piece texts
 * back into c_P2W.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    public class IfField : WordField
    {
        /// <summary>
        /// Raw substrings of c_P2W set by ParseExpression; a non-null leftOperandText marks the
        /// expression as parsed.
        /// </summary>
        private string leftOperandText;
        private string rightOperandText;
        private string comparisonOperator;
        private string trueResultText;
        private string falseResultText;
        /// <summary>
        /// Parts built lazily from the raw texts; UpdateFieldCode rewrites only the parts that have
        /// been accessed.
        /// </summary>
        private IfFieldPart leftOperand;
        private IfFieldPart rightOperand;
        private IfFieldPart trueResult;
        private IfFieldPart falseResult;
        private Regex operatorRegex;
        private Regex quotedTextRegex;
        private List<IfFieldPart> mergeFields;

        /// <summary>
        /// Parses on first access and caches the part. If the expression did not split into three
        /// quoted pieces, the right, true and false parts are built from null.
        /// </summary>
        internal IfFieldPart LeftOperand
        {
            get
            {
                if (leftOperand == null)
                {
                    EnsureParsed();
                    leftOperand = new IfFieldPart(leftOperandText);
                }
                return leftOperand;
            }
        }

        internal IfFieldPart RightOperand
        {
            get
            {
                if (rightOperand == null)
                {
                    EnsureParsed();
                    rightOperand = new IfFieldPart(rightOperandText);
                }
                return rightOperand;
            }
        }

        internal IfFieldPart TrueResult
        {
            get
            {
                if (trueResult == null)
                {
                    EnsureParsed();
                    trueResult = new IfFieldPart(trueResultText);
                }
                return trueResult;
            }
        }

        internal IfFieldPart FalseResult
        {
            get
            {
                if (falseResult == null)
                {
                    EnsureParsed();
                    falseResult = new IfFieldPart(falseResultText);
                }
                return falseResult;
            }
        }

        private Regex OperatorRegex
        {
            get
            {
                if (operatorRegex == null)
                {
                    operatorRegex = new Regex(@"([<>=]+)");
                }
                return operatorRegex;
            }
        }

        private Regex QuotedTextRegex
        {
            get
            {
                if (quotedTextRegex == null)
                {
                    quotedTextRegex = new Regex(@"\s+""?([^""]*)""");
                }
                return quotedTextRegex;
            }
        }

        /// <summary>
        /// The list is created before CollectMergeFields runs, because that method adds to it
        /// without checking for null.
        /// </summary>
        internal List<IfFieldPart> MergeFields
        {
            get
            {
                if (mergeFields == null)
                {
                    mergeFields = new List<IfFieldPart>();
                    CollectMergeFields();
                }
                return mergeFields;
            }
        }

        public IfField(WordDocument doc)
            : base(doc)
        { }

        protected internal override void ParseFieldCode(string fieldCode)
        {
            // All pieces go to ParseFieldFormat, but only the first holds the expression; for IF
            // "a" = "b" "yes" "no", c_P2W becomes  "a" = "b" "yes" "no".
            string[] pFields = fieldCode.Split(new char[] { '\\' });
            ParseFieldFormat(pFields);
            c_P2W = new Regex("IF").Replace(pFields[0], string.Empty, 1);
        }

        private void EnsureParsed()
        {
            if (leftOperandText == null)
            {
                ParseExpression();
            }
        }

        private void ParseExpression()
        {
            // Empty code leaves every raw text null, so EnsureParsed tries again on the next
            // access.
            if (c_P2W == null || c_P2W == string.Empty) return;

            // Takes the first run of <, > or = as the operator, so <= or <> stays whole;
            // everything before it, quotes and spaces included, is the left text.
            Match pMatch = OperatorRegex.Match(c_P2W);
            comparisonOperator = pMatch.Groups[0].Value;
            int pStart = pMatch.Index;
            leftOperandText = c_P2W.Substring(0, pStart);
            pStart += comparisonOperator.Length;
            string pField = c_P2W.Substring(pStart, c_P2W.Length - pStart);
            // For the rest  "b" "yes" "no", matches start at 0, 4 and 10, so right is  "b", true
            // is  "yes" and false is  "no". Any count other than three leaves these null.
            MatchCollection pMatches = QuotedTextRegex.Matches(pField);
            if (pMatches.Count != 3) return;
            int pS1 = pMatches[0].Index;
            int pE1 = pMatches[1].Index;
            rightOperandText = pField.Substring(pS1, pE1 - pS1);
            pS1 = pMatches[1].Index;
            pE1 = pMatches[2].Index;
            trueResultText = pField.Substring(pS1, pE1 - pS1);
            pS1 = pE1;
            falseResultText = pField.Substring(pS1, pField.Length - pS1);

        }

        internal void UpdateFieldCode()
        {
            // Edited pieces are re-quoted, each followed by a space except the false result; Text
            // a, b, yes, no with = gives "a" = "b" "yes" "no".
            string pIfFormat = " ";
            if (leftOperand != null && leftOperand.Text != null)
            {
                leftOperandText = "\"" + leftOperand.Text + "\"" + pIfFormat;
            }
            if (rightOperand != null && rightOperand.Text != null)
            {
                rightOperandText = "\"" + rightOperand.Text + "\"" + pIfFormat;
            }
            if (trueResult != null && trueResult.Text != null)
            {
                trueResultText = "\"" + trueResult.Text + "\"" + pIfFormat;
            }
            if (falseResult != null && falseResult.Text != null)
            {
                falseResultText = "\"" + falseResult.Text + "\"";
            }
            // c_P2W is replaced only when all four texts exist, so a partly parsed expression
            // keeps its old code.
            if (leftOperandText != null && rightOperandText != null && trueResultText != null && falseResultText != null)
                c_P2W = leftOperandText + comparisonOperator + pIfFormat + rightOperandText + trueResultText + falseResultText;
        }

        /// <summary>
        /// Reading the parts here parses the expression if needed, and the list keeps left, right,
        /// true, false order.
        /// </summary>
        internal void CollectMergeFields()
        {
            if (LeftOperand.IsMergeField)
                mergeFields.Add(LeftOperand);
            if (RightOperand.IsMergeField)
                mergeFields.Add(RightOperand);
            if (TrueResult.IsMergeField)
                mergeFields.Add(TrueResult);
            if (FalseResult.IsMergeField)
                mergeFields.Add(FalseResult);
        }

        internal override object c_NV1()
        {
            // Clears cached parts and the merge-field list on the returned field, so they are
            // rebuilt from its raw texts on next access.
            IfField pd = base.c_NV1() as IfField;
            pd.leftOperand = null;
            pd.rightOperand = null;
            pd.trueResult = null;
            pd.falseResult = null;
            pd.mergeFields = null;
            return pd;
        }
    }
}
