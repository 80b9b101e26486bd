/*
 * Wraps a clipboard or drag-and-drop IDataObject to report what kind of content it carries and to
 * extract that content. For each kind of content it first looks for a dropped file path (FileDrop)
 * whose extension FileExtensionManager matches, then, for images, for an embedded virtual file
 * named in FileGroupDescriptorW, and finally for the standard clipboard formats. GetImage follows
 * that order and, when an embedded image has no FileContents, downloads the first img src found in
 * the HTML Format text. ToSymbolRef turns a dropped image file or an extracted image into a link
 * managed by the media cache manager.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Text;
using PelteMex.Core;

namespace PelteMex.LWData
{
  ///////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// This class helps to decipher the data object that is being placed
  /// into the clipboard or is being dragged and dropped.
  /// </summary>

  public class DataObjectHelper
  {
    /// <summary>
    /// A dropped image file is embedded by its path; only when there is none is GetImage's
    /// in-memory image linked instead. Returns null when neither yields a non-empty link name.
    /// </summary>
    public SymbolReference ToSymbolRef(ProjectSys.MpsMediaCacheManager mngr)
    {
        string linkFilename = null;
        string image = GetImageFilename();
        if (image != null)
            linkFilename = mngr.CreateEmbeddedLink(image);
        else
        {
            Image img = GetImage();
            if (img != null)
                linkFilename = mngr.CreateLinkedImage(img);
        }
        if (String.IsNullOrEmpty(linkFilename))
            return null;
        return new SymbolReference(linkFilename, 0, mngr);
    }

    /// <summary>
    /// Null, empty or whitespace-only text all count as blank, e.g. " \t " returns true and " a "
    /// returns false.
    /// </summary>
    private static bool LabelIsBlankEnough(string text)
    {
        if (text is null || text.Length == 0)
            return true;
        for (int i = 0; i < text.Length; i++)
        {
            if (!Char.IsWhiteSpace(text[i]))
                return false;
        }
        return true;
    }

    public DataObjectHelper( IDataObject data )
    {
      _data = data;
    }

    /// <summary>
    /// Checks the same sources, in the same order, that GetImage reads; a true result does not
    /// guarantee GetImage succeeds, e.g. when the HTML download fails.
    /// </summary>
    public bool HasImage()
    {
      string file;
      if( this.HasDroppedFileType( FileType.Image, out file) )
          return true;
      if( this.HasEmbeddedFileType( FileType.Image ) )
          return true;
      if( _data.GetDataPresent( DataFormats.Bitmap ) )
          return true;
      if( _data.GetDataPresent( DataFormats.EnhancedMetafile ) )
          return true;
      if( _data.GetDataPresent( DataFormats.MetafilePict ) )
          return true;
      if( _data.GetDataPresent( DataFormats.Dib ) )
          return true;
      return false;
    }

    public bool HasSound()
    {
      string file;
      if( this.HasDroppedFileType( FileType.SoundRecord, out file) )
          return true;
      if( _data.GetDataPresent( DataFormats.WaveAudio ) )
          return true;
      return false;
    }

    public bool HasVideo()
    {
      string file;
      if( this.HasDroppedFileType( FileType.Movie, out file) )
          return true;
      return false;
    }

    public bool HasText()
    {
      string file;
      if( this.HasDroppedFileType( FileType.Text, out file) )
          return true;
      if( _data.GetDataPresent( DataFormats.Text ) )
          return true;
      return false;
    }

    public bool HasPackage()
    {
      string file;
      if( this.HasDroppedFileType( FileType.Package, out file) )
        return true;
      return false;
    }

    public Boolean HasType(Type objType)
    {
      return _data.GetDataPresent(objType);
    }

    public string GetPackage()
    {
      string file = null;
      if( this.HasDroppedFileType(FileType.Package, out file) )
        return file;
      return null;
    }

    public string GetImageFilename()
    {
        string file = null;
        if (this.HasDroppedFileType(FileType.Image, out file))
            return file;
        return null;
    }

    /// <summary>
    /// Dropped files with a bitmap extension open as Bitmap; any other image extension is opened as
    /// a Metafile.
    /// </summary>
    public Image GetImage()
    {
        string file;
        if (this.HasDroppedFileType(FileType.Image, out file))
        {
            if (FileExtensionManager.IsFileType(FileType.BitmapImage, file))
                return new Bitmap(file);
            return new Metafile(file);
        }
        object obj;
        if (this.HasEmbeddedFileType(FileType.Image))
        {
            MemoryStream stream = null;
            // FileContents holds the embedded file's bytes; when it is absent the image location
            // is taken from the HTML fragment instead.
            obj = _data.GetData("FileContents", true);
            if (obj is null)
            {
                string html = _data.GetData("HTML Format") as string;
                if (!String.IsNullOrEmpty(html))
                {
                    // Case-insensitive search; a match at position 0 is ignored. For ...<img
                    // src="a.png">, adding 9 skips the nine characters of img src=" and the
                    // substring up to the next quote is a.png.
                    int index = html.IndexOf("img src=\"", StringComparison.OrdinalIgnoreCase);
                    if (index > 0)
                    {
                        index += 9;
                        int end = html.IndexOf('"', index);
                        if (end > index)
                        {
                            string path = html.Substring(index, end - index);
                            if (!String.IsNullOrEmpty(path))
                            {
                                stream = new MemoryStream();
                                // Shows the wait cursor during the synchronous download and
                                // restores it afterwards; a failed download leaves the stream null
                                // so no embedded image is decoded.
                                Cursor.Current = Cursors.WaitCursor;
                                if (!Utilities.DownloadUrl(path, stream))
                                {
                                    stream.Close();
                                    stream = null;
                                }
                                Cursor.Current = Cursors.Default;
                            }
                        }
                    }
                }
            }
            else
                stream = obj as MemoryStream;
            // A decode exception returns null at once without trying the clipboard formats below;
            // only a null image from SafeOpenImageStream falls through to them.
            if (stream != null)
            {
                try
                {
                    Image newImage = Common.SafeOpenImageStream(stream);
                    if (newImage != null)
                        return newImage;
                }
                catch
                {
                    return null;
                }
            }
        }
        // Fallback order is Bitmap, MetafilePict (used only if it really is a Metafile),
        // EnhancedMetafile, then DIB, which is converted to a Bitmap from its memory stream.
        obj = _data.GetData(DataFormats.Bitmap);
        if (obj != null)
            return obj as Bitmap;
        obj = _data.GetData(DataFormats.MetafilePict);
        if (obj is Metafile)
            return obj as Metafile;
        obj = _data.GetData(DataFormats.EnhancedMetafile);
        if (obj != null)
            return obj as Metafile;
        obj = _data.GetData(DataFormats.Dib);
        if (obj != null)
            return Common.BitmapFromDIB(obj as MemoryStream);
        return null;
    }

    /// <summary>
    /// Returns a path only for a dropped sound file; otherwise null.
    /// </summary>
    public string GetSound()
    {
      string file;
      if( this.HasDroppedFileType( FileType.SoundRecord, out file) )
        return file;
      _data.GetData( DataFormats.WaveAudio );
      return null;
    }

    public string GetVideo()
    {
      string file;
      if( this.HasDroppedFileType( FileType.Movie, out file) )
        return file;
      return null;
    }

    /// <summary>
    /// Reads the whole file; byte-order marks are honoured, and Encoding.Default is used when there
    /// is none. Null or empty names return null.
    /// </summary>
    public static string GetTextFileContent( string textFile )
    {
        if (textFile != null && textFile.Length > 0)
        {
            StreamReader reader = new StreamReader(textFile, Encoding.Default, true);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }
        return null;
    }

    /// <summary>
    /// A dropped text file that no longer exists gives null without falling back to clipboard text.
    /// </summary>
    public string GetTextContent()
    {
        string file;
        if (this.HasDroppedFileType(FileType.Text, out file))
        {
            if (!File.Exists(file))
                return null;
            StreamReader reader = new StreamReader(file, Encoding.Default, true);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }
        object obj = _data.GetData(DataFormats.Text);
        if (obj == null)
            return null;
        return obj as string;
    }

    /// <summary>
    /// When only clipboard text exists, it is written to a fixed file name relative to the current
    /// working directory, overwriting any earlier copy, and that relative name is returned.
    /// </summary>
    public string GetTextFile()
    {
        string file;
        if (this.HasDroppedFileType(FileType.Text, out file))
            return file;
        object obj = _data.GetData(DataFormats.Text);
        if (obj is null)
            return null;
        string text = obj as string;
        if (text != null)
        {
            string filename = "PelteMexTxt.txt";
            StreamWriter writer = new StreamWriter(filename);
            writer.Write(text);
            writer.Close();
            return filename;
        }
        return null;
    }
    
    public object GetData(Type objType)
    {
      return _data.GetData( objType );
    }
    /// <summary>
    /// Returns the first dropped file whose extension matches, in drop order; the out value is null
    /// whenever the result is false.
    /// </summary>
    private bool HasDroppedFileType(FileType type, out string filename)
    {
      object obj = _data.GetData(DataFormats.FileDrop);
      if (obj != null)
      {
        string[] files = obj as string[];
        if (files != null && files.Length > 0)
        {
          for (int i = 0; i < files.Length; i++)
          {
            if (FileExtensionManager.IsFileType(type, files[i]))
            {
              filename = files[i];
              return true;
            }
          }
        }
      }
      filename = null;
      return false;
    }

    /// <summary>
    /// Reads only the first file name in the descriptor: UTF-16 characters from byte offset 76 up
    /// to a zero character. Any read error, such as reaching the end of the stream before the
    /// terminator, makes the name null; a non-MemoryStream result leaves it empty.
    /// </summary>
    private bool HasEmbeddedFileType( FileType type )
    {
        if( false == _data.GetDataPresent( "FileGroupDescriptorW", false ) )
            return false;
        string filename = "";
        try
        {
            MemoryStream stream = _data.GetData("FileGroupDescriptorW", true) as MemoryStream;
            if (stream != null)
            {
                stream.Position = 76;
                BinaryReader reader = new BinaryReader(stream, Encoding.Unicode);
                // Read each character until we get a 0
                while (true)
                {
                    char c;
                    c = reader.ReadChar();
                    if (c == 0)
                        break;
                    filename += c;
                }
                reader.Close();
                stream.Close();
            }
        }
        catch
        {
            filename = null;
        }
        return FileExtensionManager.IsFileType( type, filename );
    }

    /// <summary>
    /// Set once by the constructor; every query and extraction reads from it.
    /// </summary>
    private IDataObject _data;
  }  
}
