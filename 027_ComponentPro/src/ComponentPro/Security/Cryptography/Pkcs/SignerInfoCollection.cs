/*
 * Holds the signer entries of a signed CMS message as an ASN.1 SET and keeps each entry's owner
 * link in step with membership. Entries come in through Add, or through CreateElement while an
 * encoded set is read, and Remove and RemoveAt clear the owner once an entry leaves.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography.Pkcs
{
    internal class SignerInfoCollection : CryptographicCollection , IAsn1Element
    {
        private readonly SignedCms _owner;

        /// <summary>
        /// _owner stays null here, so signers added later get a null owner.
        /// </summary>
        public SignerInfoCollection() : base(Asn1Tag.Set)
        {
            Initialize();
        }

        internal SignerInfoCollection(SignedCms owner) : base(Asn1Tag.Set)
        {
            _owner = owner;
        }

        IAsn1Element IAsn1Element.CreateElement(Asn1Tag tag, bool constructed, int length)
        {
            // The new entry goes in through base.Add, with no SetOwner call.
            IAsn1Element enumerator = new SignerInfo();
            base.Add(enumerator);
            return enumerator;
        }

        public SignerInfo this[int index]
        {
            get { return ((SignerInfo)(base[index])); }
        }

        public void Add(SignerInfo signerInfo)
        {
            if (signerInfo == null)
            {
                throw new ArgumentNullException("signerInfo");
            }

            // A signer that already has an owner is refused, so it cannot be placed in two
            // messages.
            if (signerInfo.Owner != null)
            {
                throw new CryptographicException("The signer was already associated with another message.");
            }

            base.Add(signerInfo);

            signerInfo.SetOwner(_owner);
        }        

        public void Remove(SignerInfo signerInfo)
        {
            if (signerInfo == null)
            {
                throw new ArgumentNullException("signerInfo");
            }

            if (!ReferenceEquals(signerInfo.Owner, _owner))
            {
                throw new CryptographicException("The signer info is associated with another message.");
            }

            for (int i = 0; i < Count; i++)
            {
                if (ReferenceEquals(base[i], signerInfo))
                {
                    RemoveItemAt(i);
                    // Steps back so the item shifted into slot i is checked too, which removes
                    // every copy of the same reference.
                    i--;

                    signerInfo.SetOwner(null);
                }
            }
        }

        public void RemoveAt(int index)
        {
            // Read before removal so its owner can still be cleared afterwards.
            SignerInfo signerInfo = this[index];

            RemoveItemAt(index);

            signerInfo.SetOwner(null);
        }

        public void CopyTo(SignerInfo[] array, int index)
        {
            base.CopyTo(array, index);
        }
    }
}
