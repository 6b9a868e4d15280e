using System.Collections.Generic;

namespace ComponentPro.Net
{
    public partial class DnsResourceRecordCollection
    {
        IEnumerator<IDnsResourceRecord> IEnumerable<IDnsResourceRecord>.GetEnumerator()
        {
            return EnumeratorHelper.Cast<IDnsResourceRecord>(GetEnumerator());
        }
    }
}
