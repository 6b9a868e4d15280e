/*
 * Root object of the server definition XML. It maps whoisserverdefinition/whoisservers/whoisserver
 * elements onto a list that the WhoIsClient loaders assign as the client's server list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ComponentPro.Net {
    [XmlRoot("whoisserverdefinition", IsNullable=false)]
    public class WhoIsServerDefinition {
        private List<WhoIsServer> servers = new List<WhoIsServer>();

        [XmlArray("whoisservers")]
        [XmlArrayItem("whoisserver", typeof(WhoIsServer))]
        public List<WhoIsServer> Servers {
            get { return servers; }
            set { servers = value; }
        }
    
    }
}
