/*
 * Drives one full pass over a document reader and hands each element to abstract handlers that a
 * subclass implements. c_TYB stores the reader, calls its c_UGX header step, runs the c_RM8 walk,
 * and closes the reader with c_OAX. The walk handles setup and parts B, E and D first, then loops
 * over elements until c_W9W reports c_QDB.F, sending each one to a handler through c_W9W and
 * c_ZM8. c_QM8 keeps the reader's c_BCX value from after the last handled element.
 */
using System;
using ComponentPro.Word;
using ComponentPro.Word.DataFile;

namespace Word.Support {
    /// <summary>
    /// Общий абстрактный класс обработки элементов документа
    /// </summary>
    [CLSCompliantAttribute(false)]
    internal abstract class c_KCB {
        protected c_LBB c_AA8;
        protected c_QBB c_ESW;
        /// <summary>
        /// Holds the reader's c_BCX value after the last handled element; c_RM8 seeds it before the
        /// element loop starts.
        /// </summary>
        protected int c_QM8 = 0;

        #region Операции над объектами
        protected abstract void c_VM8(c_LBB reader);
        protected abstract void c_WM8(c_NCB list, int index);
        protected abstract void c_SM8(c_MBB reader, c_RDB part);
        protected abstract void c_UM8(c_MBB reader);
        protected abstract void c_EL8(c_LBB reader);
        protected abstract void c_NAX(c_LBB reader, BreakType breakType);
        protected abstract void c_YM8(c_LBB reader);
        protected abstract void c_AL8(c_MBB reader);
        protected abstract void c_QAX(c_MBB reader);
        protected abstract void c_RAX(c_MBB reader);
        protected abstract void c_SAX(c_MBB reader);
        protected abstract void c_VNP(c_MBB reader);
        protected abstract void c_LAX(c_MBB reader);
        protected abstract void c_MAX(c_MBB reader);
        protected abstract void c_AHX(c_LBB reader);
        protected abstract void c_CL8(c_MBB reader);
        protected abstract void c_PAX(c_MBB reader);
        protected abstract void c_SJX(c_MBB reader, c_Z9A field);
        protected abstract void c_GL8(c_MBB reader, c_V9A format);

        protected abstract void c_TM8(c_LBB reader);
        protected abstract void c_CBX(c_MBB reader);
        protected abstract void c_BL8(c_MBB reader);
        protected abstract void c_DBX(c_MBB reader);
        protected abstract void c_JL8(c_MBB reader);

        protected abstract void c_BBX(c_LBB reader);
        protected abstract void c_KL8(c_MBB reader);
        protected abstract void c_KAX(c_LBB reader);
        protected abstract void c_TAX(c_MBB reader);
        #endregion

        internal c_KCB() {
        }

        #region Обработка документа
        /// <summary>
        /// c_UGX must come before the walk and c_OAX after it, because readers such as Word97Reader
        /// refuse element reads until their header has been read.
        /// </summary>
        protected void c_TYB(c_LBB reader) {
            this.c_AA8 = reader;
            this.c_AA8.c_UGX();
            this.c_RM8(c_AA8);
            this.c_AA8.c_OAX();
        }

        /// <summary>
        /// c_AHX runs before any part is read. Parts B, E and D are handled before c_TM8 and the
        /// main loop. c_VM8 runs only after c_W9W reports c_QDB.F.
        /// </summary>
        protected virtual void c_RM8(c_LBB reader) {
            this.c_AHX(reader);

            this.c_SM8(reader, c_RDB.B);
            this.c_SM8(reader, c_RDB.E);
            this.c_SM8(reader, c_RDB.D);
            this.c_TM8(reader);

            (reader as c_GCB).c_LKX();
            // The starting position is recorded after c_LKX, so it reflects the reader's state
            // once that step has run.
            this.c_QM8 = reader.c_BCX;
            while (reader.c_W9W() != c_QDB.F) {
                this.c_UM8(reader);
                this.c_W9W(reader);
            }
            this.c_VM8(reader);
        }

        /// <summary>
        /// Types C, D, E, L and R are handled here, and c_QM8 is updated at the end. Every other
        /// type goes to c_ZM8, which updates c_QM8 itself, so this method returns early for those.
        /// </summary>
        protected virtual void c_W9W(c_MBB reader) {
            c_LBB trj = reader as c_LBB;
            switch (trj.c_EBX) {
                case c_QDB.C:
                    c_YM8(trj);
                    break;
                case c_QDB.D://PageBreak
                    c_NAX(trj, BreakType.PageBreak);
                    break;
                case c_QDB.E://ColumnBreak
                    c_NAX(trj, BreakType.ColumnBreak);
                    break;

                case c_QDB.L:
                    c_KAX(trj);
                    break;


                case c_QDB.R:
                    c_BBX(trj);
                    break;

                default:
                    c_ZM8(trj);
                    return;
            }
            this.c_QM8 = trj.c_BCX;
        }

        /// <summary>
        /// For types A and T, an element whose comment or footnote entry is auto-numbered goes to
        /// c_KAX instead of the usual handler. This check applies only when the reader is a c_LBB.
        /// Type L is handled only for c_PCB or c_RCB readers. Types with no case are not handled
        /// but still advance c_QM8.
        /// </summary>
        protected virtual void c_ZM8(c_MBB reader) {
            switch (reader.c_EBX) {
                case c_QDB.A:
                    if (reader is c_LBB) {
                        var paragph = reader as c_LBB;
                        if (paragph.c_HAX || paragph.c_JAX) {
                            c_KAX(paragph);
                            break;
                        }
                    }
                    c_MAX(reader);
                    break;
                case c_QDB.B:
                    c_LAX(reader);
                    break;
                case c_QDB.G:
                    c_VNP(reader);
                    break;
                case c_QDB.J:
                    c_QAX(reader);
                    break;
                case c_QDB.K:
                    c_RAX(reader);
                    break;
                case c_QDB.M:
                    c_SAX(reader);
                    break;
                case c_QDB.N:
                    c_AL8(reader);
                    break;
                case c_QDB.P:
                    c_BL8(reader);
                    break;
                case c_QDB.S:
                    c_CL8(reader);
                    break;
                case c_QDB.H:
                    c_PAX(reader);
                    break;

                case c_QDB.T:
                    if (reader is c_LBB) {
                        var paragph = reader as c_LBB;
                        if (paragph.c_HAX || paragph.c_JAX) {
                            c_KAX(paragph);
                            break;
                        }
                    }
                    c_CBX(reader);
                    break;

                case c_QDB.L:
                    if (reader is c_PCB || reader is c_RCB) {
                        c_TAX(reader);
                    }
                    break;

                case c_QDB.U:
                    c_DBX(reader);
                    break;
            }

            this.c_QM8 = reader.c_BCX;
        }
        #endregion
    }
}
