/*
 * Orders MX records by ascending preference, so sorting with this comparer puts the lowest
 * preference value first.
 */
#region

using System.Collections;
using System.Collections.Generic;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     Orders MX records by their preference value.
    /// </summary>
    class MailExchangeRecordPreferenceComparer : IComparer<MailExchangeRecord> {
        #region Implementation of IComparer<in MailExchangeRecord>

        public int Compare(MailExchangeRecord a, MailExchangeRecord b) {
            // Preferences 10 and 20 give -10, so a sorts before b.
            return a.Preference - b.Preference;
        }

        #endregion
    }
}
