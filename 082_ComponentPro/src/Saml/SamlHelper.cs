using Microsoft.AspNetCore.Http;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Xml;

namespace ComponentPro.Saml
{
    //holds helper methods used by the SAML providers
    internal static class SamlHelper
    {
        //transforms a relative uri to an absolute uri
        //e.g. transforms from "/path/page.aspx" to "http://domain/path/page.aspx"
        internal static string TransformToAbsoluteUrl(HttpRequest request, string relativeUrl)
        {
            if (relativeUrl.StartsWith("http:") || relativeUrl.StartsWith("https:"))
                return relativeUrl;

            string path;
            if (relativeUrl.StartsWith("~/"))
                path = relativeUrl.Substring(1);
            else if (relativeUrl.StartsWith("/"))
                path = relativeUrl;
            else
            {
                string current = request.Path.HasValue ? request.Path.Value : "/";
                path = current.Substring(0, current.LastIndexOf('/') + 1) + relativeUrl;
            }

            return String.Concat(request.Scheme, "://", request.Host, path);
        }

        //gets an attribute; throws if none is found
        public static string GetRequiredAttribute(XmlElement element, string attribute)
        {
            string ret = element.GetAttribute(attribute);
            if (string.IsNullOrEmpty(ret))
            {
                throw new SamlException(
                    SamlExceptionStatus.MissingRequiredElementAttribute,
                    attribute);
            }
            return ret;
        }

        //gets an boolean attribute
        public static bool GetBooleanAttribute(XmlElement e, string attributeName, bool defaultValue)
        {
            string attributeValue = GetAttribute(e, attributeName, null);
            if (string.IsNullOrEmpty(attributeValue))
                return defaultValue;

            return SamlUtil.ToBoolean(attributeName, attributeValue);
        }

        //gets an attribute; returns default if attribute was not provided
        public static string GetAttribute(XmlElement e, string name, string def)
        {
            string ret = e.GetAttribute(name);
            if (string.IsNullOrEmpty(ret))
                return def;

            return ret;
        }

        //trims a value of the bidirectional format characters (left-to-right and right-to-left marks)
        public static string TrimBidiFormat(string val)
        {
            if (string.IsNullOrEmpty(val))
                return val;
            else
                return Regex.Replace(val, "[\u200e\u200f]", string.Empty);
        }

        //ensures that the actual element has the specified local name and namespace URI
        public static void EnsureElement(XmlElement actual, string expectedLocalName, string expectedNamespaceUri)
        {
            if (actual.NamespaceURI != expectedNamespaceUri)
                throw new SamlException(SamlExceptionStatus.UnexpectedNamespace, actual.LocalName, actual.NamespaceURI);

            if (actual.LocalName != expectedLocalName)
                throw new SamlException(SamlExceptionStatus.UnexpectedLocalName, actual.LocalName, expectedLocalName);
        }

        //returns the first child element with local name and namespace URI specified
        public static XmlElement GetChildElement(XmlElement parentElement, string childLocalName, string childNamespaceUri)
        {
            return (XmlElement)parentElement.SelectSingleNode(String.Format("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", childLocalName, childNamespaceUri));
        }

        //returns the first “required” child element with local name and namespace URI specified; throws if not found
        public static XmlElement GetRequiredChildElement(XmlElement parentElement, string childLocalName, string childNamespaceUri)
        {
            XmlElement childElement = GetChildElement(parentElement, childLocalName, childNamespaceUri);
            if (childElement == null)
                throw new SamlException(SamlExceptionStatus.MissingRequiredElement, childLocalName);

            return childElement;
        }

        //returns matching child elments specified by the names and namespace URI
        public static XmlNodeList GetChildElements(XmlElement parentElement, string childLocalName, string childNamespaceUri)
        {
            return parentElement.SelectNodes(String.Format("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", childLocalName, childNamespaceUri));
        }

        //returns the private key for the secific certificate
        public static AsymmetricAlgorithm GetAsymmetricAlgorithm(X509Certificate2 certificate)
        {
            return certificate.PrivateKey;
        }
    }
}
