using System.Security.Cryptography;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Represents SAML identifier generator
    /// </summary>
    public interface ISamlIdentifierGenerator
    {
        /// <summary>
        /// Generates the <see cref="string"/>
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        string Generate();

        /// <summary>
        /// Generates the <see cref="string"/>
        /// </summary>
        /// <param name="size">The <see cref="int"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        string Generate(int size);
    }
}
