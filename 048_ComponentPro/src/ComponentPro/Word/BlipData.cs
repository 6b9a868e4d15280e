using System.IO;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// OfficeArtBlip类型PictureData的基类
    /// </summary>
    internal abstract class BlipData : BinaryRecord
    {
        public BlipData()
        {
        }

        /// <summary>
        /// 读取图片
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="length"></param>
        /// <param name="hasSecondHash"></param>
        /// <returns></returns>
        public abstract System.Drawing.Image c_TYB(System.IO.Stream stream, int length, bool hasSecondHash);


        /// <summary>
        /// 写入图片
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="imageStream"></param>
        /// <param name="blipType"></param>
        /// <param name="hash"></param>
        internal abstract void c_FOB(System.IO.Stream stream, System.IO.MemoryStream imageStream, BlipType blipType, byte[] hash);
    }
}
