/*
 * Tracks one outstanding request and its type until a reply arrives. Either c_ZBB overload marks
 * it completed, but only the overload that takes a c_LE fills the result values.
 */
using ComponentPro.Net;
namespace ComponentPro.Net
{
    internal class c_DF
    {
        private readonly c_ME request;
        private readonly c_WE requestType;
        private bool completed;
        private object[] values;

        public bool c_FGC { get { return completed; } }
        public object[] c_U7B { get { return values; } }

        public c_ME c_DKB { get { return request; } }
        public c_WE c_GCC { get { return requestType; } }

        public c_DF(c_ME request, c_WE requestType)
        {
            this.request = request;
            this.requestType = requestType;
        }

        public void c_ZBB(c_LE response)
        {
            completed = true;
            values = response.c_U7B;
        }

        /// <summary>
        /// Completes without values, so c_U7B stays null afterwards.
        /// </summary>
        public void c_ZBB()
        {
            completed = true;            
        }
    }
    
}
