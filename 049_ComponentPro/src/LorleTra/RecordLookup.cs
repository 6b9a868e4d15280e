/*
 * Wraps a RecordSource, passes its owner and records through unchanged, and finds a record by id
 * with a linear scan.
 */
using System;

namespace LorleTra
{
    class RecordLookup
    {
        /// <summary>
        /// Set only in the constructor; both properties read through it on every access.
        /// </summary>
        private RecordSource source;

        [CLSCompliant(false)]
        internal RecordLookup(RecordSource recordSource) {
            source = recordSource;
        }

        [CLSCompliant(false)]
        internal RecordOwner Owner
        {
            get
            {
                return source.Owner;
            }
        }

        [CLSCompliant(false)]
        internal Record[] Records
        {
            get
            {
                return source.Records;
            }
        }

        [CLSCompliant(false)]
        internal Record FindById(int id) {
            // Reads the Records property on each check and element access; the first record in
            // array order with a matching Id wins.
            for (int i = 0; i < Records.Length; i++) {
                Record tmp = Records[i];
                if (tmp.Id == id) {
                    return tmp;
                }
            }
            // Reached when nothing matches, including an empty array.
            return null;
        }
    }
}
