using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using Charity;
using DataManager;
using PelteMex.Core;

namespace PelteMex.LWData
{
  /// <summary>
  /// A record that describes a Symbol
  /// </summary>
  public class SymbolDataRecord : DataRecord
  {
    #region properties

    /// <summary>
    /// version... 2 added support for mono symbols
    /// </summary>
    const byte _currentVersion = 3;

    /// <summary>
    /// the symbol record identifiers the old UI is STILL using this type of id! it prevents the
    /// object from being cast to a dataRecord... it needs and register object id to draw the appriate 
    /// object, which has not been implemented yet.  Grrr.
    /// </summary>
    public override int ObjectTypeID
    {
      get { return ((int)SymbolObjectType.SymbolRecord); }
    }

    /// <summary>
    /// the type of symbol
    /// </summary>
    public SymbolImageType SymbolType { get; set; }

    /// <summary>
    /// the pixel width of the symbol
    /// </summary>
    public int Width { get; set; }

    /// <summary>
    /// the pixel height of the symbol
    /// </summary>
    public int Height { get; set; }

    /// <summary>
    /// mono symbols are stored in the altstreams as well... this stores the count of 
    /// them so we can correctly calculate the index they come in the file
    /// </summary>
    public byte MonoFrameCount { get; set; }


    /// <summary>
    /// emf files are animated GIFs - who knew?
    /// </summary>
    public int FrameCount { get { return (AltStreamCount); } }

    /// <summary>
    /// returns the number of frames minus the mono frame count, which gives us the color 
    /// frame count
    /// </summary>
    public int ColorFrameCount { get { return (AltStreamCount - MonoFrameCount); } }

    /// <summary>
    /// returns the index of the first mono frame, which is always equal to the number or color frames
    /// </summary>
    public int MonoFrameOffset { get { return (ColorFrameCount); } }
 
    /// <summary>
    /// indicates if there is a mono image as well
    /// </summary>
    public bool HasMonoImage { get { return (MonoFrameCount > 0); } }

    /// <summary>
    /// quick access to the symbol folder
    /// </summary>
    public SymbolDataFolder SymbolFolder { get { return ((SymbolDataFolder)ParentFolders[0]); } }

    /// <summary>
    /// quick access to the symbol data manager of the folder
    /// </summary>
    public SymbolDataManager SymbolManager { get { return (SymbolFolder.SymbolManager); } }
    #endregion

    #region constructors

    /// <summary>
    /// default public constructor needed by the writer
    /// </summary>
    public SymbolDataRecord()
      : base()
    {
    }

    /// <summary>
    /// name constructor for external factiories
    /// </summary>
    /// <param name="name"></param>
    public SymbolDataRecord(string name)
      : base(name)
    {
    }
    #endregion

    #region methods

    /// <summary>
    /// specialized cloning that is more acruate
    /// </summary>
    /// <param name="sourceRecord"></param>
    /// <param name="useCopy"></param>
    /// <returns></returns>
    public override bool CopyOrClone(DataRecord sourceRecord, bool useCopy)
    {
      SymbolDataRecord source = sourceRecord as SymbolDataRecord;

      if (source == null)
        return (false);

      if (!base.CopyOrClone(sourceRecord, useCopy))
        return (false);

      SymbolType = source.SymbolType;
      Width = source.Width;
      Height = source.Height;
      MonoFrameCount = source.MonoFrameCount;

      return (true);
    }
    #endregion

