/*
 * Adapts a CompoundFileStorage to the IPartStorage interface by forwarding every member call
 * straight to the wrapped storage without checks or changes. This covers both c_HVV overloads and
 * the c_MVV, c_LVV and c_OZ properties. The wrapper owns nothing beyond its reference to the
 * storage.
 */
using System;
using ComponentPro.Word;

// ReSharper disable CheckNamespace

namespace ComponentPro.IO
{
    internal class c_HVA : IPartStorage, IDisposable
    {
        private CompoundFileStorage _inner;

        /// <summary>
        /// The storage is not checked here, so a null value only fails when a member is first
        /// called.
        /// </summary>
        public c_HVA(CompoundFileStorage inner)
        {
            _inner = inner;
        }



        #region IDispose interface

        /// <summary>
        /// Only drops the reference to the wrapped storage, which is not disposed. The forwarding
        /// members must not be used afterwards, and a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_inner != null)
            {
                _inner = null;
                GC.SuppressFinalize(this);
            }
        }

        #endregion
        public CompoundFileStream c_NZQ(string name)
        {
            return _inner.c_NZQ(name);
        }
        public CompoundFileStream c_ZUV(string name)
        {
            return _inner.c_ZUV(name);
        }

        public void c_AVV(string name)
        {
            _inner.c_AVV(name);
        }
        public bool c_BVV(string name)
        {
            return _inner.c_BVV(name);
        }

        public IPartStorage c_CVV(string name)
        {
            return _inner.c_CVV(name);
        }
        public IPartStorage c_EVV(string name)
        {
            return _inner.c_EVV(name);
        }

        public void c_FVV(string name)
        {
            _inner.c_FVV(name);
        }
        public bool c_GVV(string name)
        {
            return _inner.c_GVV(name);
        }
        public void Flush()
        {
            _inner.Flush();
        }


        public string[] c_MVV
        {
            get { return _inner.c_MVV; }
        }

        public string[] c_LVV
        {
            get { return _inner.c_LVV; }
        }

        public string c_OZ { get { return _inner.c_OZ; } }


        public void c_HVV(IPartStorage storage)
        {
            _inner.c_HVV(storage);
        }

        public void c_HVV(CompoundFileStream stream)
        {
            _inner.c_HVV(stream);
        }
    }
}
