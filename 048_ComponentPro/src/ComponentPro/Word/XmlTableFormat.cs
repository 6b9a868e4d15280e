/*
 * Holds extra table-level data for one Table: lazily created lists of streams and XML nodes, a
 * text value and a RowFormat bound to the table. c_HBC copies it for another table, and c_ZNB
 * releases the row format and the node list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ComponentPro.Word {
  public class XmlTableFormat {
    #region Internal Members
    internal List<Stream> Streams {
      get {
        if (m_streams == null) {
          m_streams = new List<Stream>();
        }
        return m_streams;
      }
      set { m_streams = value; }
    }
    internal List<XmlNode> XmlNodes {
      get {
        if (m_xmlNodes == null) {
          m_xmlNodes = new List<XmlNode>();
        }
        return m_xmlNodes;
      }
      set { m_xmlNodes = value; }
    }
    internal string c_TWX {
      get { return m_text; }
      set { m_text = value; }
    }
    /// <summary>
    /// Created on first read and bound to the owning table through c_DNW, so merely reading this
    /// property makes HasContent look at the row format.
    /// </summary>
    internal RowFormat RowFormat {
      get {
        if (m_rowFormat == null) {
          m_rowFormat = new RowFormat();
          m_rowFormat.c_DNW(m_table);
        }
        return m_rowFormat;
      }
    }
    internal bool HasContent {
      get {
        // Reads the fields directly, so the check creates neither the row format nor the list. A
        // row format counts only while its c_LVX is false.
        if ((m_rowFormat != null && !m_rowFormat.c_LVX) || (m_xmlNodes != null && m_xmlNodes.Count > 0)) {
          return true;
        }
        return false;
      }
    }
    internal Table c_BDG {
      get { return m_table; }
    }
    #endregion
    #region Constructors
    internal XmlTableFormat(Table table) {
      m_table = table;
    }
    #endregion
    internal XmlTableFormat c_HBC(Table table) {
      // Streams are not copied; the clone's list starts empty on first access.
      XmlTableFormat clone = new XmlTableFormat(table);
      clone.RowFormat.c_MMW(m_rowFormat);
      clone.c_TWX = m_text;
      clone.c_BDG.c_DNW(table.OwnerBody);
      // The clone gets its own copy of this node list, so c_ZNB on either instance leaves
      // the other's list intact.
      clone.XmlNodes = m_xmlNodes != null ? new List<XmlNode>(m_xmlNodes) : null;
      return clone;
    }
    /// <summary>
    /// Streams and text are left as they are.
    /// </summary>
    internal void c_ZNB() {
      if (m_rowFormat != null) {
        m_rowFormat.c_ZNB();
        m_rowFormat = null;
      }
      if (m_xmlNodes != null) {
        m_xmlNodes.Clear();
        m_xmlNodes = null;
      }
    }
    List<Stream> m_streams = null;
    List<XmlNode> m_xmlNodes = null;
    string m_text = null;
    RowFormat m_rowFormat = null;
    Table m_table;
  }
}
