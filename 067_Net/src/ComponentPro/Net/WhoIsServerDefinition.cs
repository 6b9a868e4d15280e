using System.Collections.Generic;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
  /// <summary>
  /// Contains the WhoIs service definition. Server names, domains and more.
  /// </summary>
  [XmlRootAttribute("whoisserverdefinition", IsNullable = false)]
  public class WhoIsServerDefinition
  {
    /// <summary>
    /// Gets or sets the servers.
    /// </summary>
    /// <value>The servers.</value>
    [XmlArrayItem("whoisserver", typeof (WhoIsServer))]
    [XmlArray("whoisservers")]
    public List<WhoIsServer> Servers
    {
      // Serialized as whoisservers/whoisserver elements; the list order is kept.
      get { return servers; }
      set { servers = value; }
    }

    /// <summary>
    /// Starts as an empty list so a definition with no servers element still gives a non-null list,
    /// though a setter call may still assign null.
    /// </summary>
    private List<WhoIsServer> servers = new List<WhoIsServer>();
  }
}
