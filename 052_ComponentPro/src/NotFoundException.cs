/*
 * IOException subtype for a missing item, with only default and message constructors.
 */
using System.IO;

internal class NotFoundException : System.IO.IOException
    {
        internal NotFoundException()
            : base()
        {
        }

        internal NotFoundException(string message)
            : base(message)
        {
        }
    }
