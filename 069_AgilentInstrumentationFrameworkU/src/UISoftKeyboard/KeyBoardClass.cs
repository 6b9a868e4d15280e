/*
 * Builds on-screen keyboard layouts in pixel coordinates. Reading the indexer with a keyboard
 * style calls CreateLayout, which fills a new KeyLayout with KeyRow objects; each key gets a
 * horizontal position, sometimes an explicit position and size, and a label, plus a shifted label
 * in the text styles. Most styles use fixed numbers. The numeric styles and NORM_CHERATING_10 pick
 * between two coordinate sets by testing whether the primary screen is exactly 1280 pixels wide,
 * and their 1280 branches derive positions from the KEY_* fields, which the same test sets when
 * the object is constructed.
 */
using System.Windows.Forms;

using System.Drawing;

namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    /// <summary>
    /// Holds the size settings for one screen width and produces a layout on demand; the only
    /// per-instance state besides the KEY_* values is the most recently built layout.
    /// </summary>
    public class KeyBoardClass
    {
        /// <summary>
        /// The indexer is the entry point: style in, finished layout out.
        /// </summary>
        public KeyLayout this[KeyBoardStyle style]
        {
            get
            {
                // A new layout is built on every read, so two reads with the same style return
                // separate objects, and m_Layout is overwritten each time with the latest one.
                return m_Layout = CreateLayout(style);
            }
        }

        #region Key Board Settings
        /// <summary>
        /// Like every KEY_* field, this is fixed once when the instance is constructed, by an exact
        /// comparison with 1280: a width of 1366 or 1024 gets the second value, just as 800 does.
        /// Used as the default and step width of keys in the 1280 branches, e.g. 89 here.
        /// </summary>
        public int KEY_WIDTH = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 89 : 77;

        /// <summary>
        /// Width of the right-hand column keys (Backspace, Clear, Enter, Undo) in the 1280
        /// NORM_CHERATING_10 branch: 246 pixels, so Backspace placed at 1022 ends at 1268.
        /// </summary>
        public int KEY_WIDTH_LONG = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 246 : 158;

        /// <summary>
        /// Takes the same 573/336 choice as the other settings; the Space keys in CreateLayout are
        /// given their widths as literal numbers, for example 572 in the 1280 branch.
        /// </summary>
        public int KEY_WIDTH_SPACE = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 573 : 336;

        /// <summary>
        /// Key height passed to the rows built in the 1280 branches; 61 there.
        /// </summary>
        public int KEY_HEIGHT = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 61 : 48;

        /// <summary>
        /// Vertical distance between row tops in the 1280 NORM_CHERATING_10 layout: starting at y =
        /// 17, rows sit at 17, 90, 163, 236 and 309. With KEY_HEIGHT 61 this leaves 12 pixels
        /// between rows.
        /// </summary>
        public int KEY_SPACE = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 73 : 54;

        /// <summary>
        /// Horizontal spacing between neighbouring keys; in the 1280 branches key n sits at x + n *
        /// (KEY_WIDTH + KEY_GAP), a step of 89 + 12 = 101 pixels.
        /// </summary>
        public int KEY_GAP = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 12 : 8;

        /// <summary>
        /// Receives each layout built through the indexer; starts null until the first read.
        /// </summary>
        private KeyLayout m_Layout = null;

        /// <summary>
        /// Static, so it is chosen once for the whole process when the type is first used, not per
        /// instance: Tahoma 20 bold at width 1280, otherwise Tahoma 16 bold.
        /// </summary>
        public static Font alphabetFont = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Font("Tahoma", 20, FontStyle.Bold) : new Font("Tahoma", 16, FontStyle.Bold);

        /// <summary>
        /// Also chosen once at type initialization: Tahoma 18 bold at width 1280, otherwise Tahoma
        /// 12 bold.
        /// </summary>
        public static Font wordFont = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Font("Tahoma", 18, FontStyle.Bold) : new Font("Tahoma", 12, FontStyle.Bold);
        #endregion

        /// <summary>
        /// Returns a layout with rows added top to bottom for the given style; a style not listed
        /// here falls to the default case and comes back as an empty KeyLayout rather than null.
        /// </summary>
        private KeyLayout CreateLayout(KeyBoardStyle style)
        {
            KeyLayout layout = new KeyLayout();
            // Working origin for the computed positions; only the 1280 branches assign and read
            // these.
            int x, y;
            switch (style)
            {
                #region STANDARD
                // Fixed coordinates: the single-argument KeyRow receives the same value (6, 60,
                // 114, 168, 222) that the row's explicit-size keys use as their y, so rows step 54
                // pixels while keys are 48 high. Backspace (708 + 86) and Enter (702 + 92) both
                // end at x = 794, aligning the right edge.
                case KeyBoardStyle.STANDARD:
                    //Row 1
                    layout.Add(
                        new KeyRow(6)
                        .Add(6, "`", "~")
                        .Add(60, "1", "!")
                        .Add(114, "2", "@")
                        .Add(168, "3", "#")
                        .Add(222, "4", "$")
                        .Add(276, "5", "%")
                        .Add(330, "6", "^")
                        .Add(384, "7", "&")
                        .Add(438, "8", "*")
                        .Add(492, "9", "(")
                        .Add(546, "0", ")")
                        .Add(600, "-", "_")
                        .Add(654, "=", "+")
                        .Add(708, 6, 86, 48, "Backspace", "Backspace")
                        );
                    //Row 2
                    layout.Add(
                        new KeyRow(60)
                        .Add(81, "q", "Q")
                        .Add(135, "w", "W")
                        .Add(189, "e", "E")
                        .Add(243, "r", "R")
                        .Add(297, "t", "T")
                        .Add(351, "y", "Y")
                        .Add(405, "u", "U")
                        .Add(459, "i", "I")
                        .Add(513, "o", "O")
                        .Add(568, "p", "P")
                        .Add(621, "[", "{")
                        .Add(675, "]", "}")
                        .Add(729, "\\", "|")
                        );
                    //Row 3
                    layout.Add(
                        new KeyRow(114)
                        .Add(108, "a", "A")
                        .Add(162, "s", "S")
                        .Add(216, "d", "D")
                        .Add(270, "f", "F")
                        .Add(324, "g", "G")
                        .Add(378, "h", "H")
                        .Add(432, "j", "J")
                        .Add(486, "k", "K")
                        .Add(540, "l", "L")
                        .Add(594, ";", ":")
                        .Add(648, "'", "\"")
                        .Add(702, 114, 92, 48, "Enter", "Enter")
                        );
                    //Row 4
                    layout.Add(
                        new KeyRow(168)
                        .Add(135, "z", "Z")
                        .Add(189, "x", "X")
                        .Add(243, "c", "C")
                        .Add(297, "v", "V")
                        .Add(351, "b", "B")
                        .Add(405, "n", "N")
                        .Add(459, "m", "M")
                        .Add(513, ",", "<")
                        .Add(568, ".", ">")
                        .Add(621, "/", "?")
                        );
                    //Row 5
                    layout.Add(
                        new KeyRow(222)
                        .Add(72, 222, 102, 48, "Shift", "Shift")
                        .Add(180, 222, 336, 48, "Space", "Space")
                        .Add(522, "◄", "◄")
                        .Add(576, "▲", "▲")
                        .Add(630, "▼", "▼")
                        .Add(684, "►", "►")
                        );
                    // Without this break the code would not compile, since C# forbids falling
                    // through from one populated case into the next.
                    break;
                #endregion
                #region NORM
                // Same five row positions as STANDARD but with ten digits and no punctuation row;
                // Backspace, Clear, Enter and Undo share x = 612 and width 120, so they form one
                // column ending at 732. Row 5 repeats STANDARD's Shift, Space and arrow keys
                // exactly.
                case KeyBoardStyle.NORM:
                    //Row 1
                    layout.Add(
                        new KeyRow(6)
                        .Add(72, "1", "!")
                        .Add(126, "2", "@")
                        .Add(180, "3", "#")
                        .Add(234, "4", "$")
                        .Add(288, "5", "%")
                        .Add(342, "6", "^")
                        .Add(396, "7", "&")
                        .Add(450, "8", "*")
                        .Add(504, "9", "(")
                        .Add(558, "0", ")")
                        .Add(612, 6, 120, 48, "Backspace", "Backspace")
                        );
                    //Row 2
                    layout.Add(
                        new KeyRow(60)
                        .Add(72, "q", "Q")
                        .Add(126, "w", "W")
                        .Add(180, "e", "E")
                        .Add(234, "r", "R")
                        .Add(288, "t", "T")
                        .Add(342, "y", "Y")
                        .Add(396, "u", "U")
                        .Add(450, "i", "I")
                        .Add(504, "o", "O")
                        .Add(558, "p", "P")
                        .Add(612, 60, 120, 48, "Clear", "Clear")
                        );
                    //Row 3
                    layout.Add(
                        new KeyRow(114)
                        .Add(99, "a", "A")
                        .Add(153, "s", "S")
                        .Add(207, "d", "D")
                        .Add(261, "f", "F")
                        .Add(315, "g", "G")
                        .Add(369, "h", "H")
                        .Add(423, "j", "J")
                        .Add(477, "k", "K")
                        .Add(531, "l", "L")
                        .Add(612, 114, 120, 48, "Enter", "Enter")
                        );
                    //Row 4
                    layout.Add(
                        new KeyRow(168)
                        .Add(99, "z", "Z")
                        .Add(153, "x", "X")
                        .Add(207, "c", "C")
                        .Add(261, "v", "V")
                        .Add(315, "b", "B")
                        .Add(369, "n", "N")
                        .Add(423, "m", "M")
                        .Add(477, "-", "_")
                        .Add(531, ".", ">")
                        .Add(612, 168, 120, 48, "Undo", "Undo")
                        );
                    //Row 5
                    layout.Add(
                        new KeyRow(222)
                        .Add(72, 222, 102, 48, "Shift", "Shift")
                        .Add(180, 222, 336, 48, "Space", "Space")
                        .Add(522, "◄", "◄")
                        .Add(576, "▲", "▲")
                        .Add(630, "▼", "▼")
                        .Add(684, "►", "►")
                        );
                    break;
                #endregion
                #region NORM_GENESIS
                // Every position equals the NORM layout shifted 64 pixels left: digits start at 8
                // instead of 72, the letters of rows 3 and 4 at 35 instead of 99, the right column
                // at 548 instead of 612, and Space at 116 instead of 180.
                case KeyBoardStyle.NORM_GENESIS:
                    //Row 1
                    layout.Add(
                        new KeyRow(6)
                        .Add(8, "1", "!")
                        .Add(62, "2", "@")
                        .Add(116, "3", "#")
                        .Add(170, "4", "$")
                        .Add(224, "5", "%")
                        .Add(278, "6", "^")
                        .Add(332, "7", "&")
                        .Add(386, "8", "*")
                        .Add(440, "9", "(")
                        .Add(494, "0", ")")
                        .Add(548, 6, 120, 48, "Backspace", "Backspace")
                        );
                    //Row 2
                    layout.Add(
                        new KeyRow(60)
                        .Add(8, "q", "Q")
                        .Add(62, "w", "W")
                        .Add(116, "e", "E")
                        .Add(170, "r", "R")
                        .Add(224, "t", "T")
                        .Add(278, "y", "Y")
                        .Add(332, "u", "U")
                        .Add(386, "i", "I")
                        .Add(440, "o", "O")
                        .Add(494, "p", "P")
                        .Add(548, 60, 120, 48, "Clear", "Clear")
                        );
                    //Row 3
                    layout.Add(
                        new KeyRow(114)
                        .Add(35, "a", "A")
                        .Add(89, "s", "S")
                        .Add(143, "d", "D")
                        .Add(197, "f", "F")
                        .Add(251, "g", "G")
                        .Add(305, "h", "H")
                        .Add(359, "j", "J")
                        .Add(413, "k", "K")
                        .Add(467, "l", "L")
                        .Add(548, 114, 120, 48, "Enter", "Enter")
                        );
                    //Row 4
                    layout.Add(
                        new KeyRow(168)
                        .Add(35, "z", "Z")
                        .Add(89, "x", "X")
                        .Add(143, "c", "C")
                        .Add(197, "v", "V")
                        .Add(251, "b", "B")
                        .Add(305, "n", "N")
                        .Add(359, "m", "M")
                        .Add(413, "-", "_")
                        .Add(467, ".", ">")
                        .Add(548, 168, 120, 48, "Undo", "Undo")
                        );
                    //Row 5
                    layout.Add(
                        new KeyRow(222)
                        .Add(8, 222, 102, 48, "Shift", "Shift")
                        .Add(116, 222, 336, 48, "Space", "Space")
                        .Add(458, "◄", "◄")
                        .Add(512, "▲", "▲")
                        .Add(566, "▼", "▼")
                        .Add(620, "►", "►")
                        );
                    break;
                #endregion
                #region NUM
                // All three numeric styles share one layout, so NUM_EXT and NUM_GENESIS produce
                // the same keys as NUM. Keys here are added with a single label and no shifted
                // form.
                case KeyBoardStyle.NUM:
                case KeyBoardStyle.NUM_EXT:
                case KeyBoardStyle.NUM_GENESIS:
                    // The width is read again here at build time, independently of the KEY_*
                    // values that were fixed when the instance was created.
                    if (Screen.PrimaryScreen.Bounds.Width == 1280)
                    {
                        // Three-by-three digit grid starting at (10, 121); with KEY_WIDTH 89 and
                        // KEY_GAP 12 the columns fall at 10, 111 and 212.
                        x = 10;
                        y = 121;
                        layout.Add(
                        new KeyRow(y, KEY_WIDTH, KEY_HEIGHT)
                        .Add(x, "1")
                        .Add(x + KEY_WIDTH + KEY_GAP, "2")
                        .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "3")
                       );

                        // Rows step 78 pixels down (121, 199, 277, 355) using a literal rather
                        // than KEY_SPACE; with key height 61 that leaves 17 pixels between rows.
                        layout.Add(
                        new KeyRow(y + 78, KEY_WIDTH, KEY_HEIGHT)
                        .Add(x, "4")
                        .Add(x + KEY_WIDTH + KEY_GAP, "5")
                        .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "6")
                       );

                        layout.Add(
                        new KeyRow(y + 78 * 2, KEY_WIDTH, KEY_HEIGHT)
                        .Add(x, "7")
                        .Add(x + KEY_WIDTH + KEY_GAP, "8")
                        .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "9")
                       );

                        // The bottom row leaves the first column empty: 0 takes the middle column
                        // (111) and the decimal point the right column (212).
                        layout.Add(
                        new KeyRow(y + 78 * 3, KEY_WIDTH, KEY_HEIGHT)
                        .Add(x + KEY_WIDTH + KEY_GAP, "0")
                        .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, ".")
                       );

                        // The command keys get their own rows with literal sizes 268 by 60 and all
                        // sit at x = 22; each row's first argument (469, 548, 626) continues the
                        // vertical sequence below the grid, which ends at 355 + 61 = 416.
                        layout.Add(
                        new KeyRow(469, 268, 60)
                        .Add(22, "Enter")
                       );

                        layout.Add(
                        new KeyRow(548, 268, 60)
                        .Add(22, "Clear")
                       );

                        layout.Add(
                        new KeyRow(626, 268, 60)
                        .Add(22, "Undo")
                       );
                    }
                    else
                    {
                        // Fixed coordinates for other widths: 70 by 40 keys at x = 6, 85 and 165,
                        // with rows at 70, 120, 165 and 210.
                        layout.Add(
                        new KeyRow(70, 70, 40)
                        .Add(6, "1")
                        .Add(85, "2")
                        .Add(165, "3")
                       );

                        layout.Add(
                        new KeyRow(120, 70, 40)
                        .Add(6, "4")
                        .Add(85, "5")
                        .Add(165, "6")
                       );

                        layout.Add(
                        new KeyRow(165, 70, 40)
                        .Add(6, "7")
                        .Add(85, "8")
                        .Add(165, "9")
                       );

                        // As in the 1280 branch, the left slot of the bottom row stays empty.
                        layout.Add(
                        new KeyRow(210, 70, 40)
                        .Add(85, "0")
                        .Add(165, ".")
                       );

                        // Enter, Clear and Undo are 210 by 40 at x = 15, stacked at 280, 325 and
                        // 375.
                        layout.Add(
                        new KeyRow(280, 210, 40)
                        .Add(15, "Enter")
                       );

                        layout.Add(
                        new KeyRow(325, 210, 40)
                        .Add(15, "Clear")
                       );

                        layout.Add(
                        new KeyRow(375, 210, 40)
                        .Add(15, "Undo")
                       );
                    }
                    break;
                #endregion
                #region CHERATING_7
                // Keys are 58 by 48 and step 64 pixels across (6, 70, 134 …); the right column at
                // 646 with width 145 ends at 791. In row 5, Shift spans 5 to 129, Space 134 to
                // 540, and the arrows step 63 from 545 to 734.
                case KeyBoardStyle.NORM_CHERATING_7:
                    //Row 1
                    layout.Add(
                        new KeyRow(6, 58, 48)
                        .Add(6, "1", "!")
                        .Add(70, "2", "@")
                        .Add(134, "3", "#")
                        .Add(198, "4", "$")
                        .Add(262, "5", "%")
                        .Add(326, "6", "^")
                        .Add(390, "7", "&")
                        .Add(454, "8", "*")
                        .Add(518, "9", "(")
                        .Add(582, "0", ")")
                        .Add(646, 6, 145, 48, "Backspace", "Backspace")
                        );
                    //Row 2
                    layout.Add(
                        new KeyRow(60, 58, 48)
                        .Add(6, "q", "Q")
                        .Add(70, "w", "W")
                        .Add(134, "e", "E")
                        .Add(198, "r", "R")
                        .Add(262, "t", "T")
                        .Add(326, "y", "Y")
                        .Add(390, "u", "U")
                        .Add(454, "i", "I")
                        .Add(518, "o", "O")
                        .Add(582, "p", "P")
                        .Add(646, 60, 145, 48, "Clear", "Clear")
                        );
                    //Row 3
                    layout.Add(
                        new KeyRow(114, 58, 48)
                        .Add(37, "a", "A")
                        .Add(101, "s", "S")
                        .Add(165, "d", "D")
                        .Add(229, "f", "F")
                        .Add(293, "g", "G")
                        .Add(357, "h", "H")
                        .Add(421, "j", "J")
                        .Add(485, "k", "K")
                        .Add(549, "l", "L")
                        .Add(646, 114, 145, 48, "Enter", "Enter")
                        );
                    //Row 4
                    layout.Add(
                        new KeyRow(168, 58, 48)
                        .Add(37, "z", "Z")
                        .Add(101, "x", "X")
                        .Add(165, "c", "C")
                        .Add(229, "v", "V")
                        .Add(293, "b", "B")
                        .Add(357, "n", "N")
                        .Add(421, "m", "M")
                        .Add(485, "-", "_")
                        .Add(549, ".", ">")
                        .Add(646, 168, 145, 48, "Undo", "Undo")
                        );
                    //Row 5
                    layout.Add(
                        new KeyRow(222, 58, 48)
                        .Add(5, 222, 124, 48, "Shift", "Shift")
                        .Add(134, 222, 406, 48, "Space", "Space")
                        .Add(545, "◄", "◄")
                        .Add(608, "▲", "▲")
                        .Add(671, "▼", "▼")
                        .Add(734, "►", "►")
                        );
                    break;
                #endregion
                #region CHERATING_10
                // The only text style that also adds a Hide key at the start of its bottom row.
                case KeyBoardStyle.NORM_CHERATING_10:

                    // The 1280 branch computes every key from the KEY_* fields, while the else
                    // branch uses literal numbers for a 30-pixel-high keyboard.
                    if (Screen.PrimaryScreen.Bounds.Width == 1280)
                    {

                        // Rows 1 and 2 start at x = 12, so digit and letter keys run 12, 113, …,
                        // 921, and the long key at 12 + 10 * 101 = 1022 ends at 1022 + 246 = 1268.
                        x = 12;
                        y = 17;
                        //Row 1
                        layout.Add(
                            new KeyRow(y, KEY_WIDTH, KEY_HEIGHT)
                            .Add(x, "1", "!")
                            .Add(x + KEY_WIDTH + KEY_GAP, "2", "@")
                            .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "3", "#")
                            .Add(x + KEY_WIDTH * 3 + KEY_GAP * 3, "4", "$")
                            .Add(x + KEY_WIDTH * 4 + KEY_GAP * 4, "5", "%")
                            .Add(x + KEY_WIDTH * 5 + KEY_GAP * 5, "6", "^")
                            .Add(x + KEY_WIDTH * 6 + KEY_GAP * 6, "7", "&")
                            .Add(x + KEY_WIDTH * 7 + KEY_GAP * 7, "8", "*")
                            .Add(x + KEY_WIDTH * 8 + KEY_GAP * 8, "9", "(")
                            .Add(x + KEY_WIDTH * 9 + KEY_GAP * 9, "0", ")")
                            .Add(x + KEY_WIDTH * 10 + KEY_GAP * 10, y, KEY_WIDTH_LONG, KEY_HEIGHT, "Backspace", "Backspace")
                            );
                        //Row 2
                        layout.Add(
                            new KeyRow(y + KEY_SPACE, KEY_WIDTH, KEY_HEIGHT)
                            .Add(x, "q", "Q")
                            .Add(x + KEY_WIDTH + KEY_GAP, "w", "W")
                            .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "e", "E")
                            .Add(x + KEY_WIDTH * 3 + KEY_GAP * 3, "r", "R")
                            .Add(x + KEY_WIDTH * 4 + KEY_GAP * 4, "t", "T")
                            .Add(x + KEY_WIDTH * 5 + KEY_GAP * 5, "y", "Y")
                            .Add(x + KEY_WIDTH * 6 + KEY_GAP * 6, "u", "U")
                            .Add(x + KEY_WIDTH * 7 + KEY_GAP * 7, "i", "I")
                            .Add(x + KEY_WIDTH * 8 + KEY_GAP * 8, "o", "O")
                            .Add(x + KEY_WIDTH * 9 + KEY_GAP * 9, "p", "P")
                            .Add(x + KEY_WIDTH * 10 + KEY_GAP * 10, y + KEY_SPACE, KEY_WIDTH_LONG, KEY_HEIGHT, "Clear", "Clear")
                            );
                        //Row 3
                        x = 68;
                        // x was moved to 68 so rows 3 and 4 are indented, placing 'a' at 68 and
                        // 'l' at 68 + 8 * 101 = 876. Enter and Undo use a base of 8 instead of x,
                        // giving 8 + 1010 = 1018, four pixels left of Backspace and Clear at 1022.
                        layout.Add(
                            new KeyRow(y + KEY_SPACE * 2, KEY_WIDTH, KEY_HEIGHT)
                            .Add(x, "a", "A")
                            .Add(x + KEY_WIDTH + KEY_GAP, "s", "S")
                            .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "d", "D")
                            .Add(x + KEY_WIDTH * 3 + KEY_GAP * 3, "f", "F")
                            .Add(x + KEY_WIDTH * 4 + KEY_GAP * 4, "g", "G")
                            .Add(x + KEY_WIDTH * 5 + KEY_GAP * 5, "h", "H")
                            .Add(x + KEY_WIDTH * 6 + KEY_GAP * 6, "j", "J")
                            .Add(x + KEY_WIDTH * 7 + KEY_GAP * 7, "k", "K")
                            .Add(x + KEY_WIDTH * 8 + KEY_GAP * 8, "l", "L")
                            .Add(8 + KEY_WIDTH * 10 + KEY_GAP * 10, y + KEY_SPACE * 2, KEY_WIDTH_LONG, KEY_HEIGHT, "Enter", "Enter")
                            );
                        //Row 4
                        layout.Add(
                            new KeyRow(y + KEY_SPACE * 3, KEY_WIDTH, KEY_HEIGHT)
                            .Add(x, "z", "Z")
                            .Add(x + KEY_WIDTH + KEY_GAP, "x", "X")
                            .Add(x + KEY_WIDTH * 2 + KEY_GAP * 2, "c", "C")
                            .Add(x + KEY_WIDTH * 3 + KEY_GAP * 3, "v", "V")
                            .Add(x + KEY_WIDTH * 4 + KEY_GAP * 4, "b", "B")
                            .Add(x + KEY_WIDTH * 5 + KEY_GAP * 5, "n", "N")
                            .Add(x + KEY_WIDTH * 6 + KEY_GAP * 6, "m", "M")
                            .Add(x + KEY_WIDTH * 7 + KEY_GAP * 7, "-", "_")
                            .Add(x + KEY_WIDTH * 8 + KEY_GAP * 8, ".", ",")
                            .Add(8 + KEY_WIDTH * 10 + KEY_GAP * 10, y + KEY_SPACE * 3, KEY_WIDTH_LONG, KEY_HEIGHT, "Undo", "Undo")
                            );


                        // x must be restored to 12 before row 5, otherwise Hide and Shift would
                        // inherit the 68 indent left over from rows 3 and 4. Shift then spans 113
                        // to 258, Space 281 to 853, and the four remaining keys sit at 872, 974,
                        // 1076 and 1178, a step of 102; their labels are passed exactly as
                        // written.
                        x = 12;
                        //Row 5
                        layout.Add(
                            new KeyRow(y + KEY_SPACE * 4, KEY_WIDTH, KEY_HEIGHT)
                            .Add(x, "Hide", "Hide")
                            .Add(x + KEY_WIDTH + KEY_GAP, y + KEY_SPACE * 4, 145, KEY_HEIGHT, "Shift", "Shift")
                            .Add(281, y + KEY_SPACE * 4, 572, KEY_HEIGHT, "Space", "Space")
                            .Add(872, "Dec(37)", "Dec(37)")
                            .Add(974, "Hex(26)", "Hex(26)")
                            .Add(1076, "Hex(28)", "Hex(28)")
                            .Add(1178, "Hex(27)", "Hex(27)")
                            );
                    }
                    else
                    {
                        //Row 1
                        layout.Add(
                            new KeyRow(5, 60, 30)
                            .Add(5, "1", "!")
                            .Add(70, "2", "@")
                            .Add(130, "3", "#")
                            .Add(195, "4", "$")
                            .Add(260, "5", "%")
                            .Add(320, "6", "^")
                            .Add(385, "7", "&")
                            .Add(445, "8", "*")
                            .Add(510, "9", "(")
                            .Add(575, "0", ")")
                            .Add(635, 5, 158, 30, "Backspace", "Backspace")
                            );
                        //Row 2
                        layout.Add(
                            new KeyRow(40, 60, 30)
                            .Add(5, "q", "Q")
                            .Add(70, "w", "W")
                            .Add(130, "e", "E")
                            .Add(195, "r", "R")
                            .Add(260, "t", "T")
                            .Add(320, "y", "Y")
                            .Add(385, "u", "U")
                            .Add(445, "i", "I")
                            .Add(510, "o", "O")
                            .Add(575, "p", "P")
                            .Add(635, 40, 158, 30, "Clear", "Clear")
                            );
                        //Row 3
                        layout.Add(
                            new KeyRow(75, 60, 30)
                            .Add(40, "a", "A")
                            .Add(105, "s", "S")
                            .Add(165, "d", "D")
                            .Add(230, "f", "F")
                            .Add(290, "g", "G")
                            .Add(355, "h", "H")
                            .Add(420, "j", "J")
                            .Add(480, "k", "K")
                            .Add(545, "l", "L")
                            .Add(635, 75, 158, 30, "Enter", "Enter")
                            );
                        //Row 4
                        layout.Add(
                            new KeyRow(110, 60, 30)
                            .Add(40, "z", "Z")
                            .Add(105, "x", "X")
                            .Add(165, "c", "C")
                            .Add(230, "v", "V")
                            .Add(290, "b", "B")
                            .Add(355, "n", "N")
                            .Add(420, "m", "M")
                            .Add(480, "-", "_")
                            .Add(545, ".", ">")
                            .Add(635, 110, 158, 30, "Undo", "Undo")
                            );

                        //Row 5
                        layout.Add(
                            new KeyRow(145, 60, 30)
                            .Add(5, "Hide", "Hide")
                            .Add(70, 145, 90, 30, "Shift", "Shift")
                            .Add(175, 145, 360, 30, "Space", "Space")
                            .Add(545, "◄", "◄")
                            .Add(605, "▲", "▲")
                            .Add(670, "▼", "▼")
                            .Add(735, "►", "►")
                            );
                    }
                    break;
                #endregion
                // Unknown styles add nothing, so the caller receives a layout with no rows.
                default: break;
            }
            // The layout is returned even when empty; storing it in m_Layout is left to the
            // indexer.
            return layout;
        }
    }
}
