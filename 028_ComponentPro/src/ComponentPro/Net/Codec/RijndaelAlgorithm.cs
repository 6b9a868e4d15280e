using System.Security.Cryptography;

namespace ComponentPro.Net.Codec
{
    /// <summary>
    /// Performs symmetric encryption and decryption with the Rijndael algorithm.
    /// This class is the abstract parent class of the implementation.
    /// </summary>
    abstract class RijndaelAlgorithm : SymmetricAlgorithm
    {
        /// <summary>
        /// Initializes a new instance of the RijndaelAlgorithm class that
        /// can perform encryption and decryption.
        /// </summary>
        protected RijndaelAlgorithm()
        {
            // The default key is 192 bits; legal keys are 128, 192 or 256 bits, in 64-bit steps.
            KeySizeValue=192;
            BlockSizeValue=128;
            LegalKeySizesValue=new KeySizes[] { new KeySizes(128, 256, 64) };
            // Only a 128-bit block is accepted.
            LegalBlockSizesValue=new KeySizes[] { new KeySizes(128, 128, 0) };
        }


        /// <summary>
        /// Creates an instance of this class of algorithm.  Factory method.
        /// </summary>
        /// <returns>A new instance of the symmetric algorithm.</returns>
        public static new RijndaelAlgorithm Create()
        {
            // Hides the inherited Create so callers always get c_QTJ.
            return new c_QTJ();
        }               
        
    }    
}
