/*
 * Describes a picture placed in a rectangle with an alignment and a file path, and owns the
 * UIImage loaded from that path. The first read of Image creates the image and caches it. Changing
 * Path to a different string disposes the cached image so the next read reloads it. Assigning
 * Image disposes the previous image unless it is the same object. Dispose releases the cached
 * image, and a later read of Image loads a fresh one. The copy constructor copies alignment, bound
 * and path but not the image, so each instance loads and disposes its own.
 */
using System;
using System.Drawing;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIImaging;

namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    public class LPicture : IDisposable
    {
		LAlignment imageAlignment = LAlignment.LEFT;
        Rectangle bound = Rectangle.Empty;
		UIImage image = null;
		String imagePath = String.Empty;

		public LAlignment Alignment
		{
			get
			{
				return imageAlignment;
			}

			set
			{
				imageAlignment = value;
			}
        }

        public Rectangle Bound
        {
            get
            {
                return bound;
            }

            set
            {
                bound = value;
            }
        }

        public Size Size
        {
            get
            {
                return bound.Size;
            }

            set
            {
                // This works because bound is a field, so the Rectangle struct is changed in place
                // rather than through a copy.
                bound.Size = value;
            }
        }

        public Point Location
        {
            get
            {
                return bound.Location;
            }

            set
            {
                bound.Location = value;
            }
        }

        public UIImage Image
        {
            get
            {
                if (image == null)
                {
					image = new UIImage(imagePath);
                }

                return image;
            }

            set
			{
				if (image != null && !object.ReferenceEquals(image, value))
				{
					image.Dispose();
					image = null;
				}
				image = value;
            }
        }

		public String Path
		{
			get
			{
				return imagePath;
			}

			set
			{
                if (imagePath != value)
                {
                    imagePath = value;
                    if (image != null)
                    {
                        image.Dispose();
                        image = null;
                    }
                }
			}
		}
		
		public bool HasLocation
		{
			get
			{
				// A picture placed at (0, 0) reports no location, because Point.IsEmpty is true
				// only when both coordinates are zero.
				return !bound.Location.IsEmpty;
			}
        }

		public LPicture()
		{
		}

		public LPicture(LPicture p)
		{
            this.Alignment = p.Alignment;
            this.Bound = p.Bound;
            this.Path = p.Path;
		}

		public void Dispose()
		{
			if (image != null)
			{ 
				image.Dispose();
				image = null;
			}
        }
    }
}
