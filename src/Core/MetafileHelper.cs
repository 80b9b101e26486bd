/*
 * Converts between raw metafile bytes and GDI+ Metafile objects, and inspects classic and enhanced
 * metafile headers held in byte arrays. GetDataFromMetafile gets a handle's record bytes from GDI
 * through the gdi32 imports. It sizes each buffer with a first call that passes no buffer. For
 * placeable classic metafiles it prepends a rebuilt 22-byte placeable header. The Is* checks and
 * header readers look at fixed byte offsets that match the field layouts of the structs declared
 * below. EnhancedHasComments walks enhanced records one at a time, starting just past the header
 * record.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PelteMex.Core
{
    public class MetafileHelper
    {
        #region enhanced header code

        [DllImport("gdi32")]
        public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, [Out] byte[] lpbBuffer);

        [DllImport("gdi32")]
        public static extern int GetMetaFileBitsEx(int hmf, uint nSize, [Out] byte[] lpvData);

        [DllImport("gdi32")]
        public static extern int DeleteMetaFile(int hmf);

        [DllImport("gdi32")]
        public static extern int DeleteEnhMetaFile(int hmf);

        /// <summary>
        /// Compared with the UInt32 read at byte offset 40, where MyEnhancedMetaHeader places
        /// dSignature; IsEnhancedMetafile and GetEnhancedMetafileHeader both test against it.
        /// </summary>
        public const uint EnhancedSignature = 1179469088;

        /// <summary>
        /// MemoryStream.WriteTo copies the stream's whole contents whatever its Position, and
        /// File.Create replaces any existing file of that name.
        /// </summary>
        public static void SaveMemoryStream(MemoryStream ms, String fileName)
        {
            var file = File.Create(fileName);
            ms.WriteTo(file);
            file.Flush();
            file.Close();
        }

        /// <summary>
        /// Any failure to parse the bytes is swallowed and reported as a null return, so callers
        /// must check for null rather than catch.
        /// </summary>
        public static Metafile GetMetafileFromData(byte[] data)
        {
            var stream = new System.IO.MemoryStream(data);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            Metafile metafile = null;
            try
            {
                metafile = new Metafile(stream);
            }
            catch (Exception)
            {
            }
            return metafile;
        }

        /// <summary>
        /// Unlike the overload above, parse errors propagate here, and the backing stream is handed
        /// back through memoryStream so the caller controls its lifetime.
        /// </summary>
        public static Metafile GetMetafileFromData(byte[] data, ref System.IO.MemoryStream memoryStream)
        {
            memoryStream = new System.IO.MemoryStream(data);
            return new Metafile(memoryStream);
        }

        /// <summary>
        /// Returns null for a null metafile, and also when the header is neither classic nor
        /// enhanced, because returnArray is then never assigned.
        /// </summary>
        public static byte[] GetDataFromMetafile(Metafile metafile)
        {
            byte[] returnArray = null;

            if (metafile == null)
            {
                return returnArray;
            }

            var header = metafile.GetMetafileHeader();
            int hmetafile = metafile.GetHenhmetafile().ToInt32();

            if (header.IsWmf())
            {
                // Calling with a zero size and no buffer makes GDI return the number of bytes the
                // records need, and that count sizes the buffers below.
                uint wmfRecordSize = (uint)MetafileHelper.GetMetaFileBitsEx(hmetafile, 0, null);

                if (header.IsWmfPlaceable())
                {
                    var tmpData = new byte[wmfRecordSize];
                    MetafileHelper.GetMetaFileBitsEx(hmetafile, wmfRecordSize, tmpData);
                    //ASSERT: No need to seek to the start of the file

                    returnArray = new byte[wmfRecordSize + 22];
                    // The MemoryStream wraps returnArray itself, so everything the BinaryWriter
                    // writes lands directly in the array's first bytes.
                    var stream = new System.IO.MemoryStream(returnArray);

                    var writer = new System.IO.BinaryWriter(stream);
                    // The fields written here total 20 bytes (4 + 2 + 4×2 + 2 + 4), leaving the
                    // last 2 of the 22 for the checksum. Each bound is truncated to 16 bits, so
                    // bounds of 0, 0, 400, 300 are stored as four Int16 values.
                    writer.Write(0x9AC6CDD7); //placeable
                    writer.Write((UInt16)0x0); //handle
                    writer.Write((Int16)header.Bounds.Left);
                    writer.Write((Int16)header.Bounds.Top);
                    writer.Write((Int16)header.Bounds.Right);
                    writer.Write((Int16)header.Bounds.Bottom);
                    writer.Write((UInt16)header.DpiX);
                    writer.Write((UInt32)0); //reserved  

                    // checksum calculation
                    UInt16 checksum = 0;
                    // The checksum XORs the ten 16-bit words in bytes 0 to 19, which is everything
                    // written so far; the writer then appends it at byte 20.
                    checksum ^= BitConverter.ToUInt16(returnArray, 0);
                    checksum ^= BitConverter.ToUInt16(returnArray, 2);
                    checksum ^= BitConverter.ToUInt16(returnArray, 4);
                    checksum ^= BitConverter.ToUInt16(returnArray, 6);
                    checksum ^= BitConverter.ToUInt16(returnArray, 8);
                    checksum ^= BitConverter.ToUInt16(returnArray, 10);
                    checksum ^= BitConverter.ToUInt16(returnArray, 12);
                    checksum ^= BitConverter.ToUInt16(returnArray, 14);
                    checksum ^= BitConverter.ToUInt16(returnArray, 16);
                    checksum ^= BitConverter.ToUInt16(returnArray, 18);

                    writer.Write(checksum);

                    // clean up
                    writer.Close();
                    stream.Close();

                    // The record data from GDI follows the header starting at byte 22, which is
                    // why the allocation adds 22 bytes to the record size.
                    Buffer.BlockCopy(tmpData, 0, returnArray, 22, (int)wmfRecordSize);
                }
                else
                {
                    // Non-placeable classic data is returned exactly as GDI supplies it, with no
                    // header added.
                    returnArray = new byte[wmfRecordSize];
                    MetafileHelper.GetMetaFileBitsEx(hmetafile, wmfRecordSize, returnArray);
                }

                // Both branches delete the GDI handle once its bits are copied, so that handle
                // value must not be used afterwards.
                MetafileHelper.DeleteMetaFile(hmetafile);
            }
            else if (header.IsEmfOrEmfPlus())
            {
                // Same two-call pattern as the classic branch: the first call gets the size, the
                // second does the copy.
                int emfRecordSize = MetafileHelper.GetEnhMetaFileBits(hmetafile, 0, null);

                returnArray = new byte[emfRecordSize];
                MetafileHelper.GetEnhMetaFileBits(hmetafile, emfRecordSize, returnArray);
                MetafileHelper.DeleteEnhMetaFile(hmetafile);
            }

            return returnArray;
        }

        public static bool IsClassicMetafile(byte[] data)
        {
            // Six bytes are needed to read the 16-bit value at offset 4.
            if (data.Length < 6)
            {
                return false;
            }

            // Offset 4 is where MyClassicMetaHeader places mtVersion, and the accepted values
            // match those GetClassicMetafileHeader checks.
            var mtType = BitConverter.ToUInt16(data, 4);

            if (mtType != 0x0100 && mtType != 0x300)
            {
                return false;
            }

            return true;
        }

        public static bool IsEnhancedMetafile(byte[] data)
        {
            // Reading the 4-byte signature at offset 40 requires at least 44 bytes.
            if (data.Length < 44)
            {
                return false;
            }

            var dSig = BitConverter.ToUInt32(data, 40);

            if (dSig != EnhancedSignature)
            {
                return false;
            }

            return true;
        }


        public static MyClassicMetaHeader GetClassicMetafileHeader(byte[] data)
        {
            // Pinning keeps the array from moving while PtrToStructure copies from its address,
            // and the handle is freed as soon as the copy is done. The array should hold at least
            // as many bytes as the struct spans.
            var gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            var returnStruct =
                (MyClassicMetaHeader)Marshal.PtrToStructure(gch.AddrOfPinnedObject(),
                    typeof(MyClassicMetaHeader));
            gch.Free();

            // This is a version check only, so any bytes with 0x100 or 0x300 at offset 4 are
            // accepted.
            if (returnStruct.mtVersion != 0x100 && returnStruct.mtVersion != 0x300)
            {
                throw new Exception("Metafile version mismatch");
            }

            return returnStruct;
        }

        public static MyEnhancedMetaHeader GetEnhancedMetafileHeader(byte[] data)
        {
            // Same pinning pattern as above; the struct's sequential layout maps dSignature to
            // offset 40, the offset IsEnhancedMetafile reads.
            var gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            var returnStruct =
                (MyEnhancedMetaHeader)Marshal.PtrToStructure(gch.AddrOfPinnedObject(),
                    typeof(MyEnhancedMetaHeader));
            gch.Free();

            if (returnStruct.dSignature != EnhancedSignature)
            {
                throw new Exception("Metafile signature mismatch");
            }

            return returnStruct;
        }
        /// <summary>
        /// Expects data to begin with an enhanced header. nRecords is read at offset 52, and the
        /// header record's own size at offset 4 marks where the next record starts. The loop runs
        /// numRecs - 1 times, leaving out the header record that nRecords includes.
        /// </summary>
        public static bool EnhancedHasComments(byte[] data)
        {
            //get number of records
            uint numRecs = BitConverter.ToUInt32(data, 52);
            int index = (int)BitConverter.ToUInt32(data, 4);

            //loop through records until we find a GEMF_COMMENT record
            for (int i = 0; i < numRecs - 1; i++)
            {
                // Each record begins with its type and its total size. After these two reads index
                // sits 8 bytes into the record, so the skip below adds recSize - 8. For example, a
                // record at byte 108 with size 12 is read up to 116, and the next record starts at
                // 120.
                uint recType = BitConverter.ToUInt32(data, index); index += 4;
                uint recSize = BitConverter.ToUInt32(data, index); index += 4;


                if (recType == 0x46)
                {
                    return true;
                }

                // Ends the walk on a size too small to cover its own type and size fields, or
                // larger than the bytes left, which keeps the next skip within the array.
                if (recSize < 8 || recSize > data.Length - index)
                    break;
                index += (int)recSize - 8;
            }

            return false;
        }

        #endregion enhanced header code
    }

    /// <summary>
    /// Explicit offsets lay the fields over the classic header bytes so GetClassicMetafileHeader
    /// can copy them straight from the array.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct MyClassicMetaHeader
    {
        [FieldOffset(00)]
        public UInt16 mtType;
        [FieldOffset(02)]
        public UInt16 mtHeaderSize;
        [FieldOffset(04)]
        public UInt16 mtVersion;
        [FieldOffset(06)]
        public UInt32 mtSize;
        [FieldOffset(10)]
        public UInt16 mtNoObjects;
        [FieldOffset(12)]
        public UInt32 mtMaxRecord;
        [FieldOffset(16)]
        public UInt16 mtNoParameters;

        /// <summary>
        /// The argument is ignored; this constructor only sets every field to zero.
        /// </summary>
        public MyClassicMetaHeader(int dummy)
        {
            this.mtType = 0;
            this.mtHeaderSize = 0;
            this.mtVersion = 0;
            this.mtSize = 0;
            this.mtNoObjects = 0;
            this.mtMaxRecord = 0;
            this.mtNoParameters = 0;
        }
    }

    /// <summary>
    /// Explicit offsets map the placeable header, which GetDataFromMetafile writes field by field
    /// with a BinaryWriter.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct MyPlaceableMetaHeader
    {
        [FieldOffset(00)]
        public UInt32 dwKey;
        [FieldOffset(04)]
        public Int16 sHandle;
        [FieldOffset(06)]
        public Int16 sLeft;
        [FieldOffset(08)]
        public Int16 sTop;
        [FieldOffset(10)]
        public Int16 sRight;
        [FieldOffset(12)]
        public Int32 sBottom;
        [FieldOffset(14)]
        public UInt16 wInch;
        [FieldOffset(16)]
        public UInt32 dwReserved;
        [FieldOffset(20)]
        public UInt16 wChecksum;

        /// <summary>
        /// Starts with the same key GetDataFromMetafile writes first and sets wInch to 72 * 4 =
        /// 288; every other field is zero.
        /// </summary>
        public MyPlaceableMetaHeader(int dummy)
        {
            this.dwKey = 0x9AC6CDD7;
            this.sHandle = 0;
            this.sLeft = 0;
            this.sTop = 0;
            this.sRight = 0;
            this.sBottom = 0;
            this.wInch = 72 * 4;
            this.dwReserved = 0;
            this.wChecksum = 0;
        }
    }

    /// <summary>
    /// With no StructLayout attribute the fields use sequential layout in declared order. That puts
    /// dSignature at offset 40 and nRecords at 52, the offsets read by IsEnhancedMetafile and
    /// EnhancedHasComments.
    /// </summary>
    public struct MyEnhancedMetaHeader
    {
        public UInt32 iType; // Record type EMR_HEADER
        public UInt32 nSize; // Record size in bytes
        public Int32 rclBoundLeft; // Left inclusive bounds
        public Int32 rclBoundTop; // Top inclusive bounds
        public Int32 rclBoundRight; // Right inclusive bounds
        public Int32 rclBoundBottom; // Bottom inclusive bounds
        public Int32 rclFrameLeft; // Left side of the frame in .01 mm
        public Int32 rclFrameTop; // Top side of the frame in .01 mm
        public Int32 rclFrameRight; // Right side of the frame in .01 mm
        public Int32 rclFrameBottom; // Bottom side of the frame in .01 mm
        public UInt32 dSignature; // Signature ENHMETA_SIGNATURE
        public UInt32 nVersion; // Version
        public UInt32 nBytes; // Size of the metafile in bytes
        public UInt32 nRecords; // Number of records in the metafile
        public UInt16 nHandles; //  Number of handles in the handle table 
        public UInt16 sReserved; // Reserved
        public UInt32 nDescription; // Number of chars in the unicode desc string
        public UInt32 offDescription; // Offset to the metafile description record 
        public UInt32 nPalEntries; // Number of entries in the metafile
        public Int32 szlDeviceX; // Size of the reference device in pels
        public Int32 szlDeviceY; // Size of the reference device in pels
        public Int32 szlMillimetersX; // Size of the reference device in millimeters
        public Int32 szlMillimetersY; // Size of the reference device in millimeters
        public UInt32 cbPixelFormat; // Size of PIXELFORMATDESCRIPTOR information
        public UInt32 offPixelFormat; // Offset to PIXELFORMATDESCRIPTOR
        public UInt32 bOpenGL; // True if OpenGL commands are present 
        /// <summary>
        /// Ignores its argument and zeroes every field, giving an empty header value.
        /// </summary>
        public MyEnhancedMetaHeader(int dummy)
        {
            this.iType = 0;
            this.nSize = 0;
            this.rclBoundLeft = 0;
            this.rclBoundTop = 0;
            this.rclBoundRight = 0;
            this.rclBoundBottom = 0;
            this.rclFrameLeft = 0;
            this.rclFrameTop = 0;
            this.rclFrameRight = 0;
            this.rclFrameBottom = 0;
            this.dSignature = 0;
            this.nVersion = 0;
            this.nBytes = 0;
            this.nRecords = 0;
            this.nHandles = 0;
            this.sReserved = 0;
            this.nDescription = 0;
            this.offDescription = 0;
            this.nPalEntries = 0;
            this.szlDeviceX = 0;
            this.szlDeviceY = 0;
            this.szlMillimetersX = 0;
            this.szlMillimetersY = 0;
            this.cbPixelFormat = 0;
            this.offPixelFormat = 0;
            this.bOpenGL = 0;
        }
    }
}
