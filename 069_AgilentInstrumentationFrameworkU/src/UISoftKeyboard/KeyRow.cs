/*
 * Holds one horizontal band of keys between Top and Bottom, where Bottom is Top plus the key
 * height (48 by default). Each Add builds a Key, stores it and returns the row, so calls can be
 * chained.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    public class KeyRow : CollectionBase
    {
        private int m_Top;
        private int m_Bottom;

        public int Top
        {
            get { return m_Top;}
        }

        public int Bottom
        {
            get { return m_Bottom; }
        }

        private Size m_RectSize = new Size(48, 48);

        public KeyRow(int top)
        {
            m_Top = top;
            // For example, a top of 96 gives a Bottom of 144, and KeyLayout's point lookup matches
            // y against this band.
            m_Bottom = m_Top + m_RectSize.Height;
        }

        public KeyRow(int top, Size rectSize)
        {
            m_RectSize = rectSize;
            m_Top = top;
            m_Bottom = m_Top + m_RectSize.Height;
        }

        public KeyRow(int top, int width, int height)
            : this(top, new Size(width, height))
        {

        }

        public KeyRow Add(int x, params string[] keyTexts)
        {
            // Keys added this way share the row's top and size, so only x differs between them.
            Key key = new Key(x, m_Top, m_RectSize.Width, m_RectSize.Height, keyTexts);
            List.Add(key);
            return this;
        }

        /// <summary>
        /// An explicit y and size do not move Top or Bottom, so point lookup still finds this key
        /// through the row's band, not its own rectangle.
        /// </summary>
        public KeyRow Add(int x, int y, int width, int height, params string[] keyTexts)
        {
            Key key = new Key(x, y, width, height, keyTexts);
            List.Add(key);
            return this;
        }

    }
}
