using System;

namespace ComponentPro.Net
{
    internal sealed class ObjectIdentifier
    {
        private string _value;
        private string _friendlyName;

        internal ObjectIdentifier()
        {
        }

        public ObjectIdentifier(ObjectIdentifier oid)
        {
            if (oid == null)
                throw new ArgumentNullException("oid");
            _value = oid._value;
            _friendlyName = oid._friendlyName;
        }

        public ObjectIdentifier(string oid)
            : this(oid, null)
        {
        }

        public static implicit operator ObjectIdentifier(string oid)
        {
            if (oid == null)
                throw new ArgumentNullException("oid");
            return new ObjectIdentifier(oid);
        }

        public static ObjectIdentifier Decode(byte[] data)
        {
            return c_NH.c_SCC(data).c_VFC;
        }

        internal ObjectIdentifier(string oid, string friendlyName)
        {
            if (oid == null || oid.Length == 0)
            {
                (_value) = ("");
                (_friendlyName) = ("");
            }
            else
            {
                Validate(oid);
                Initialize(oid, friendlyName);
            }
        }

        internal void Initialize(string oid, string friendlyName)
        {
            (_value) = (oid);
            if (friendlyName == null || friendlyName.Length == 0)
            {
                (_friendlyName) = (LookupFriendlyName(oid));
                if ((_friendlyName) == null)
                {
                    (_friendlyName) = (oid);
                    return;
                }
            }
            else
            {
                (_friendlyName) = (friendlyName);
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public byte[] Encode()
        {
            return Encode(false);
        }

        public byte[] Encode(bool withTag)
        {
            if (!withTag)
            {
                return c_NH.c_OCC(_value);
            }
            return c_QB.c_LCC(new c_NH(_value));
        }

        private static void Validate(string oid)
        {
            c_NH.c_OCC(oid);
        }

        public override string ToString()
        {
            return _value;
        }

        private static string LookupFriendlyName(string oid)
        {
            return oid;
        }
    }
}
