/*
 * Changes only the alpha byte of 32-bit ARGB bitmaps and leaves red, green and blue as they are.
 * Rectangle does this over a plain rectangle from one strength value, and Blit does it per pixel
 * from a source bitmap's alpha. Both entry points first call init, which fills three static 64 KB
 * lookup tables in unmanaged memory, so each per-pixel step is a read at index (row << 8) |
 * column. The tables stay allocated until the static Dispose frees them. Each entry point clips
 * its area, locks the bitmap bits, walks the rows by pointer and then unlocks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SymbolEditor
{
    class AlphaBlit
    {
        /// <summary>
        /// Set at the end of init, so the tables are built only on the first call.
        /// </summary>
        static bool _inited;
        /// <summary>
        /// Entry (i &lt;&lt; 8) | j holds i * j / 255 with integer division; e.g. i = 200, j = 128
        /// gives 25600 / 255 = 100, which scales one alpha by another.
        /// </summary>
        static IntPtr _multiplyTbl;
        /// <summary>
        /// Entry (i &lt;&lt; 8) | j holds 255 - j + i * j / 255. It is 255 when i is 255 and falls
        /// toward 255 - j as i goes to 0; e.g. i = 128, j = 200 gives 55 + 100 = 155.
        /// </summary>
        static IntPtr _ratioTbl;
        /// <summary>
        /// Entry (i &lt;&lt; 8) | j holds i + (255 - i) * j / 255, which moves i toward 255 by the
        /// fraction j / 255; e.g. i = 100, j = 128 gives 100 + 77 = 177.
        /// </summary>
        static IntPtr _interpolateTbl;

        /// <summary>
        /// Raw table pointers, which are zero until init has run and again after Dispose.
        /// </summary>
        public static IntPtr InterpolateTbl { get { return _interpolateTbl; } }
        public static IntPtr MultiplyTbl { get { return _multiplyTbl; } }

        public static unsafe void init()
        {
            if (_inited)
                return;
            // setup lookup tables
            _multiplyTbl = Marshal.AllocHGlobal(256 * 256);
            _ratioTbl = Marshal.AllocHGlobal(256 * 256);
            _interpolateTbl = Marshal.AllocHGlobal(256 * 256);
            int i, j, k;
            byte* temp;
            // multiplication table
            temp = (byte*)_multiplyTbl;
            k = 0;
            // Row i is the first operand and column j the second, so k equals (i << 8) | j as the
            // loops run.
            for (i = 0; i < 256; i++)
            {
                for (j = 0; j < 256; j++)
                {
                    // Never above 255, because i * j / 255 is at most 255 * 255 / 255, so the byte
                    // cast loses nothing.
                    temp[k++] = (byte)((i * j) / 255);
                }
            }
            // interpolation table
            temp = (byte*)_interpolateTbl;
            k = 0;
            for (i = 0; i < 256; i++)
            {
                for (j = 0; j < 256; j++)
                {
                    // Stays within a byte: with j = 255 the sum is exactly i + (255 - i) = 255.
                    temp[k++] = (byte)(i + (((255 - i) * j) / 255));
                }
            }
            // Rows 0 and 255 are written apart from the middle rows but agree with the same
            // formula: row 0 gives 255 - j, and row 255 gives 255 - j + j = 255.
            temp = (byte*)_ratioTbl;
            k = 0;
            for (j = 0; j < 256; j++)
            {
                temp[k++] = (byte)(255 - j);
            }
            for (i = 1; i < 255; i++)
            {
                for (j = 0; j < 256; j++)
                {
                    temp[k++] = (byte)((255 - j) + (i * j) / 255);
                }
            }
            for (j = 0; j < 256; j++)
            {
                temp[k++] = 255;
            }
            // Marked only after all three tables are filled.
            _inited = true;
        }

        /// <summary>
        /// Frees each table and zeroes its pointer, so a second call finds IntPtr.Zero and frees
        /// nothing twice.
        /// </summary>
        public static void Dispose()
        {
             if (_multiplyTbl != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_multiplyTbl);
                _multiplyTbl = IntPtr.Zero;
            }
            if (_ratioTbl != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ratioTbl);
                _ratioTbl = IntPtr.Zero
            ;
            }
            if (_interpolateTbl != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_interpolateTbl);
                _interpolateTbl = IntPtr.Zero
            ;
            }
        }


        /// <summary>
        /// Runs the static Dispose, so finalizing any instance releases the tables that all callers
        /// share.
        /// </summary>
        ~AlphaBlit()
        {
            Dispose();
        }

        /// <summary>
        /// Selects how the incoming value is combined with the existing alpha; in Blit, WRITE
        /// ignores inv_src.
        /// </summary>
        public enum Flag
        {
            MULTIPLY,       // normal alpha multiply
            WRITE,          // raw modulation write
            INTERPOLATE,    // interpolated alpha
        }

        /// <summary>
        /// Sets the alpha of every pixel in the rectangle at (srcX, srcY) of dest from strength
        /// alone; the src-prefixed values are positions inside dest. A null dest or a strength of 0
        /// returns without any change.
        /// </summary>
        public static unsafe void Rectangle(int srcX, int srcY,
            int srcW, int srcH,
            Bitmap dest,
            byte strength,
            Flag flag)
        {
            if (dest == null)
                return;
            if (strength == 0)
                return;
            // Must run before the table pointers are read below, since they stay zero until the
            // tables are built.
            init();
            // clip the sprite lo left top bounds
            if (srcX >= dest.Width || srcY >= dest.Height)
                return;
            // A negative origin trims the width by the part that lies left of the bitmap; e.g.
            // srcX = -3, srcW = 10 becomes srcX = 0, srcW = 7.
            if (srcX < 0)
            {
                srcW += srcX;
                srcX = 0;
            }
            if (srcY < 0)
            {
                srcH += srcY;
                srcY = 0;
            }

            // Trims the size so the locked rectangle ends inside dest.
            if (srcX + srcW >= dest.Width)
                srcW = dest.Width - srcX;
            if (srcY + srcH > dest.Height)
                srcH = dest.Height - srcY;

            // Clipping can leave nothing to draw, and LockBits needs a positive size.
            if (srcW <= 0 || srcH <= 0)
                return;

            // Locking as Format32bppArgb lets each pixel be read as one uint with alpha in the top
            // byte, whatever format the bitmap stores.
            BitmapData desS = dest.LockBits(new Rectangle(srcX, srcY, srcW, srcH),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            uint* destPtr = (uint*)desS.Scan0;
            uint temp;
            byte* MUL = (byte*)_multiplyTbl;
            byte* RAT = (byte*)_ratioTbl;
            byte* INT = (byte*)_interpolateTbl;
            // Stride is in bytes, so dividing by 4 gives uints per row; subtracting the width
            // already walked gives the step from the end of one row to the start of the next. E.g.
            // stride 400 and width 60 give 100 - 60 = 40.
            int srcAdd = (desS.Stride >> 2) - srcW;
            int i, j;
            uint mod = strength;
            uint modAlpha;
            // New alpha is a * (255 - strength) / 255. E.g. alpha 255 with strength 55 becomes
            // 200, and strength 255 clears alpha to 0.
            if (flag == Flag.MULTIPLY)
            {
                for (i = 0; i < srcH; i++)
                {
                    for (j = 0; j < srcW; j++)
                    {
                        temp = *destPtr;
                        // scale the destination alpha
                        modAlpha = MUL[((temp >> 24) << 8) | (255 - mod)];
                        *destPtr++ = (temp & 0xffffff) | (modAlpha << 24);
                    }
                    destPtr += srcAdd;
                }
            }
            else if (flag == Flag.WRITE)
            {
                // WRITE replaces the alpha with strength outright and keeps the colour bits.
                for (i = 0; i < srcH; i++)
                {
                    for (j = 0; j < srcW; j++)
                    {
                        temp = *destPtr;
                        *destPtr++ = (temp & 0xffffff) | (mod << 24);
                    }
                    destPtr += srcAdd;
                }
            }
            else if (flag == Flag.INTERPOLATE)
            {
                // Raises alpha toward 255 by strength / 255 as a + (255 - a) * strength / 255;
                // e.g. alpha 100 with strength 128 becomes 177.
                for (i = 0; i < srcH; i++)
                {
                    for (j = 0; j < srcW; j++)
                    {
                        temp = *destPtr;
                        // scale the destination alpha
                        modAlpha = INT[((temp >> 24) << 8) | strength];
                        *destPtr++ = (temp & 0xffffff) | (modAlpha << 24);
                    }
                    destPtr += srcAdd;
                }
            }

            // Unlocking commits the edited pixels to dest.
            dest.UnlockBits(desS);
        }

        /// <summary>
        /// Changes the alpha of dest pixels at (destX, destY) using the alpha of the matching src
        /// pixels from (srcX, srcY), over srcW by srcH. The colour of dest is kept and the colour
        /// of src is never read. strength scales the effect, and inv_src uses 255 minus the source
        /// alpha.
        /// </summary>
        public static unsafe void Blit(Bitmap src,
            int srcX, int srcY,
            int srcW, int srcH,
            Bitmap dest,
            int destX, int destY,
            byte strength, bool inv_src,
            Flag flag)
        {
            if (src == null || dest == null)
                return;
            if (strength == 0)
                return;
            init();

            // A zero width or height stands for the full source width or height.
            if (srcW == 0)
                srcW = src.Width;
            if (srcH == 0)
                srcH = src.Height;

            // clip the sprite lo left top bounds
            if (destX >= dest.Width || destY >= dest.Height)
                return;
            int nn;
            // The part left of or above dest is skipped by moving the source origin by the same
            // amount, which keeps the remaining pixels aligned; e.g. destX = -5, srcX = 2, srcW =
            // 20 becomes destX = 0, srcX = 7, srcW = 15.
            if (destX < 0)
            {
                nn = -destX;
                srcX += nn;
                srcW -= nn;
                destX = 0;
            }
            if (destY < 0)
            {
                nn = -destY;
                srcY += nn;
                srcH -= nn;
                destY = 0;
            }

            // Trims to the right and bottom edges of dest before the source bounds are checked.
            if (destX + srcW >= dest.Width)
                srcW = dest.Width - destX;
            if (destY + srcH > dest.Height)
                srcH = dest.Height - destY;

            // we just cannot deal with srcX off the sprite region
            if (srcX >= src.Width || srcW <= 0)
                return;
            if (srcY >= src.Height || srcH <= 0)
                return;

            // now we can clip things to the width of the sprite
            if (srcX < 0)
            {
                srcW += srcX;
                srcX = 0;
            }
            if (srcY < 0)
            {
                srcH += srcY;
                srcY = 0;
            }
            // Trims to the right and bottom of the source, so the lock rectangle lies inside src.
            if (srcX + srcW > src.Width)
                srcW = src.Width - srcX;
            if (srcY + srcH > src.Height)
                srcH = src.Height - srcY;

            if (srcW <= 0 || srcH <= 0)
                return;

            // Both locks use the same clipped width and height, so one pair of loop counters walks
            // both bitmaps.
            BitmapData srcS = src.LockBits(new Rectangle(srcX, srcY, srcW, srcH),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // The dest lock rectangle starts at destX and destY, which were clipped against dest
            // above.
            BitmapData desS;
            // If locking dest throws, the source lock is released before the exception propagates,
            // so src is not left locked.
            try
            {
                desS = dest.LockBits(new Rectangle(destX, destY, srcW, srcH),
                    ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            }
            catch
            {
                src.UnlockBits(srcS);
                throw;
            }

            uint* srcPtr = (uint*)srcS.Scan0;
            uint* destPtr = (uint*)desS.Scan0;
            uint itemp, dtemp;
            uint modAlpha;
            byte* MUL = (byte*)_multiplyTbl;
            byte* RAT = (byte*)_ratioTbl;
            byte* INT = (byte*)_interpolateTbl;
            // Row steps are computed for each bitmap separately because src and dest can have
            // different strides.
            int srcAdd = (srcS.Stride >> 2) - srcW;
            int dstAdd = (desS.Stride >> 2) - srcW;
            int i, j;
            // At full strength the lookups that apply mod are skipped, since at mod 255 they
            // return the source alpha unchanged: RAT gives sa and MUL gives sa.
            bool m = strength < 255;
            uint mod = strength;
            // MULTIPLY lowers dest alpha: RAT gives a factor, then dest alpha * factor / 255. E.g.
            // source alpha 0 at strength 200 gives a RAT value of 55, so dest alpha 255 becomes
            // 55; source alpha 255 leaves dest unchanged.
            if (flag == Flag.MULTIPLY)
            {
                if (m)
                {
                    if (inv_src)
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                // inv_src uses 255 minus the source alpha as the RAT row, so
                                // transparent source pixels cut dest and opaque ones leave it as
                                // it was.
                                modAlpha = RAT[((255 - (itemp >> 24)) << 8) | mod];
                                modAlpha = MUL[((dtemp >> 24) << 8) | modAlpha];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                    else
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                modAlpha = RAT[((itemp >> 24) << 8) | mod];
                                modAlpha = MUL[((dtemp >> 24) << 8) | modAlpha];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                }
                else
                {
                    // At full strength this is dest alpha times the source alpha (or its inverse)
                    // over 255, with one lookup per pixel.
                    if (inv_src)
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                // scale the destination alpha
                                modAlpha = MUL[((dtemp >> 24) << 8) | (255 - (itemp >> 24))];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                    else
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                // scale the destination alpha
                                modAlpha = MUL[((dtemp >> 24) << 8) | (itemp >> 24)];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                }
            }
            else if (flag == Flag.WRITE)
            {
                // WRITE sets dest alpha from the source alpha, scaled by strength when strength is
                // below 255; e.g. source 200 at strength 128 gives 100. inv_src is not used in
                // this mode.
                if (m)
                {
                    for (i = 0; i < srcH; i++)
                    {
                        for (j = 0; j < srcW; j++)
                        {
                            itemp = *srcPtr++;
                            dtemp = *destPtr;
                            modAlpha = MUL[((itemp >> 24) << 8) | mod];
                            *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                        }
                        srcPtr += srcAdd;
                        destPtr += dstAdd;
                    }
                }
                else
                {
                    for (i = 0; i < srcH; i++)
                    {
                        for (j = 0; j < srcW; j++)
                        {
                            itemp = *srcPtr++;
                            dtemp = *destPtr;
                            modAlpha = (itemp >> 24);
                            *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                        }
                        srcPtr += srcAdd;
                        destPtr += dstAdd;
                    }
                }
            }
            else if (flag == Flag.INTERPOLATE)
            {
                // INTERPOLATE raises dest alpha toward 255, where the source alpha (or its
                // inverse) times strength / 255 is the fraction of the gap that gets closed. E.g.
                // dest 100, source 255, strength 128: MUL gives 128, then INT gives 177.
                if (m)
                {
                    if (inv_src)
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                modAlpha = MUL[((255 - (itemp >> 24)) << 8) | mod];
                                modAlpha = INT[((dtemp >> 24) << 8) | modAlpha];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                    else
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                modAlpha = MUL[((itemp >> 24) << 8) | mod];
                                modAlpha = INT[((dtemp >> 24) << 8) | modAlpha];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                }
                else
                {
                    if (inv_src)
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                // scale the destination alpha
                                modAlpha = INT[((dtemp >> 24) << 8) | (255 - (itemp >> 24))];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                    else
                    {
                        for (i = 0; i < srcH; i++)
                        {
                            for (j = 0; j < srcW; j++)
                            {
                                itemp = *srcPtr++;
                                dtemp = *destPtr;
                                // scale the destination alpha
                                modAlpha = INT[((dtemp >> 24) << 8) | (itemp >> 24)];
                                *destPtr++ = (dtemp & 0xffffff) | (modAlpha << 24);
                            }
                            srcPtr += srcAdd;
                            destPtr += dstAdd;
                        }
                    }
                }
            }
            src.UnlockBits(srcS);
            // Unlocking dest commits the new alpha values to the bitmap.
            dest.UnlockBits(desS);
        }
    }
}
