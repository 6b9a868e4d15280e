/*
 * Incremental hash: feed chunks to Update, call Final for the digest, call Reset to reuse.
 */
using System;

namespace ComponentPro.Net
{
    internal interface IHashProvider : IDisposable
    {
		byte[] Final();
        void Update(byte[] buffer, int offset, int count);
        int HashSize { get; }
		void Reset();
    }
}
