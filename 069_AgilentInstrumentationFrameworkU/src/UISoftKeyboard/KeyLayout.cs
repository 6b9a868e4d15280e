/*
 * Looks up keys across a list of KeyRow objects, either by screen point or by one of a key's
 * texts. Rows and keys are searched in the order they were added, and the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    public class KeyLayout : CollectionBase
    {
        /// <summary>
        /// Picks a row whose Top..Bottom band holds y, then a key in it whose Left..Right holds x.
        /// Both bounds are inclusive, so with rows spanning 0-48 and 48-96 a y of 48 lands in the
        /// first row. A key's own Y is not checked, and null means no hit.
        /// </summary>
        public Key this[int x, int y]
        {
            get
            {
                foreach (KeyRow row in List)
                {
                    if (y >= row.Top && y <= row.Bottom)
                    {
                        foreach (Key key in row)
                        {
                            if (x >= key.KeyRect.Left && x <= key.KeyRect.Right)
                            {
                                return key;
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first key whose texts contain keyText by exact, case-sensitive equality, or
        /// null when none does.
        /// </summary>
        public Key this[String keyText]
        {
            get
            {
                foreach (KeyRow row in List)
                {
                    foreach (Key key in row)
                    {
                        if (key.KeyTexts.Contains<String>(keyText))
                        {
                            return key;
                        }
                    }

                }
                return null;
            }
        }

        public int Add(KeyRow keyRow)
        {
            return List.Add(keyRow);
        }
    }
}
