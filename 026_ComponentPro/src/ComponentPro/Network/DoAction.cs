/*
 * Defines an internal exception type that hands a description, and optionally the exception that
 * caused it, to System.Exception.
 */
using System;

namespace ComponentPro.Network
{
    class DoAction : Exception
    {
        public DoAction(String description) : base(description)
        {
        }

        public DoAction(String description, Exception innerException) : base(description, innerException)
        {
        }
    }
}
