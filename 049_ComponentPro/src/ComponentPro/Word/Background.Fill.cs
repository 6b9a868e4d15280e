// Written from its callers in 049 (WordprocessingWriter): a fill's picture bytes and its kept VML fill under the
// names the text box writer uses; Background.cs keeps them as c_T0W and c_R1Y.
using System.Xml;

namespace ComponentPro.Word
{
    public partial class Background
    {
        internal byte[] _imageData
        {
            get { return c_T0W; }
        }

        internal XmlNode _vmlFill
        {
            get { return c_R1Y; }
        }
    }
}
