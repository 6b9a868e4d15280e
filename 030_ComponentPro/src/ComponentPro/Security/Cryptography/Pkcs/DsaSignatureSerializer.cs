/*
 * Converts DSA signatures between a raw 40-byte form (20 bytes of r, then 20 bytes of s) and a BER
 * sequence holding the two values. The byte-array constructor splits the raw form into two
 * BigIntegerDecoder values, and GetEncoded joins them back. During BER parsing, OnConstructedTag
 * creates the r or s decoder by lengthMark, OnCompleted requires both, and OnSecondPass reads
 * their contents.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security.Cryptography.Pkcs
{
    internal class DsaSignatureSerializer : IBerSerializerHandler
    {
        private BigIntegerDecoder rDecoder;
        private BigIntegerDecoder sDecoder;

        public DsaSignatureSerializer()
        {
        }

        public DsaSignatureSerializer( byte[] signature )
        {
            // Each half must be exactly 20 bytes, so any other length is rejected before
            // splitting.
            if( signature.Length != 40 )
            {
                throw new ArgumentException( "Invalid signature.", "signature" );
            }

            // A first byte of 0x80 or more gives 1, which adds a leading zero byte so the value
            // reads as positive; a first byte of 0x7F or less gives 0.
            int rZero = signature[ 0 ] >> 7;
            int sZero = signature[ 20 ] >> 7;

            byte[] rBytes = new byte[ 20 + rZero ];
            byte[] sBytes = new byte[ 20 + sZero ];

            // Copying into the last 20 slots right-aligns each value, leaving any added leading
            // byte as zero.
            Array.Copy( signature, 0, rBytes, rBytes.Length - 20, 20 );
            Array.Copy( signature, 20, sBytes, sBytes.Length - 20, 20 );

            rDecoder = new BigIntegerDecoder( rBytes );
            sDecoder = new BigIntegerDecoder( sBytes );
        }

        public byte[] GetEncoded()
        {
            byte[] r = BigIntegerDecoder.FitTwentyBytes( rDecoder.Data, 20, 20 );
            byte[] s = BigIntegerDecoder.FitTwentyBytes( sDecoder.Data, 20, 20 );
            byte[] result = new byte[ 40 ];

            Array.Copy( r, 0, result, 0, 20 );
            Array.Copy( s, 0, result, 20, 20 );
            return result;
        }

        #region IBerSerializerHandler Members
        void IBerSerializerHandler.OnPrimitiveTag( BerTag tag, bool isConstructed, int lengthMark )
        {
            BerSerializer.Assert( BerTag.Sequence, tag, isConstructed );
        }

        IBerSerializerHandler IBerSerializerHandler.OnConstructedTag( BerTag tag, bool isConstructed, int lengthMark )
        {
            switch( lengthMark )
            {
                // lengthMark 0 is the first child, r, and 1 is the second, s.
                case 0:
                    rDecoder = new BigIntegerDecoder();
                    return rDecoder;
                case 1:
                    sDecoder = new BigIntegerDecoder();
                    return sDecoder;
                default:
                    return null;
            }
        }

        void IBerSerializerHandler.OnData( byte [] buffer, int offset, int count )
        {
        }

        void IBerSerializerHandler.OnCompleted()
        {
            if( rDecoder == null )
            {
                throw new CryptographicException( "R value not found in DSS signature." );
            }

            if( sDecoder == null )
            {
                throw new CryptographicException( "S value not found in DSS signature." );
            }
        }

        void IBerSerializerHandler.OnSecondPass( BerDataStream bds )
        {
            // The array order makes r read before s.
            bds.Read( new IBerSerializerHandler[] { rDecoder, sDecoder } );
        }
        #endregion
    }
}
