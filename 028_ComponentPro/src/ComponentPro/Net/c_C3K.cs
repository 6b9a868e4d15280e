/*
 * Pairs a request with its handler and records when the pair is finished and what results, if any,
 * came back.
 */
namespace ComponentPro.Net
{
    internal class c_C3K
    {
        private readonly c_UWK _request;
        private readonly c_XWK _handler;
        /// <summary>
        /// False until one of the c_HV overloads runs.
        /// </summary>
        private bool _completed;
        private object[] _results;

        public bool c_BMB
        {
            get { return _completed; }
        }

        public object[] c_H1K
        {
            get { return _results; }
        }

        public c_UWK c_N6K
        {
            get { return _request; }
        }

        public c_XWK c_HJD
        {
            get { return _handler; }
        }

        public c_C3K(c_UWK request, c_XWK handler)
        {
            _request = request;
            _handler = handler;
        }

        public void c_HV(c_WWK response)
        {
            _completed = true;
            // Keeps the response's result array reference.
            _results = response.c_H1K;
        }

        /// <summary>
        /// Completes without results, leaving c_H1K null unless it was set earlier.
        /// </summary>
        public void c_HV()
        {
            _completed = true;
        }
    }
}
