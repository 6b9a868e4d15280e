// Written from their callers (the relationship writers of the Word 2010 writer c_JXA): a relationship id and a
// relationship element, which no part of c_JXA holds.
using System.IO;

namespace ComponentPro.Word
{
    internal partial class c_JXA
    {
        // The next id of the part being written: "rId" and the writer's counter.
        private string getNextRelationshipId()
        {
            return "rId" + c_T4Y();
        }

        /// <summary>
        /// Writes one Relationship element into the relationships part open on c_VGR (the writer over ms); a
        /// hyperlink's target is external.
        /// </summary>
        private void saveRelationship(MemoryStream ms, string id, string type, string target)
        {
            c_VGR.WriteStartElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
            c_VGR.WriteAttributeString("Id", id);
            c_VGR.WriteAttributeString("Type", type);
            c_VGR.WriteAttributeString("Target", target);
            if (type.EndsWith("/hyperlink"))
                c_VGR.WriteAttributeString("TargetMode", "External");
            c_VGR.WriteEndElement();
        }
    }
}
