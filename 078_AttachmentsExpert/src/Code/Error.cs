/*
 * Result object sent back to callers, holding a success flag, a message and an optional data
 * payload. One constructor turns an exception into a failed result.
 */
using System;
using System.Linq;
using System.Web;

namespace Attachments.Expert.Code
{
    /// <summary>
    /// 错误处理
    /// </summary>
    public class Error
    {
        public Error() { }

        public Error(bool bSuccess)
        {
            Success = bSuccess;
        }

        public Error(bool bSuccess, string strMessage) : this(bSuccess)
        {
            Message = strMessage;
        }

        /// <summary>
        /// Always marks failure. Entity validation errors are built from the first failing entity
        /// only, and any other exception gives its message followed by the stack trace.
        /// </summary>
        public Error(Exception ex)
        {
            Success = false;
            if (ex is System.Data.Entity.Validation.DbEntityValidationException)
            {
                var valEx = (System.Data.Entity.Validation.DbEntityValidationException)ex;
                // Entries are joined with no separator, so errors on Name and Size produce "[Name]
                // ...[Size] ...".
                Message = string.Concat(valEx.EntityValidationErrors.First().ValidationErrors.Select(e => string.Format("[{0}] {1}", e.PropertyName, e.ErrorMessage)));
            }
            else
            {
                Message = ex.Message + "\n" + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    Message += "\n" + ex.InnerException.Message + "\n" + ex.StackTrace;
                }
            }
        }

        /// <summary>
        /// 如果成功<br />
        /// true for success,false for failure
        /// </summary>
        public bool Success
        {
            get;
            set;
        }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// 数据
        /// </summary>
        public object Data
        {
            get;
            set;
        }
    }
}
