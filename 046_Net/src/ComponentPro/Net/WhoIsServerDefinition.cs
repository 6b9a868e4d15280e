/*
 * Root object XmlSerializer reads server lists into: a whoisserverdefinition element holding
 * whoisservers, with one whoisserver element per entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a WhoIsServer Definition. 
    /// </summary>
    [XmlRootAttribute("whoisserverdefinition", IsNullable = false)]
    public class WhoIsServerDefinition
    {
        /// <summary>
        /// Starts as an empty list, so a fresh instance has no null Servers.
        /// </summary>
        private List<WhoIsServer> _servers = new List<WhoIsServer>();

        /// <summary>
        /// Gets or sets the WhoIs servers contained in this instance.
        /// </summary>
        [XmlArray("whoisservers")]
        [XmlArrayItem("whoisserver", typeof(WhoIsServer))]
        public List<WhoIsServer> Servers
        {
            get
            {
                return _servers;
            }
            set
            {
                _servers = value;
            }
        }

    }
}
