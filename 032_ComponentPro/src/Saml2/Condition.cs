/*
 * Abstract base for the child conditions that Conditions parses, stores and serializes.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    public abstract class Condition : SamlObject
    {
        protected Condition(XmlElement element)
            : base(element)
        {
        }
    }
}
