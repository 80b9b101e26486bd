using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using PelteMex.Native;

namespace PelteMex.Core
{
	#region Common
	/// <summary>
	/// General purpose methods and such that don't have anywhere else to go.
	/// </summary>
	public class Common
	{
		/// <summary>
		/// 	Get this object's interfaces. Also determines if the specified interface is contained
		/// 	within the input Interface array.
		/// </summary>
		/// <param name="classToCheck">
		/// 	Specify the class type that should be checked if it inherits
		///     the specified interface
		/// </param>
		/// <param name="interfaceToCompare">
		/// 	Interface to find.
		/// </param>
		/// <returns>True if input Interface array contains the specified Interface</returns>
		public static bool ImplementsInterface(Type classToCheck, Type interfaceToCompare)
		{
			// Non-public types always report false, even when they implement the interface.
			if (classToCheck.IsPublic == true)
			{
				Type[] interfaces = classToCheck.GetInterfaces();

				for (int i = 0; i < interfaces.Length; i++)
				{
					if (interfaceToCompare.Equals(interfaces[i]))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Do what MS forgot to do. Split a command line into an array.
		/// </summary>
		/// <param name="commandLine">The command line args to split</param>
		/// <returns>The split command line.</returns>
		public static string[] CommandLineToArgs(string commandLine)
		{
			int argc;
			var argv = NativeMethods.CommandLineToArgvW(commandLine, out argc);

			// A zero pointer means the call failed; Win32Exception picks up the last Win32 error
			// code.
			if (argv == IntPtr.Zero)
				throw new Win32Exception();

			try
			{
				var args = new string[argc];
				for (var i = 0; i < args.Length; ++i)
				{
				// argv is an array of pointers to Unicode strings, so each entry is read at an
				// offset of i * IntPtr.Size.
				var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
				args[i] = Marshal.PtrToStringUni(p);
				}

				return args;
			}
			finally
			{
				// The finally block frees argv even when reading the strings throws.
				Marshal.FreeHGlobal(argv);
			}
		}

		/// <summary>
		/// Concatenate 2 or more Arrays into a single Array.
		/// </summary>
		/// <param name="arrays">
		/// The Arrays to concatenate together. They must all be of the same object type
		/// </param>
		/// <returns>The resulting array</returns>
		public static Array ConcatenateArrays(params Array[] arrays)
		{
			// make sure we got something
			if (arrays == null)
				return null;

			// An empty params list also returns null rather than an empty array.
			if (arrays.Length == 0)
				return null;

			// check for type compatibility
			Type zType = arrays[0].GetType().GetElementType();
			int totalLength = arrays[0].Length;

			for (int i = 1; i < arrays.Length; i++)
			{
				// Element types must match exactly; a derived element type is rejected even though
				// Array.Copy could accept it.
				if (arrays[i].GetType().GetElementType() != zType)
					throw new ArgumentException("Arrays must all be of the same type");

				totalLength += arrays[i].Length;
			}

			// get ready to copy all the stuff in
			Array ret = Array.CreateInstance(arrays[0].GetType().GetElementType(), totalLength);

			int copyTo = 0;
			foreach (Array a in arrays)
			{
				Array.Copy(a, 0, ret, copyTo, a.Length);
				copyTo += a.Length;
			}

			return ret;
		}

		/// <summary>
		/// Validate that the given rectangle is completely contained on any screen.
		/// </summary>
		/// <param name="rect">The input rect. It will be modified as necessary to be contained.</param>
		public static void ValidateScreenRect(ref Rectangle rect)
		{
			// Checks against the bounding box of all monitors, so a rect in a gap between monitors
			// of different sizes is not moved. Only position changes; a rect larger than the
			// virtual screen keeps its size.
			Rectangle scrRect = SystemInformation.VirtualScreen;
			if (rect.X < scrRect.X)
				rect.X = scrRect.X;
			else if (rect.Right > scrRect.Right)
				rect.X = scrRect.Right - rect.Width;

			if (rect.Y < scrRect.Y)
				rect.Y = scrRect.Y;
			else if (rect.Bottom > scrRect.Bottom)
				rect.Y = scrRect.Bottom - rect.Height;
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destRect">The destination rectangle.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, Rectangle destRect)
		{
			Rectangle ret = AspectRect(srcW, srcH, destRect.Width, destRect.Height,
				HorizontalJust.Center, VerticalJust.Center, true);
			ret.X += destRect.X;
			ret.Y += destRect.Y;

			return ret;
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destRect">The destination rectangle.</param>
		/// <param name="allowGrow">will the destination rectangle be allowed to grow or
		/// will this method force the resulting rectangle that is no larger than the
		/// source rectangle.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, Rectangle destRect, bool allowGrow)
		{
			Rectangle ret = AspectRect(srcW, srcH, destRect.Width, destRect.Height,
				HorizontalJust.Center, VerticalJust.Center, allowGrow);
			ret.X += destRect.X;
			ret.Y += destRect.Y;

			return ret;
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destRect">The destination rectangle.</param>
		/// <param name="hjust">Horizontal position within dest rect.</param>
		/// <param name="vjust">Vertical position within dest rect.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, Rectangle destRect, HorizontalJust hjust, VerticalJust vjust)
		{
			Rectangle ret = AspectRect(srcW, srcH, destRect.Width, destRect.Height,
				hjust, vjust, true);
			ret.X += destRect.X;
			ret.Y += destRect.Y;

			return ret;
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destRect">The destination rectangle.</param>
		/// <param name="hjust">Horizontal position within dest rect.</param>
		/// <param name="vjust">Vertical position within dest rect.</param>
		/// <param name="allowGrow">will the destination rectangle be allowed to grow or
		/// will this method force the resulting rectangle that is no larger than the
		/// source rectangle.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, Rectangle destRect, HorizontalJust hjust, VerticalJust vjust, bool allowGrow)
		{
			Rectangle ret = AspectRect(srcW, srcH, destRect.Width, destRect.Height,
				hjust, vjust, allowGrow);
			ret.X += destRect.X;
			ret.Y += destRect.Y;

			return ret;
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destW">Destination width.</param>
		/// <param name="destH">Destination height.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, int destW, int destH)
		{
			return AspectRect(srcW, srcH, destW, destH, HorizontalJust.Center, VerticalJust.Center, true);
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destW">Destination width.</param>
		/// <param name="destH">Destination height.</param>
		/// <param name="allowGrow">will the destination rectangle be allowed to grow or
		/// will this method force the resulting rectangle that is no larger than the
		/// source rectangle.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, int destW, int destH, bool allowGrow)
		{
			return AspectRect(srcW, srcH, destW, destH, HorizontalJust.Center, VerticalJust.Center, allowGrow);
		}

		/// <summary>
		/// Calculate the largest rectangle within the dest rect with
		/// same aspect ratio as the source rect.
		/// </summary>
		/// <param name="srcW">Source width.</param>
		/// <param name="srcH">Source height.</param>
		/// <param name="destW">Destination width.</param>
		/// <param name="destH">Destination height.</param>
		/// <param name="hjust">Horizontal position within dest rect.</param>
		/// <param name="vjust">Vertical position within dest rect.</param>
		/// <param name="allowGrow">will the destination rectangle be allowed to grow or
		/// will this method force the resulting rectangle that is no larger than the
		/// source rectangle.</param>
		/// <returns>
		/// Resultant size of source rect.
		/// </returns>
		public static Rectangle AspectRect(int srcW, int srcH, int destW, int destH, HorizontalJust hjust, VerticalJust vjust, bool allowGrow)
		{
			int retX = 0;
			int retY = 0;

			int retW = 0;
			int retH = 0;

			// fast case -- no inscribing necessary
			if (srcW == destW && srcH == destH)
				return new Rectangle(0, 0, destW, destH);

			// A zero height gives aspect 0, which makes the width fit zero, while 0 by 0 is
			// treated as square.
			float srcAspect = 0.0F;
			if (srcH != 0)
				srcAspect = srcW / (float)srcH;
			else if (srcW == 0)
				srcAspect = 1;

			// get different paths according to whether we're constrained by
			// width or height.
			if ((srcAspect * destH) > destW)
			{
				// Without allowGrow the result never exceeds the source size along the limiting
				// side.
				if (allowGrow == false && destW > srcW)
					retW = srcW;
				else
					retW = destW;

				retH = (int)(retW / srcAspect);
			}
			else
			{
				if (allowGrow == false && destH > srcH)
					retH = srcH;
				else
					retH = destH;

				retW = (int)(retH * srcAspect);
			}
			// now calc x and y for positioning
			if (hjust == HorizontalJust.Left)
				retX = 0;
			else if (hjust == HorizontalJust.Right)
				retX = destW - retW;
			else // center
				retX = (destW - retW) / 2;

			if (vjust == VerticalJust.Top)
				retY = 0;
			else if (vjust == VerticalJust.Bottom)
				retY = destH - retH;
			else
				retY = (destH - retH) / 2;

			return new Rectangle(retX, retY, retW, retH);
		}

		/// <summary>
		/// Justify a rect within a container respecting an offset.
		/// </summary>
		/// <param name="offset">The offset to move the rect by</param>
		/// <param name="hJust">Horizontal justification</param>
		/// <param name="vJust">Vertiacl justification</param>
		/// <param name="container">The container to momve the rect in</param>
		/// <param name="rect">
		/// The rct to move. This will be clipped to the extents of the container after
		/// it has been justified and moved by offset.
		/// </param>
		public static void JustifyRect(Point offset, HorizontalJust hJust, VerticalJust vJust, Rectangle container, ref Rectangle rect)
		{
			if (hJust == HorizontalJust.Left)
				rect.X = container.Left;
			else if (hJust == HorizontalJust.Center)
				rect.X = container.X + ((container.Width - rect.Width) / 2);
			else if (hJust == HorizontalJust.Right)
				rect.X = container.Right - rect.Width;

			if (vJust == VerticalJust.Top)
				rect.Y = container.Top;
			else if (vJust == VerticalJust.Center)
				rect.Y = container.Y + ((container.Height - rect.Height) / 2);
			else if (vJust == VerticalJust.Bottom)
				rect.Y = container.Bottom - rect.Height;

			// The offset is applied after justification. The result is then clamped to the
			// container's right and bottom edges and to 0 rather than to container.Left or
			// container.Top.
			rect.X += offset.X;
			if (rect.X < 0)
				rect.X = 0;
			else if (rect.Right > container.Right)
				rect.X = Math.Max(0, container.Right - rect.Width);

			rect.Y += offset.Y;
			if (rect.Y < 0)
				rect.Y = 0;
			else if (rect.Bottom > container.Bottom)
				rect.Y = Math.Max(0, container.Bottom - rect.Height);
		}

		/// <summary>
		/// Set up graphics for the best quality image resize.
		/// </summary>
		/// <param name="g">
		/// The graphics object to set up. This may be null
		/// allowing calls to be made only when necessary without checking for null.
		/// </param>
		public static void SetupResizeImage(Graphics g)
		{
			if (g == null)
				return;

			g.SmoothingMode = SmoothingMode.HighQuality;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.CompositingQuality = CompositingQuality.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
		}

		/// <summary>
		/// Unsetup graphics for the best quality image resize.
		/// </summary>
		/// <param name="g">
		/// The graphics object to unset. This may be null
		/// allowing calls to be made only when necessary without checking for null.
		/// </param>
		public static void UnsetupResizeImage(Graphics g)
		{
			if (g == null)
				return;

			g.SmoothingMode = SmoothingMode.Default;
			g.PixelOffsetMode = PixelOffsetMode.Default;
			g.CompositingQuality = CompositingQuality.Default;
			g.InterpolationMode = InterpolationMode.Default;
		}

		/// <summary>
		/// Open the image stream in a safe manner. Create a work image from the stream and then return
		/// the newly open image.
		/// </summary>
		/// <param name="imageStream">
		/// The stream that is the source of the image to open.
		/// </param>
		/// <returns>
		/// The safely opened image. The caller must dispose the returned image!
		/// </returns>
		public static Image SafeOpenImageStream(Stream imageStream)
		{
			// The work image is a temporary; a clone or redrawn copy is returned so the caller's
			// image does not depend on the stream staying open.
			using (Image workImage = Image.FromStream(imageStream, false, false))
			{
				// don't touch metafiles
				if (workImage is System.Drawing.Imaging.Metafile)
				{
					// Metafiles are cloned as they are, with no Exif rotation or size limit.
					return (Image)workImage.Clone();
				}

				// rotate the image if we need to based on the Exif data
				ExifRotate(workImage);

				// limit the image to at most 500 by 500. we can scale down from here
				// for any purpose. so create a new image that is scaled correctly
				float imgWidth = workImage.Width;
				float imgHeight = workImage.Height;
				// Left/Top justification with allowGrow false makes the rect start at 0,0, so the
				// bitmap is exactly the scaled size and is never enlarged beyond the source.
				Rectangle drawRect = Common.AspectRect(
					(int)imgWidth, (int)imgHeight, 500, 500, HorizontalJust.Left, VerticalJust.Top, false);

				Bitmap retBitmap = new Bitmap(drawRect.Width, drawRect.Height);
				Graphics g = Graphics.FromImage(retBitmap);
				g.CompositingQuality = CompositingQuality.HighQuality;
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;

				// draw the original image
				g.DrawImage(workImage, drawRect);

				g.Dispose();
				workImage.Dispose();

				return retBitmap;
			}
		}

		private static void ExifRotate(Image img)
		{
			// 0x0112 is the Exif orientation tag. Values 1 through 8 map to a rotation, with a
			// horizontal flip for 2, 4, 5 and 7.
			if (!img.PropertyIdList.Contains(0x0112))
				return;

			int orientation = BitConverter.ToUInt16(img.GetPropertyItem(0x0112).Value, 0);

			RotateFlipType rotationType = RotateFlipType.RotateNoneFlipNone;
			if (orientation == 3 || orientation == 4)
				rotationType = RotateFlipType.Rotate180FlipNone;
			else if (orientation == 5 || orientation == 6)
				rotationType = RotateFlipType.Rotate90FlipNone;
			else if (orientation == 7 || orientation == 8)
				rotationType = RotateFlipType.Rotate270FlipNone;

			switch (orientation)
			{
				case 2:
				case 4:
				case 5:
				case 7:
					// RotateFlipType values combine by OR, so adding FlipX turns, for example,
					// Rotate90 into Rotate90FlipX.
					rotationType |= RotateFlipType.RotateNoneFlipX;
					break;
				default:
					break;
			}

			if (rotationType != RotateFlipType.RotateNoneFlipNone)
				img.RotateFlip(rotationType);
		}

		/// <summary>
		/// Open the image file in a safe manner. Create a work image from the file and then return
		/// the newly open image.
		/// </summary>
		/// <param name="imageFileName">
		/// The filename of the file to open.
		/// </param>
		/// <returns>
		/// The safely opened image or null on error. The caller must dispose the returned image!
		/// </returns>
		public static Image SafeOpenImageFile(string imageFileName)
		{
			try
			{
				using (FileStream imageStream = new FileStream(imageFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					// Any failure, including a missing file or an unreadable image, surfaces as a
					// null return.
					return SafeOpenImageStream(imageStream);
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Resize an image according to given flags.
		/// </summary>
		/// <param name="fromImage">The source image. This cannot be null!</param>
		/// <param name="width">The width to resize to. >0.</param>
		/// <param name="height">The height to resize to. >0</param>
		/// <returns>Will return the resized bitmap or null on error.</returns>
		public static Bitmap ResizeImage(Image fromImage, int width, int height)
		{
			return Common.ResizeImage(fromImage, width, height, ImgSizeFlags.KeepAspect | ImgSizeFlags.Smooth, null);
		}

		/// <summary>
		/// Resize an image according to given flags.
		/// </summary>
		/// <param name="fromImage">The source image. This cannot be null!</param>
		/// <param name="width">The width to resize to. >0.</param>
		/// <param name="height">The height to resize to. >0</param>
		/// <param name="flags">Flags to control the resize.</param>
		/// <returns>Will return the resized bitmap or null on error.</returns>
		public static Bitmap ResizeImage(Image fromImage, int width, int height, ImgSizeFlags flags)
		{
			return Common.ResizeImage(fromImage, width, height, flags, null);
		}

		/// <summary>
		/// Resize an image according to given flags.
		/// </summary>
		/// <param name="fromImage">The source image. This cannot be null!</param>
		/// <param name="width">The width to resize to. >0.</param>
		/// <param name="height">The height to resize to. >0</param>
		/// <param name="flags">Flags to control the resize.</param>
		/// <param name="backgroundBrush">A brush for the background. Usually null to leave
		/// the background transparent. This is used to fill the entire image then the converted
		/// image is drawn on it so you can specify transparent or something fancy.</param>
		/// <returns>Will return the resized bitmap or null on error.</returns>
		public static Bitmap ResizeImage(Image fromImage, int width, int height, ImgSizeFlags flags, Brush backgroundBrush)
		{
			if (fromImage == null)
				return null;

			// When one dimension is zero or less, it is derived from the other to keep the source
			// aspect. For example, 800x600 with width 400 gives height 300.
			if (width <= 0 && height <= 0)
			{ // do nothing
				width = fromImage.Width;
				height = fromImage.Height;
			}
			else if (width <= 0) // calc width
				width = (int)(height * fromImage.Width / ((float)fromImage.Height));
			else if (height <= 0) // calc height
				height = (int)(width * fromImage.Height / ((float)fromImage.Width));

			// The requested size is kept so the fallback retry below can use it.
			int origWidth = width;
			int origHeight = height;

			bool keepAspect = (flags & ImgSizeFlags.KeepAspect) != 0;
			bool keepDestAspect = ((flags & ImgSizeFlags.SizeToAspectRect) != 0) && keepAspect;
			bool smooth = ((flags & ImgSizeFlags.Smooth) != 0 || (flags & ImgSizeFlags.ExtraSmooth) != 0);

			bool isBitmap = (fromImage is Bitmap);

			int extraSmoothFactor = 2;
			if ((flags & ImgSizeFlags.ExtraSmooth) != 0)
				extraSmoothFactor = 3;

			bool disposeFromImage = false;
			if (isBitmap == false && extraSmoothFactor == 1)
				smooth = false;

			HorizontalJust hjust = (keepDestAspect == true ? HorizontalJust.Left : HorizontalJust.Center);
			VerticalJust vjust = (keepDestAspect == true ? VerticalJust.Top : VerticalJust.Center);

			// Currently only bitmaps are supported for the double and half resize smoothing.
			// because of that we need to convert vector types to bitmap when it's done
			int halfSmooth = 0;
			// Non-bitmap sources are first drawn at 2x or 3x size and then scaled down, which
			// smooths vector output.
			if (isBitmap == false && smooth == true && extraSmoothFactor > 1)
			{
				halfSmooth = extraSmoothFactor;
				width *= extraSmoothFactor;
				height *= extraSmoothFactor;
			}

			// calculate the destination image's rectangle. This may be different than
			// the images width and height if the keepAspect flag is set.

			// this is the source image rectangle which may be altered because of half
			// or double image manipulation. This is almost always the whole image but not
			// if the image is being doubled or halfed.
			Rectangle fromRect = new Rectangle(0, 0, fromImage.Width, fromImage.Height);

			// this is the destination of the image resize. This will be the complete image in
			// all cases except if we are using a double and half resize for a non-vector item.
			Rectangle destRect = (keepAspect == true ? Common.AspectRect(fromImage.Width, fromImage.Height, width, height, hjust, vjust, true) : new Rectangle(0, 0, width, height));

			// Now resize the image to a temp image
			if (keepDestAspect == true)
			{
				// this is used even when we are doubling so we need to fix it up
				width = destRect.Width;
				height = destRect.Height;
			}

			try
			{
				// The halfSmooth margin on each side gives the supersampled drawing room at its
				// edges; it is zero for bitmap sources.
				Bitmap tempBitmap = new Bitmap(width + (2 * halfSmooth), height + (2 * halfSmooth), PixelFormat.Format32bppArgb);
				Graphics g = Graphics.FromImage(tempBitmap);

				if (backgroundBrush != null)
					g.FillRectangle(backgroundBrush, 0, 0, width + (2 * halfSmooth), height + (2 * halfSmooth));

				if (smooth == true)
				{
					// get the double and half if applicable
					if (!isBitmap)
					{
						// make sure its a bitmap - can only do half and double on bitmaps
						//
						// this adjustment of the source rect not only fixes source awareness of
						// the half and double effect but it also copies the widened box if the
						// WIDEN_ASPECT_TO flag is used. Otherwise just this will handle the copy
						// of the wide box instead of using the stretching code above.

						destRect.X += halfSmooth;
						destRect.Y += halfSmooth;

						g.DrawImage(fromImage, destRect);
						g.Dispose();

						// The second pass reads from the oversized bitmap, skipping the margin,
						// and draws into a bitmap of the final size.
						fromRect = new Rectangle(halfSmooth, halfSmooth, width, height);
						width /= extraSmoothFactor;
						height /= extraSmoothFactor;
						destRect = new Rectangle(0, 0, width, height);
						fromImage = tempBitmap;
						isBitmap = true;
						disposeFromImage = true;

						tempBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
						g = Graphics.FromImage(tempBitmap);
					}

					Common.SetupResizeImage(g);
				}
				if (isBitmap == true) // do the copy
					g.DrawImage(fromImage, destRect, fromRect, GraphicsUnit.Pixel);
				else // do the copy
					g.DrawImage(fromImage, destRect);
				if (disposeFromImage == true)
					fromImage.Dispose();

				g.Dispose();

				return tempBitmap;
			}
			catch
			{
				// On failure, the resize is retried once without smoothing, which avoids the large
				// intermediate bitmap.
				if (smooth == true)
					return Common.ResizeImage(fromImage, origWidth, origHeight,
						flags & ~ImgSizeFlags.ExtraSmooth & ~ImgSizeFlags.Smooth, backgroundBrush);

				return null;
			}
		}

		/// <summary>
		/// Convert a memory stream containing a Device Independent Bitmap (DIB) into
		/// a Bitmap object.
		/// </summary>
		/// <param name="dib">The DIB to turn into a bitmap.</param>
		/// <returns>The bitmap or null on error. The caller must dispose of the returned bitmap.</returns>
		public static Bitmap BitmapFromDIB(MemoryStream dib)
		{
			byte[] rawData = dib.ToArray();
			int headerSize = Marshal.SizeOf(typeof(BitmapInfoHeader));
			if (rawData.Length < headerSize)
				return null;

			// The array is pinned only long enough to read the header; the handle is freed right
			// after.
			var ptrHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			var infoHeader = (BitmapInfoHeader)Marshal.PtrToStructure(ptrHandle.AddrOfPinnedObject(),
					typeof(BitmapInfoHeader));
			ptrHandle.Free();

			// for now we only support uncompressed RGB type device independents
			if (infoHeader.biPlanes != 1 || infoHeader.biCompression != 0)
				return null;

			PixelFormat p;
			switch (infoHeader.biBitCount)
			{
				case 24:
					p = PixelFormat.Format24bppRgb;
					break;
				case 16:
					p = PixelFormat.Format16bppRgb555;
					break;
				case 32:
					p = PixelFormat.Format32bppRgb;
					break;
				default:
					return null; // bad format
			}

			if (infoHeader.biWidth <= 0 || infoHeader.biHeight <= 0)
				return null;

			// each pixel row is padded to a multiple of 4 bytes
			long rowSize = (((long)infoHeader.biWidth * infoHeader.biBitCount + 31) / 32) * 4;
			// Rejects data too short for the pixel rows, so the copy below cannot read past
			// rawData.
			if (rowSize * infoHeader.biHeight > rawData.Length - headerSize)
				return null;

			Bitmap bmp = new Bitmap(infoHeader.biWidth, infoHeader.biHeight, p);
			BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
					ImageLockMode.WriteOnly, p);

			// Pixels start right after the header. A header reporting a larger biSize, or a color
			// table, is not skipped.
			Marshal.Copy(rawData, Marshal.SizeOf(infoHeader), bmpData.Scan0, bmpData.Stride * bmpData.Height);
			bmp.UnlockBits(bmpData);
			// DIB rows are stored bottom-up. Rotate180 combined with FlipX is a vertical flip that
			// restores the top-down order.
			bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

			return bmp;
		}

		/// <summary>
		/// Convert the common alignment into the flags needed for windows.
		/// </summary>
		/// <param name="align">The alignment</param>
		/// <returns>The converted flags</returns>
		public static TextFormatFlags TextAlignToTextFormat(ContentAlignment align)
		{
			TextFormatFlags ret = TextFormatFlags.Default;

			if (align == ContentAlignment.TopCenter || align == ContentAlignment.TopLeft
					|| align == ContentAlignment.TopRight)
			{
				ret |= TextFormatFlags.Default;
			}

			if (align == ContentAlignment.BottomCenter || align == ContentAlignment.BottomLeft
					|| align == ContentAlignment.BottomRight)
			{
				ret |= TextFormatFlags.Bottom;
			}

			if (align == ContentAlignment.MiddleCenter || align == ContentAlignment.MiddleLeft
					|| align == ContentAlignment.MiddleRight)
			{
				ret |= TextFormatFlags.VerticalCenter;
			}

			if (align == ContentAlignment.BottomLeft || align == ContentAlignment.MiddleLeft
					|| align == ContentAlignment.TopLeft)
			{
				ret |= TextFormatFlags.Default;
			}

			if (align == ContentAlignment.BottomCenter || align == ContentAlignment.MiddleCenter
					|| align == ContentAlignment.TopCenter)
			{
				ret |= TextFormatFlags.HorizontalCenter;
			}

			if (align == ContentAlignment.BottomRight || align == ContentAlignment.MiddleRight
					|| align == ContentAlignment.TopRight)
			{
				ret |= TextFormatFlags.Right;
			}

			return ret;
		}

		/// <summary>
		/// Compute the opacity of the point relative to the rect.
		/// </summary>
		/// <param name="test_rect">The rectangle to get the opacity of.</param>
		/// <param name="test_point">The point to compare to.</param>
		/// <param name="max_distance">How far down the sides of the rectangle should the opacity be calculated.</param>
		/// <returns>The opacity from 0 to 1.</returns>
		public static double ComputeOpacity(Rectangle test_rect, Point test_point, int max_distance)
		{
			Point start = test_point;

			// Clamps the point onto the rectangle's edges, giving the nearest boundary point.
			if (test_point.X <= test_rect.Left)
				start.X = test_rect.Left;
			else if (test_point.X >= test_rect.Right)
				start.X = test_rect.Right;

			if (test_point.Y <= test_rect.Top)
				start.Y = test_rect.Top;
			else if (test_point.Y >= test_rect.Bottom)
				start.Y = test_rect.Bottom;

			bool cornerout = (test_point.X <= test_rect.Left || test_point.X >= test_rect.Right) && (test_point.Y <= test_rect.Top || test_point.Y >= test_rect.Bottom);
			float distance = 0;

			// Outside a corner, the distance is Euclidean to the corner. For example, offsets 3
			// and 4 give 5.
			if (cornerout)
			{
				Point side = new Point(start.X, test_point.Y);

				int step = Math.Abs(side.Y - start.Y);
				int step2 = Math.Abs(side.X - test_point.X);

				distance = (float)Math.Sqrt(
					Math.Pow(step, 2)
					+ Math.Pow(step2, 2));
			}
			else
			{
				distance = Math.Max(
					Math.Abs(test_point.X - start.X),
					Math.Abs(test_point.Y - start.Y));
			}

			// Distances past max_distance give opacity 0. A max_distance of 0 divides by zero.
			if (distance > max_distance)
				distance = max_distance;

			return ((float)(max_distance - distance) / max_distance);
		}

		public static ImageFormat GetBestImageFormat(Image img, bool allowVectorFiles)
		{
			if (img == null)
				return ImageFormat.Jpeg;

			// Metafiles keep their vector format only when allowed. Otherwise they go through the
			// raster rules below.
			if (allowVectorFiles && img is Metafile)
			{
				Metafile mf = img as Metafile;
				if (mf == null)
					return ImageFormat.Jpeg;

				MetafileHeader h = mf.GetMetafileHeader();
				if (h == null)
					return ImageFormat.Jpeg;

				if (h.IsEmfOrEmfPlus())
					return ImageFormat.Emf;

				if (h.IsWmf())
					return ImageFormat.Wmf;

				return ImageFormat.Jpeg;
			}

			ImageFormat ret = ImageFormat.Jpeg;

			// if original used an alpha channel then we use alpha channel
			if (Image.IsAlphaPixelFormat(img.PixelFormat))
				ret = ImageFormat.Png;
			// otherwise if it used an indexed palette then certainly png seems better
			else if (img.PixelFormat == PixelFormat.Format8bppIndexed || img.PixelFormat == PixelFormat.Format4bppIndexed)
				ret = ImageFormat.Png;
			// otherwise some image types are compressed fine with straight png
			else if (img.RawFormat.Equals(ImageFormat.Png) || img.RawFormat.Equals(ImageFormat.Gif))
				ret = ImageFormat.Png;

			return ret;
		}

		/// <summary>
		/// Get a MemoryStream populated with image data using the most compact and optimal format
		/// possible. This is either the Image image format or Png.
		/// </summary>
		/// <param name="img">The image to save off</param>
		/// <param name="writer">the writer to write the image data to. It will
		/// be written to the memory stream's base stream. The stream will use the file
		/// type that is optimal for the given image.</param>
		/// <param name="forceJpegCompression">Force the image to be saved in jpeg compression.
		/// Metafiles are still saved as actual metafiles</param>
		/// <warning>If this returns false then the MemoryStream may be messed up. it will
		/// probably be in a state that you don't want. If you want to save the contents
		/// of the stream elsewhere use BinaryWriter.BaseStream.</warning>
		/// <returns>
		/// True on success.
		/// </returns>
		public static bool SaveImage(Image img, BinaryWriter writer, bool forceJpegCompression)
		{
			if (img == null || writer == null)
				return false;

			if (img is Metafile)
			{
				try
				{
					// Metafiles are written as their raw metafile bytes, even when
					// forceJpegCompression is set.
					byte[] imageData = MetafileHelper.GetDataFromMetafile((Metafile)img);
					if (imageData == null)
						return false;

					writer.Write(imageData);
				}
				catch
				{
					return false;
				}
			}
			else
			{
				ImageFormat fmt = ImageFormat.Jpeg;
				if (!forceJpegCompression)
					fmt = Common.GetBestImageFormat(img, true);

				try
				{
					// The image is written at the base stream's current position. A failed save
					// may leave partial data in the stream.
					img.Save(writer.BaseStream, fmt);
				}
				catch (Exception)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Create a linear gradient brush that simulates a glass effect common
		/// in Vista and Win7.
		/// </summary>
		/// <param name="color1">The top color of the gradient.</param>
		/// <param name="color2">The bottom color of the gradient</param>
		/// <param name="rect">The rect to gradientize.</param>
		/// <param name="clr2MinPerc">The minimum perc of color 2 to use. This is the overall
		/// value</param>
		/// <param name="clr2TopPerc">The top value for color 2.</param>
		/// <param name="clr2MiddlePerc">The middle color value for color 2</param>
		/// <param name="middlePosPerc">Where color 2 middle should end (position in perc)</param>
		/// <returns>The linear gradient brush. This will be self scaling and prepared for a
		/// linear graph to be applied along the horizontal axis</returns>
		public static Brush GlassGradientBrush(Color color1, Color color2, Rectangle rect,
				float clr2MinPerc, float clr2TopPerc, float clr2MiddlePerc, float middlePosPerc)
		{
			LinearGradientBrush b = new LinearGradientBrush(rect, color1, color2,
					LinearGradientMode.Vertical);
			// Positions 1 and 2 are both middlePosPerc, which creates a sharp step at that point.
			// The top half fades from clr2TopPerc to clr2MinPerc, then jumps to clr2MiddlePerc and
			// fades back to clr2MinPerc.
			System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend(4);

			blend.Positions = new float[] { 0.0f, middlePosPerc, middlePosPerc, 1.0f };
			blend.Factors = new float[] { clr2TopPerc, clr2MinPerc, clr2MiddlePerc, clr2MinPerc };

			b.Blend = blend;

			return b;
		}

		/// <summary>
		/// A structure that represents the Device Independent Bitmap header.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct BitmapInfoHeader
		{
			/// <summary>
			/// Pack = 1 with sequential layout matches the 40-byte header in the DIB, so
			/// PtrToStructure can read it directly.
			/// </summary>
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;
		}
	}
	#endregion
}
