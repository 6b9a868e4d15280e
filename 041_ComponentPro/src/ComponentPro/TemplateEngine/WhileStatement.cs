/*
 * Holds the condition expression of a while node, passing kind c_CNK and the keyword "while" to
 * the c_XEK base; evaluating the condition is left to other code.
 */
using ComponentPro.TemplateEngine;

namespace ComponentPro.TemplateEngine
{
    internal sealed class WhileStatement : c_XEK {
        private readonly c_W5J condition;
        public WhileStatement(int position, int line, int column, c_W5J condition) 
            : base(position, line, column, c_THK.c_CNK, "while")
        {
            this.condition = condition;
        }
        public c_W5J Condition {
            get {
                return condition;
            }
        }
    }
}
