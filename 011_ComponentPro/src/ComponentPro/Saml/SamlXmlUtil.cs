/*
 * Shared helpers for reading and checking SAML XML and for turning app-relative paths into
 * absolute URLs. The attribute readers are layered: the bool reader calls the string reader with a
 * null default and parses only a non-empty result, while the strict reader throws a SamlException
 * when the value is missing or empty. FindChildNode and GetChildNodes match direct element
 * children by local name and namespace URI through XPath, and GetChildNode adds the
 * throw-on-missing rule on top of FindChildNode. All members are static and keep no state, so they
 * can be called in any order.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;

namespace ComponentPro.Saml
{
  /// <summary>Provide static methods to work with other classes in this assembly.</summary>
  internal static class SamlXmlUtil
  {
    /// <summary>Returns the URL corresponding to the HttpRequestBase and the given app-relative or absolute path.</summary>
    /// <param name="httpRequest">the request</param>
    /// <param name="path">an app-relative or absolute path</param>
    /// <returns>a request processing resource identifier or  a reference to an Internet resource</returns>
    /// <exception cref="UriFormatException">invalid format of URI.</exception>
    internal static string AdaptVirtualDirectoryUrl(HttpRequestBase httpRequest, string path)
    {
      // Only paths starting with "~" are rewritten; an absolute URL or a plain relative path is
      // returned unchanged. A null path fails here with a NullReferenceException.
      if (path.StartsWith("~"))
      {
        // VirtualPathUtility.ToAbsolute turns "~/acs.aspx" into a rooted path such as
        // "/app/acs.aspx" for an application under /app, and the Uri constructor resolves that
        // against the request URL, so the scheme, host and port of the current request are put in
        // front of "/app/acs.aspx".
        path = new Uri(httpRequest.Url, VirtualPathUtility.ToAbsolute(path)).OriginalString;
      }
      return path;
    }

    /// <summary>Returns the URL corresponding to the HttpRequest and the given app-relative or absolute path.</summary>
    /// <param name="httpRequest">the request</param>
    /// <param name="path">an app-relative or absolute path</param>
    /// <returns>a request processing resource identifier or  a reference to an Internet resource</returns>
    /// <exception cref="UriFormatException">invalid format of URI.</exception>
    internal static string AdaptVirtualDirectoryUrl(HttpRequest httpRequest, string path)
    {
      // Same rewrite as the HttpRequestBase overload, for callers that hold the concrete
      // HttpRequest.
      if (path.StartsWith("~"))
      {
        path = new Uri(httpRequest.Url, VirtualPathUtility.ToAbsolute(path)).OriginalString;
      }
      return path;
    }
    
    /// <summary>Returns the non-null and non-empty attribute value of the XML element.</summary>
    /// <param name="node">the XML element</param>
    /// <param name="attributeName">the attribute name</param>
    /// <returns>the non-null and non-empty attribute value of the XML element</returns>
    /// <exception cref="SamlException">Mandatory data is not found.</exception>
    internal static string GetNonNullAndNonEmptyAttributeValue(XmlElement node, string attributeName)
    {
      // XmlElement.GetAttribute returns an empty string, not null, when the attribute is absent,
      // so an absent attribute and an explicitly empty one both fail the check below.
      string attribute = node.GetAttribute(attributeName);
      if (string.IsNullOrEmpty(attribute))
      {
        throw new SamlException(SamlExceptionStatus.XmlAttributeIsMissing, attributeName);
      }
      return attribute;
    }

    /// <summary>Returns the non-null and non-empty attribute value of the XML element or returns the default value.</summary>
    /// <param name="node">the XML element</param>
    /// <param name="attributeName">the attribute name</param>
    /// <param name="defaultValue">the default value</param>
    /// <returns>the non-null and non-empty attribute value of the XML element or returns the default value</returns>
    internal static bool GetNonNullAndNonEmptyAttributeValue(XmlElement node, string attributeName, bool defaultValue)
    {
      // Passing null as the default makes a missing or empty attribute come back as null, which
      // the next check maps to defaultValue.
      string attribute = GetNonNullAndNonEmptyAttributeValue(node, attributeName, null);
      if (string.IsNullOrEmpty(attribute))
      {
        return defaultValue;
      }
      // Only a non-empty value reaches the conversion, and SamlUtil.ToBoolean also receives the
      // attribute name. Example: a missing attribute with defaultValue true returns true without
      // any parsing.
      return SamlUtil.ToBoolean(attribute, attributeName);
    }

    /// <summary>Returns the attribute value of the XML element or the default value if the attribute value is null or empty.</summary>
    /// <param name="node">the XML element</param>
    /// <param name="attributeName">the attribute name</param>
    /// <param name="defaultValue">the default value</param>
    /// <returns>the attribute value of the XML element</returns>
    internal static string GetNonNullAndNonEmptyAttributeValue(XmlElement node, string attributeName, string defaultValue)
    {
      // Unlike the strict overload, a missing attribute never throws here. Example: with the
      // attribute absent and defaultValue "abc", the result is "abc".
      string attribute = node.GetAttribute(attributeName);
      if (string.IsNullOrEmpty(attribute))
      {
        attribute = defaultValue;
      }
      return attribute;
    }

    /// <summary>Cleans the white spaces in the text.</summary>
    /// <param name="text">the text string</param>
    /// <returns>a cleaned string</returns>
    internal static string CleanText(string text)
    {
      // Null and empty input are returned as they are. Only U+200E and U+200F are removed;
      // ordinary spaces, tabs and line breaks stay, so "abc" followed by U+200E becomes "abc".
      if (string.IsNullOrEmpty(text))
      {
        return text;
      }
      // Remove left-to-right and right-to-left characters.
      string cleanedText = Regex.Replace(text, @"[\u200E\u200F]", string.Empty);
      return cleanedText;
    }

    /// <summary>Validates whether the XmlElement localName equals the input localName and namespace equals the input namespace.</summary>
    /// <param name="xmlElement">the xml element</param>
    /// <param name="localName">the local name</param>
    /// <param name="namespaceUri">the namespace</param>
    /// <exception cref="SamlException">The namespace URI of the XML element is incorrect.</exception>
    /// <exception cref="SamlException">The local name of the XML element is incorrect.</exception>
    internal static void ValidateLocalName(XmlElement xmlElement, string localName, string namespaceUri)
    {
      // The namespace is compared first, so an element that is wrong in both name and namespace is
      // reported as an invalid namespace. Both comparisons are exact ordinal string equality.
      if (xmlElement.NamespaceURI != namespaceUri)
      {
        throw new SamlException(SamlExceptionStatus.XmlInvalidNamespace, xmlElement.LocalName, xmlElement.NamespaceURI);
      }
      if (xmlElement.LocalName != localName)
      {
        throw new SamlException(SamlExceptionStatus.XmlElementUnexpected, xmlElement.LocalName, localName);
      }
    }

    /// <summary>Returns the first child XML element in the given namespace URI and with the given local name.</summary>
    /// <param name="parentNode">the parent XML element</param>
    /// <param name="localName">the XML element's local name</param>
    /// <param name="namespaceUri">the XML element's namespace</param>
    /// <returns>the first child XML element in the given namespace URI and with the given local name</returns>
    internal static XmlElement FindChildNode(XmlElement parentNode, string localName, string namespaceUri)
    {
      // The leading "*" selects only direct element children, and the local-name()/namespace-uri()
      // predicate matches the namespace without a prefix or XmlNamespaceManager. Both values are
      // placed inside single-quoted XPath literals, so they must not contain a single quote. The
      // result is null when nothing matches; the cast holds because "*" selects only elements.
      return (XmlElement)parentNode.SelectSingleNode(string.Format("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", localName, namespaceUri));
    }

    /// <summary>Returns the first child XML element in the given namespace URI and with the given local name.</summary>
    /// <param name="parentNode">the parent XML element</param>
    /// <param name="localName">the XML element's local name</param>
    /// <param name="namespaceUri">the XML element's namespace</param>
    /// <returns>the first child XML element in the given namespace URI and with the given local name</returns>
    /// <exception cref="SamlException">Child node is not found.</exception>
    internal static XmlElement GetChildNode(XmlElement parentNode, string localName, string namespaceUri)
    {
      XmlElement node = FindChildNode(parentNode, localName, namespaceUri);
      // Turns a missing child into a SamlException that names the expected local name, for
      // elements the caller treats as mandatory.
      if (node == null)
      {
        throw new SamlException(SamlExceptionStatus.XmlElementIsMissing, localName);
      }
      return node;
    }

    /// <summary> Returns an XmlNodeList containing a collection of all the child nodes with the given local name and XML namespace.
    /// If there are no children with this name, GetChildNodes returns an empty collection.</summary>
    /// <param name="parentNode">the parent XML element</param>
    /// <param name="localName">the XML element's local name</param>
    /// <param name="namespaceUri">the XML element's namespace</param>
    /// <returns>a collection of all the child nodes with the given local name and XML namespace</returns>
    internal static XmlNodeList GetChildNodes(XmlElement parentNode, string localName, string namespaceUri)
    {
      // Uses the same XPath as FindChildNode and returns every match in document order rather than
      // the first.
      return parentNode.SelectNodes(string.Format("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", localName, namespaceUri));
    }

    /// <summary>Returns an AsymmetricAlgorithm instance in XML signature.</summary>
    /// <param name="certificate">the certificate</param>
    /// <returns>an AsymmetricAlgorithm instance in XML signature</returns>
    internal static AsymmetricAlgorithm PrivateKey(X509Certificate2 certificate)
    {
      // X509Certificate2.PrivateKey is null when the certificate has no private key, so callers
      // that sign or decrypt with the result need a certificate loaded with its key.
      return certificate.PrivateKey;
    }
  }
}
