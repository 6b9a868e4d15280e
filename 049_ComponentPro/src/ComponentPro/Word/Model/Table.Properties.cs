// Written from their callers (048/049's DOCX writers and the .doc row converter): the table's kept properties
// and preferred width, which the callers reach through Table members of their own names.
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Word
{
    public partial class Table
    {
        private PropertyHolder properties;
        private PreferredWidthInfo preferredWidth;

        /// <summary>
        /// The table's own properties as the writers read them.
        /// </summary>
        internal PropertyHolder c_LUX
        {
            get { return properties ?? (properties = new PropertyHolder(this)); }
        }

        internal PropertyHolder m_tablePropId
        {
            get { return c_LUX; }
        }

        /// <summary>
        /// The table's preferred width (sprmTTableWidth: its unit and value).
        /// </summary>
        internal PreferredWidthInfo c_RWY
        {
            get { return preferredWidth ?? (preferredWidth = new PreferredWidthInfo()); }
        }

        internal PreferredWidthInfo c_BWY
        {
            get { return c_RWY; }
        }

        internal PreferredWidthInfo m_tableWidth
        {
            get { return c_RWY; }
        }

        /// <summary>
        /// The table's format, whether the writers take it rather than the first row's, and the tblPr elements a
        /// reader kept as they were.
        /// </summary>
        internal class PropertyHolder
        {
            private readonly Table table;
            private readonly List<XmlNode> keptNodes = new List<XmlNode>();

            internal PropertyHolder(Table table)
            {
                this.table = table;
            }

            internal RowFormat c_WYE
            {
                get { return table.TableFormat; }
            }

            internal RowFormat Format
            {
                get { return table.TableFormat; }
            }

            internal bool c_CWX { get; set; }

            internal List<XmlNode> c_TVY
            {
                get { return keptNodes; }
            }

            internal List<XmlNode> InnerNodeList
            {
                get { return keptNodes; }
            }

            internal bool PreferredWidthIsEmpty
            {
                get { return table.TableFormat.PreferredWidth == 0; }
            }

            internal string StyleName
            {
                get { return table.StyleName; }
            }
        }

        /// <summary>
        /// A preferred width: its unit (twips or fiftieths of a percent) and value.
        /// </summary>
        internal class PreferredWidthInfo
        {
            internal TableWidthUnit c_E30 { get; set; }

            internal int c_VQH { get; set; }

            /// <summary>
            /// The width in twips, or 0 where the width is not in twips.
            /// </summary>
            internal int c_EQH
            {
                get { return c_E30 == TableWidthUnit.A ? c_VQH : 0; }
            }

            internal int WidthInTwips
            {
                get { return c_EQH; }
            }
        }
    }
}