    #region reading and writing
    /// <summary>
    /// read method for previous formats
    /// </summary>
    /// <param name="br"></param>
    /// <returns></returns>
    public override bool ReadData(BinaryReader br)
    {
      if (!base.ReadData(br))
        return (false);

      // append
      byte version = br.ReadByte();
      SymbolType = (SymbolImageType)br.ReadByte();
      Width = br.ReadInt32();
      Height = br.ReadInt32();
      // Version 2 stored mono support as a bool, giving a count of 0 or 1; version 1 leaves
      // MonoFrameCount at its default.
      if(version == 2)
        MonoFrameCount = (byte)(br.ReadBoolean()?1:0);

      else if (version >= 3)
        MonoFrameCount = br.ReadByte();

      // all done
      return (true);
    }
    /// <summary>
    /// write method for previous formats
    /// </summary>
    /// <param name="bw"></param>
    /// <returns></returns>
    public override bool WriteData(BinaryWriter bw)
    {
      if (!base.WriteData(bw))
        return (false);

      // append
      bw.Write(_currentVersion);
      bw.Write((byte)SymbolType);
      bw.Write(Width);
      bw.Write(Height);
      // The current version is written as 3 and the count is written as a full byte, which the
      // version 3 reader consumes as a byte.
      bw.Write(MonoFrameCount);

      // all done
      return (true);
    }
    #endregion
    // bitmapping -- these are the helper functions for the data manager managing the symbol image content

    /// <summary>
    /// load the first (default) frame 
    /// </summary>
    /// <returns></returns>
    public Image LoadImage()
    {
      return (LoadImage(0));
    }

    /// <summary>
    /// load the image content for the given alt frame index, as long as the symbol record has the correct content
    /// </summary>
    /// <returns></returns>
    public Image LoadImage(int index)
    {
      AltStream stream = GetAltStream(index);

      if (stream == null)
        return (null);

      Image image = null;
      stream.Load(delegate(BinaryReader reader, Object tag)
      {
        try
        {
          Image img = Common.SafeOpenImageStream(reader.BaseStream);

          if (img == null)
            return (false);

          // The clone is kept and the original disposed because a GDI+ image opened from a stream
          // stays tied to that stream.
          image = (Image)img.Clone();
          img.Dispose();
        }
        catch
        {
          try
          {
            // The retry reads from the start of the backing buffer; the cast throws for a
            // non-memory stream, which the outer catch turns into a null image.
            MemoryStream ms = new MemoryStream(((MemoryStream)reader.BaseStream).GetBuffer());

            Image img = Common.SafeOpenImageStream(ms);

            if (img == null)
              return (false);

            image = (Image)img.Clone();
            img.Dispose();
            ms.Close();
          }
          catch
          {
            image = null;
          }
        }

        if (image != null)
          return (true);
        return (false);
      }, null);
      return (image);
    }


    /// <summary>
    /// save image content from disk.   Use the path as a filter hint since there are no 
    /// file types associated with the altStream system
    /// </summary>
    /// <param name="path"></param>
    /// <param name="streamIndex">the alt stream we are writing or rewriting.  If this is -1 then append it</param>
    /// <returns></returns>
    public bool SaveImage(string path, int streamIndex)
    {
      // A negative index appends; with 3 streams the data goes to index 3.
      if (streamIndex < 0)
        streamIndex = AltStreams.Count;
      RecordCompressionEnum compression = RecordCompressionEnum.None;

      string ext = Path.GetExtension(path).ToLower();
      // Only metafile extensions are compressed; bitmap formats are stored as they are.
      if (ext == ".wmf" || ext == ".emf")
        compression = RecordCompressionEnum.ZipLib;
      return (SaveSpecificAltStream(streamIndex, delegate(BinaryWriter bw, Object tag)
      {
        // the input could be a GIF file, which is why we read from the disk rather than read it from an image interface
        if (!File.Exists(path))
          return (false);
        FileInfo fi = new FileInfo(path);
        // open the file for reading
        FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
        // transfer the data
        const int chunkSize = 4096;
        byte[] data = new byte[chunkSize];

        // The length is cast to int, so a file over 2 GB would not copy correctly.
        int remaining = (int)fi.Length;
        while (remaining > 0)
        {
          int buffLength = chunkSize;
          if (buffLength > remaining)
            buffLength = remaining;
          // A short read fails the whole save instead of writing a partial image.
          if (file.Read(data, 0, buffLength) != buffLength)
            return (false);
          bw.Write(data, 0, buffLength);
          remaining -= buffLength;
        }

        // all done
        file.Close();
        return (true);
      }, null, compression));
    }

