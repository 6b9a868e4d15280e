/*
 * Describes one on-screen key as a bounding rectangle plus the texts it stands for. Both are fixed
 * at construction and exposed read-only.
 */
using System;
using System.Drawing;
namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    public class Key
    {
        private Rectangle m_KeyRect;
        private String[] m_KeyTexts;

        public Rectangle KeyRect
        {
            get { return m_KeyRect; }
        }
        public String[] KeyTexts
        {
            get { return m_KeyTexts; }
        }

        public Key(Rectangle keyRect, String[] keyTexts)
        {
            m_KeyRect = keyRect;
            m_KeyTexts = keyTexts;
        }

        /// <summary>
        /// Builds the rectangle from its parts, so x and y are its left and top edges.
        /// </summary>
        public Key(int x, int y, int width, int height, String[] keyTexts)
            : this(new Rectangle(x,y,width,height), keyTexts)
        {
        }
    }
}
