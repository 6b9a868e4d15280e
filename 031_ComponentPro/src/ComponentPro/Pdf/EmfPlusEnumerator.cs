/*
 * Drives record-by-record enumeration of a System.Drawing metafile for rendering. Setting a source
 * converts it through PdfMetafile.CreatePdfMetafile, reads the converted header, and picks an EMF+
 * or EMF handler by its type, carrying the current renderer across. EnumerateMetafile plays the
 * converted metafile on a throwaway 1×1 bitmap Graphics, so each record reaches the handler's
 * callback, and it reports any failure to the renderer. GraphicsContext holds two 256-slot tables
 * of drawing objects addressed by the low byte of an index, and it disposes an object when its
 * slot is overwritten.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

using ComponentPro.Pdf.Common;
using ComponentPro.Pdf.Interior;
using ComponentPro.Pdf.Styles;
using ComponentPro.Pdf.Graphics.Imaging;
using ComponentPro.Pdf.Metadata;
using ComponentPro.Pdf.FontsData.TrueTypeData;

namespace ComponentPro.Pdf {
    /// Contains the metafile stream and allows the programmer to enumerate the records that make up the metafile. 
    internal class EmfPlusEnumerator : IDisposable {
        
        /// <summary>
        /// Prefers the renderer held by the current handler and falls back to the locally stored
        /// one. It dereferences meta directly, so it depends on a metafile having been set.
        /// </summary>
        public MetafileRenderer Renderer {
            get {
                if (meta.Renderer == null) {
                    return mRenderer;
                }

                return meta.Renderer;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("Renderer");
                }

                // The renderer goes to the handler when one exists, otherwise it is kept until
                // InitFileMetafile copies it onto the next handler.
                if (meta != null) {
                    meta.Renderer = value;
                }
                else {
                    mRenderer = value;
                }
            }
        }

        
        /// <summary>
        /// The getter returns the converted metafile, not the object that was assigned.
        /// </summary>
        public Metafile SourceMetafile {
            set {
                this.SetMetafile(value);
            }
            get {
                return targetMetafile;
            }
        }

        
        /// <summary>
        /// Forwarded to the handler, so this property and NativeGraphics are usable only between
        /// construction and Dispose, which clears meta.
        /// </summary>
        public object NativeDC {
            get {
                return meta.NativeDC;
            }
        }

        
        public object NativeGraphics {
            get {
                return meta.NativeGraphics;
            }
        }

        internal IFileMetafile FileMetafile {
            get {
                return meta;
            }
        }
        #region Constructors

        private Metafile targetMetafile;
        private IFileMetafile meta;
        private MetafileRenderer mRenderer;
        private bool disposed;
        /// <summary>
        /// Set when the source header is neither EMF nor EMF+; only then does Dispose release the
        /// converted metafile.
        /// </summary>
        private bool ownsTargetMetafile;
        private EmfPlusEnumerator() {
        }

        
        public EmfPlusEnumerator(MetafileRenderer renderer, Metafile metaFile)
            : this() {
            if (metaFile == null) {
                throw new ArgumentNullException("metaFile");
            }

            // The metafile is set first so that a handler exists, and the renderer assignment
            // below lands on it rather than in the fallback field.
            this.SetMetafile(metaFile);
            this.Renderer = renderer;
        }
        #endregion Constructors

        #region Members

        public void Dispose() {
            if (!disposed) {
                if (meta != null) {
                    meta.Dispose();
                    meta = null;
                }

                // A converted EMF or EMF+ source is left undisposed; the reference is cleared
                // either way.
                if (ownsTargetMetafile && targetMetafile != null) {
                    targetMetafile.Dispose();
                }
                targetMetafile = null;
                disposed = true;
            }
        }
        #endregion Members

        #region Methods

        
        public bool EnumerateMetafile() {
            bool success = true;
            // Only the location (0, 0) of this rectangle is used, as the playback destination
            // point.
            RectangleF rectangle = new RectangleF(0, 0,
                this.SourceMetafile.Width, this.SourceMetafile.Height);

            try {
                // A 1×1 bitmap supplies a Graphics purely to drive enumeration; records are
                // delivered to meta.Ecb and are not drawn here.
                using (Bitmap stubBitmap = new Bitmap(1, 1))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(stubBitmap)) {
                    graphics.EnumerateMetafile(this.SourceMetafile, rectangle.Location, meta.Ecb);
                }
            }
            catch (Exception ex) {
                // Any exception, including one from the callback, is handed to the renderer, and
                // the method returns false instead of throwing.
                success = false;
                Renderer.OnException(ex);
            }

            return success;
        }

        
        private void SetMetafile(Metafile value) {
            if (value == null) {
                throw new ArgumentNullException("metaFile");
            }
            
            // Assigning the currently held converted instance again does nothing.
            if (targetMetafile != value) {
                // Init PDF metafile header
                MetafileHeader hdr = value.GetMetafileHeader();
                if (!hdr.IsEmfOrEmfPlus()) {
                    ownsTargetMetafile = true;
                }

                // Enumeration and resolution both use the converted metafile.
                targetMetafile = Graphics.PdfMetafile.CreatePdfMetafile(value);
                

                SizeF resolution = new SizeF(targetMetafile.HorizontalResolution, targetMetafile.VerticalResolution);
                // The header is read again from the converted metafile, so the handler type
                // matches what is actually enumerated.
                hdr = targetMetafile.GetMetafileHeader();
                InitFileMetafile(hdr, resolution);
            }
        }

        
        private void InitFileMetafile(MetafileHeader header, SizeF resolution) {
            if (header == null) {
                throw new ArgumentNullException("header");
            }

            // Captured before meta is replaced, taking the handler's renderer first and then the
            // fallback field.
            MetafileRenderer previousRenderer = (meta != null && meta.Renderer != null) ? meta.Renderer : mRenderer;

            // Only these four types create a handler; any other type leaves meta as it was.
            switch (header.Type) {
                case MetafileType.EmfPlusOnly: {
                        meta = new EmfPlusMetafile(MetafileType.EmfPlusOnly, resolution);
                        break;
                    }
                case MetafileType.EmfPlusDual: {
                        meta = new EmfPlusMetafile(MetafileType.EmfPlusDual, resolution);
                        break;
                    }
                case MetafileType.Emf: {
                        meta = new EmfMetafile(MetafileType.Emf, resolution);
                        break;
                    }
                case MetafileType.Wmf: {
                        meta = new EmfMetafile(MetafileType.Wmf, resolution);
                        break;
                    }
            }

            // Since meta was just replaced, its renderer is unset, so the renderer captured
            // before the switch is carried over.
            if (previousRenderer != null) {
                meta.Renderer = previousRenderer;
            }

            // Tags the handler with the converted metafile, because the SourceMetafile getter
            // returns targetMetafile.
            meta.Tag = this.SourceMetafile;
        }
        #endregion Methods

        /// <summary>
        /// Marshaled sizes of int, short and float, which are 4, 2 and 4 bytes.
        /// </summary>
        static readonly int intAlignSize = Marshal.SizeOf(typeof(int));
        static readonly int shortAlignSize = Marshal.SizeOf(typeof(short));
        static readonly int floatAlignSize = Marshal.SizeOf(typeof(float));

        const byte GDIP_EMFPLUSFLAGS_GRAPHICSDISABLED = 0x02;
        const byte GDIP_EMFPLUSFLAGS_CONTINUOUS = 0x4;

        const int MetafileVersionFlag = 0x10000000;
        const int MetafileFlagMask = 0xff00;
        const int MetafileTypeMask = 0x6000;
        const int RecordAlignment = 4;
    }

    /// Simple container to handle the main components for rendering graphics objects.
    internal class GraphicsContext {

        /// Gets the <see cref="System.Drawing.Graphics"/> object.
        public System.Drawing.Graphics Graphics {
            get {
                return graphics;
            }
        }
        #region Constructors
        /// <summary>
        /// Masking with 0xFF maps any int to 0–255, for example 257 to 1 and −1 to 255, so masked
        /// indices always fall inside the 256-slot tables.
        /// </summary>
        private const int ItemIndexMask = 0xFF;
        private object[] items;
        private object[] customDrawItems;
        private System.Drawing.Graphics graphics;
        private Image image;

        
        public GraphicsContext() {
            // The 1×1 bitmap exists only to obtain a Graphics object from it.
            image = new Bitmap(1, 1);
            graphics = System.Drawing.Graphics.FromImage(image);
            items = new object[256];
            customDrawItems = new object[256];
        }
        #endregion Constructors

        #region Methods
        
        /// <summary>
        /// Returns null when the slot is empty or holds an object of another type; the brush and
        /// pen getters behave the same way.
        /// </summary>
        public Font GetFontItem(int index) {
            index &= ItemIndexMask;
            Font font = this.GetItem(index) as Font;
            return font;
        }

        
        public Brush GetBrushItem(int index) {
            index &= ItemIndexMask;
            Brush brush = this.GetItem(index) as Brush;
            return brush;
        }

        
        public Pen GetPenItem(int index) {
            index &= ItemIndexMask;
            Pen pen = this.GetItem(index) as Pen;
            return pen;
        }

        
        /// <summary>
        /// The previous occupant of the slot is disposed when it is replaced.
        /// </summary>
        public void SetPenItem(int index, Pen pen) {
            index &= ItemIndexMask;
            this.SetItem(index, pen);
        }

        
        /// <summary>
        /// Disposes every disposable item in the main table and then drops the table, so item
        /// access must not follow Dispose; custom-draw items are not touched here.
        /// </summary>
        private void DisposeItems() {
            if (items != null) {
                for (int index = 0; index < items.Length; index++) {
                    object o = items[index];
                    IDisposable disp = o as IDisposable;
                    if (disp != null) {
                        disp.Dispose();
                        items[index] = null;
                    }
                }
                items = null;
            }
        }

        
        /// <summary>
        /// Slots share the masked index space with the typed getters, so a font and a pen at the
        /// same index replace each other.
        /// </summary>
        public object GetItem(int index) {
            object item = null;
            index &= ItemIndexMask;

            if (index >= 0 || index < items.Length) {
                item = items[index];
            }

            // Object could be null.
            return item;
        }

        
        public void SetItem(int index, object item) {
            index &= ItemIndexMask;

            // A null item is ignored and leaves the slot and its current occupant unchanged.
            if (index >= 0 && index < items.Length && item != null) {
                IDisposable disp = items[index] as IDisposable;
                if (disp != null) {
                    disp.Dispose();
                }

                items[index] = item;
            }
        }

        
        /// <summary>
        /// Separate 256-slot table with the same masking as the main one; an empty slot yields
        /// null.
        /// </summary>
        public object GetCustomDrawItem(int slotIndex) {
            object item = null;
            slotIndex &= ItemIndexMask;

            if (slotIndex >= 0 || slotIndex < customDrawItems.Length) {
                item = customDrawItems[slotIndex];
            }

            // Object could be null.
            return item;
        }

        
        public void SetCustomDrawItem(int slotIndex, object item) {
            slotIndex &= ItemIndexMask;
            
            // The rule is the same as in SetItem: null is ignored, and a disposable occupant is
            // disposed before it is replaced.
            if (slotIndex >= 0 && slotIndex < customDrawItems.Length && item != null) {
                IDisposable disp = customDrawItems[slotIndex] as IDisposable;

                if (disp != null) {
                    disp.Dispose();
                }
                customDrawItems[slotIndex] = item;
            }
        }
        #endregion Methods

        #region Disposable Members

        
        /// <summary>
        /// Releases only the main item table.
        /// </summary>
        public void Dispose() {
            this.DisposeItems();
        }
        #endregion Disposable Members
    }
}