    /// <summary>
    /// the default is save the first frame content and if more frames are added to it, there needs
    /// to be an outside action that rigged up to save frames 2..n as the user wishes to
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool SaveImage(string path)
    {
      return (SaveImage(path, 0));
    }

    /// <summary>
    /// saves the given image content... Image interfaces are actually inaccurate - one needs to check
    /// the instance, OR know the differentiation in formats and respond accordinly
    /// </summary>
    /// <param name="image"></param>
    /// <param name="streamIndex">the alt stream we are writing or rewriting.  If this is -1 then append it</param>
    /// <returns></returns>
    public bool SaveImage(Image image, int streamIndex)
    {
      if (streamIndex < 0)
        streamIndex = AltStreams.Count;

      // bail
      if (image == null)
        return (false);

      if (image as Bitmap != null)
        return (SaveBitmap(image as Bitmap, streamIndex));

      // A non-bitmap that is not a metafile becomes null and SaveMetafile returns false.
      return (SaveMetafile(image as Metafile, streamIndex));
    }

    /// <summary>
    /// save the metafile as either wmf or emf depending on the contents
    /// </summary>
    /// <param name="metafile"></param>
    /// <param name="streamIndex"></param>
    /// <returns></returns>
    public bool SaveMetafile(Metafile metafile, int streamIndex)
    {
      if (metafile == null)
        return (false);

      if (streamIndex < 0)
        streamIndex = AltStreamCount;

      // update the sumtype...
      if (streamIndex == 0)
      {
        if (metafile.GetMetafileHeader().IsWmf())
          SymbolType = SymbolImageType.WMF;
        else
          SymbolType = SymbolImageType.EMF;
      }

      // save the stream
      return (SaveSpecificAltStream(streamIndex, delegate(BinaryWriter writer, Object tag)
      {
        try
        {
          // serialize the datastream
          byte[] data = MetafileHelper.GetDataFromMetafile(metafile);

          // write it out
          writer.Write(data);
          return (true);
        }
        catch
        {
          return (false);
        }
      }, null, RecordCompressionEnum.ZipLib));
    }

    /// <summary>
    /// save the bitmap to the record
    /// </summary>
    /// <param name="bitmap"></param>
    /// <param name="streamIndex"></param>
    /// <returns></returns>
    public bool SaveBitmap(Bitmap bitmap, int streamIndex)
    {
      if (bitmap == null)
        return (false);

      if (streamIndex < 0)
        streamIndex = AltStreamCount;

      return (SaveSpecificAltStream(streamIndex, delegate(BinaryWriter writer, Object tag)
      {
        try
        {
          // set the format
          ImageFormat format = ImageFormat.Jpeg;

          // indexed and 
          if (Image.IsAlphaPixelFormat(bitmap.PixelFormat) ||
              bitmap.PixelFormat == PixelFormat.Format8bppIndexed ||
              bitmap.PixelFormat == PixelFormat.Format4bppIndexed ||
              (bitmap.RawFormat.Equals(ImageFormat.Png)) ||
              (bitmap.RawFormat.Equals(ImageFormat.Gif)))
            format = ImageFormat.Png;

          // now, set the symboltype - indexed greyscale will save into a - grrr - Tiff when the 
          // msdn documentation clearly states the alpha could be used, yet SavePng returns a null format - GRRR!!!
          if (streamIndex == 0)
          {
            if (format == ImageFormat.Jpeg)
              SymbolType = SymbolImageType.JPG;
            else
              SymbolType = SymbolImageType.PNG;
          }

          // save the bitmap
          bitmap.Save(writer.BaseStream, format);

          // success, baby
          return (true);
        }
        catch
        {
          return (false);
        }
      }, null, RecordCompressionEnum.None));
    }

    /// <summary>
    /// save the first content frame content
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    public bool SaveImage(Image image)
    {
      return (SaveImage(image, 0));
    }
  }
}
