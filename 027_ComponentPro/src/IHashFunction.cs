/*
 * Disposable incremental hash: Update adds bytes, Finish returns a byte array, and Reset starts
 * over.
 */
using System;

internal interface IHashFunction : IDisposable
{
    int HashSize
    {
        get;
    }
    void Update(byte[] buffer, int offset, int count);
    byte[] Finish();
    void Reset();
}
