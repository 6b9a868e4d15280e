using System;
using System.Net;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
  /// <summary>
  /// Represents a WhoIs server
  /// </summary>
  [Serializable]
  public class WhoIsServer
  {
    /// <summary>
    /// Cached endpoint; Host and Port setters clear it so a changed address is resolved again.
    /// </summary>
    internal IPEndPoint ResolvedEndPoint;
    private string domain;
    private string host;
    private string noMatchSignature;
    private string syntax;
    private int port;

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    public WhoIsServer()
    {
      // The parameterless constructor is needed for XML deserialization; 43 is the default port in
      // every overload without a port, and the other fields start empty.
      Initialize(string.Empty, 43, string.Empty, string.Empty);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The name of the WhoIs server that this <see cref="WhoIsServer"/> represents.</param>
    public WhoIsServer(string host)
    {
      Initialize(host, 43, string.Empty, string.Empty);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="port">The port.</param>
    public WhoIsServer(string host, int port)
    {
      Initialize(host, port, string.Empty, string.Empty);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The name of the WhoIs server that this <see cref="WhoIsServer"/> represents.</param>
    /// <param name="domain">The name of the growth that is handled by this specific WhoIs server.</param>
    public WhoIsServer(string host, string domain)
    {
      Initialize(host, 43, domain, string.Empty);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="port">The port.</param>
    /// <param name="domain">The domain.</param>
    public WhoIsServer(string host, int port, string domain)
    {
      Initialize(host, port, domain, string.Empty);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The name of the WhoIs server that this <see cref="WhoIsServer"/> represents.</param>
    /// <param name="domain">The name of the growth that is handled by this specific WhoIs server.</param>
    /// <param name="noMatch">The phrase or word to be searched in the resulted query that tells that no match found from WhoIs service.</param>
    public WhoIsServer(string host, string domain, string noMatch)
    {
      Initialize(host, 43, domain, noMatch);
    }

    /// <summary>
    /// Creates a new <see cref="WhoIsServer"/> instance.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="port">The port.</param>
    /// <param name="domain">The domain.</param>
    /// <param name="noMatch">The no match.</param>
    public WhoIsServer(string host, int port, string domain, string noMatch)
    {
      Initialize(host, port, domain, noMatch);
    }

    /// <summary>
    /// Syntax is not set here and stays null until assigned.
    /// </summary>
    private void Initialize(string host, int port, string domain, string noMatch)
    {
      this.host = host;
      this.port = port;
      this.domain = domain;
      noMatchSignature = noMatch;
    }

    /// <summary>
    /// Case-insensitive wildcard test of a target domain against Domain. An empty Domain matches
    /// only an empty target, while a null Domain matches everything.
    /// </summary>
    internal bool MatchesDomain(string target)
    {
      return Wildcard.Match(Domain, target, true);
    }

    /// <summary>
    /// Gets the growth (domain) that is handled by this specific WhoIs server.
    /// </summary>
    /// <value>The name of the growth that is handled by this specific WhoIs server.</value>
    [XmlElement("domain", DataType = "string")]
    public string Domain
    {
      get { return domain; }
      // Changing Domain keeps the cached endpoint, since it does not change the address.
      set { domain = value; }
    }

    /// <summary>
    /// Gets the name of the Domain Lookup service.
    /// </summary>
    /// <value>The name of the WhoIs server that this <see cref="WhoIsServer"/> represents.</value>
    [XmlElement("host", DataType = "string")]
    public string Host
    {
      get { return host; }
      set
      {
        host = value;
        // Clears the cached endpoint so the next use resolves the new host.
        ResolvedEndPoint = null;
      }
    }

    /// <summary>
    /// Gets the phrase or word to be searched in the resulted query that tells that no match found from WhoIs service.
    /// </summary>
    /// <value>The phrase or word to be searched in the resulted query that tells that no match found from WhoIs service.</value>
    [XmlElement("nomatchsignature", DataType = "string")]
    public string NoMatchSignature
    {
      get { return noMatchSignature; }
      set { noMatchSignature = value; }
    }

    /// <summary>
    /// Gets the port.
    /// </summary>
    /// <value>The port.</value>
    [XmlElement("port", DataType = "int")]
    public int Port
    {
      get { return port; }
      set
      {
        port = value;
        // Same reset as Host; the port is part of the cached endpoint.
        ResolvedEndPoint = null;
      }
    }

    /// <summary>
    /// Gets the syntax to be used for sending query to the specified WhoIs service.
    /// </summary>
    /// <value>The syntax to be used to query the specified WhoIs service.</value>
    [XmlElement("syntax", DataType = "string")]
    public string Syntax
    {
      get { return syntax; }
      set { syntax = value; }
    }
  }
}
