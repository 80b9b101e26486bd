/*
 * Stores keyed images in one list and draws them by index. Each Image added is redrawn into a new
 * ImageSize bitmap (32x32 by default) unless it already matches that size; icons are converted
 * with ToBitmap and not resized. The nested ImageCollection holds no data of its own and works
 * directly on its owner's _imageList. Keys may repeat or be null, and key and image lookups return
 * the first match in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class DvImageList
	{
		protected class ImageItem
		{
			public Image Image;
			public string Key;
			public ImageItem(string key, Icon icon)
			{
				Key = key;
				Image = icon.ToBitmap();
			}
			public ImageItem(string key, Image image)
			{
				Key = key;
				Image = image;
			}
		}

		public class ImageCollection
		{
			private DvImageList _owner;
			/// <summary>
			/// Instances come only through the internal constructor, so every collection is bound
			/// to an owner list.
			/// </summary>
			private ImageCollection() { }
			internal ImageCollection(DvImageList imageList)
			{
				_owner = imageList;
			}
			public int Count
			{
				get { return _owner._imageList.Count; }
			}
			public bool Empty
			{
				get
				{
					if (Count <= 0) return true;
					return false;
				}
			}
			public int Add(Icon icon)
			{
				// Stored with a null key; IndexOfKey(null) matches the first such item.
				return Add(null, icon);
			}
			public int Add(Image image)
			{
				return Add(null, image);
			}
			public int Add(string key, Icon icon)
			{
				_owner._imageList.Add(new ImageItem(key, icon));
				// The new item is appended, so its index is the last position.
				return _owner._imageList.Count - 1;
			}
			public int Add(string key, Image image)
			{
				// A null image is rejected with -1 and nothing is added.
				if (image == null)
					return -1;
				// Resize the image (if needed)
				if (image.Size != _owner.ImageSize)
				{
					// By default the image is stretched over the whole target bitmap.
					int destX = 0;
					int destY = 0;
					int width = _owner.ImageSize.Width;
					int height = _owner.ImageSize.Height;
					// A new 32bpp ARGB bitmap starts fully transparent, so any area left uncovered
					// by an aspect-kept drawing stays transparent.
					Bitmap smallImage = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					Graphics g = Graphics.FromImage(smallImage);
					if (_owner.SmoothResize)
					{
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
						g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					}
					if (_owner.KeepAspectOnResize)
					{
						// The rectangle returned by AspectRect replaces the destination area
						// within the target bitmap.
						Rectangle r = PelteMex.Core.Common.AspectRect(image.Width, image.Height, width, height);
						destX = r.X;
						destY = r.Y;
						width = r.Width;
						height = r.Height;
					}
					g.DrawImage(image, destX, destY, width, height);
					g.Dispose();
					// The resized copy is what gets stored. IndexOf with the caller's original
					// Image then returns -1, because comparisons are by reference.
					image = smallImage;
				}
				_owner._imageList.Add(new ImageItem(key, image));
				return _owner._imageList.Count - 1;
			}
			public void Clear()
			{
				_owner._imageList.Clear();
			}
			public bool ContainsKey(string key)
			{
				if (IndexOfKey(key) < 0)
					return false;
				return true;
			}
			public System.Collections.IEnumerator GetEnumerator()
			{
				return _owner._imageList.GetEnumerator();
			}
			public int IndexOf(Image image)
			{
				int idx = 0;
				foreach (ImageItem item in _owner._imageList)
				{
					// Compares references, not pixel content.
					if (item.Image == image)
						return idx;
					idx++;
				}
				return -1;
			}
			public int IndexOfKey(string key)
			{
				int idx = 0;
				foreach (ImageItem item in _owner._imageList)
				{
					if (item.Key == key)
						return idx;
					idx++;
				}
				return -1;
			}
			public Image this[int imageIdx]
			{
				get
				{
					// An out-of-range index yields null instead of throwing; both Draw overloads
					// rely on this to skip missing images.
					if (imageIdx < 0 || imageIdx >= _owner._imageList.Count)
						return null;
					return _owner._imageList[imageIdx].Image;
				}
			}
			public Image this[string key]
			{
				get
				{
					foreach (ImageItem item in _owner._imageList)
					{
						if (item.Key == key)
							return item.Image;
					}
					return null;
				}
			}
		}

		protected List<ImageItem> _imageList;
		protected ImageCollection _images;

		public Size ImageSize { get; set; }
		public bool SmoothResize { get; set; }
		public bool KeepAspectOnResize { get; set; }
		public ImageCollection Images { get { return _images; } }
		public ColorDepth ColorDepth { get; set; }

		public DvImageList()
		{
			_imageList = new List<ImageItem>();
			_images = new ImageCollection(this);
			// Defaults are 32x32 with aspect-kept, high-quality resizing.
			this.ImageSize = new Size(32, 32);
			this.KeepAspectOnResize = true;
			this.SmoothResize = true;
		}
		public void Draw(Graphics g, int x, int y, int index)
		{
			Image image = this.Images[index];
			if (image == null)
				return;
			// Draws at the stored image's own size, which is ImageSize for resized images.
			Draw(g, image, x, y, image.Width, image.Height);
		}
		public void Draw(Graphics g, int x, int y, int width, int height, int index)
		{
			Image image = this.Images[index];
			if (image == null)
				return;
			Draw(g, image, x, y, width, height);
		}
		protected void Draw(Graphics g, Image image, int x, int y, int width, int height)
		{
			// A null Graphics or image is ignored without drawing.
			if (g == null || image == null)
				return;
			g.DrawImage(image, x, y, width, height);
		}
	}
}
