/*
 * Stores and looks up images in a DataManager-backed cache file, keyed by an id, an image index,
 * an optional sub-index and a pixel size. Open loads the file, takes its root folder as the cache
 * folder and keeps a reference to it. Every get and set goes through that folder, and returns null
 * or false while no file is open. Stores take the size from the image itself, while gets take the
 * size the caller asks for, so a lookup only hits at the exact stored size.
 */
using System.Drawing;
using DataManager;
using System.IO;

namespace PelteMex.LWData
{
	public class ImageCacheManager : DataManager.DataManager
	{
		private class ImageCacheRootFolder : ImageCacheFolder
		{
			private DataManager.DataManager _dataManager;
			public override DataManager.DataManager DataManager { get { return _dataManager; } }
			public override DataRecordType RecordType { get { return DataRecordType.RootFolder; } }
			public override int ObjectTypeID { get { return 2; } }

			public ImageCacheRootFolder(DataManager.DataManager dataManager) : base("Root", 1000)
			{
				_dataManager = dataManager;
			}
		}

		private ImageCacheFolder _cacheFolder;

		public ImageCacheManager()
		{
		}

		public Bitmap GetBitmap(SymbolReference symbolRef, int imageIndex, int width, int height)
		{
			// The SymbolReference overloads always pass sub-index 0, which GenerateKey leaves out
			// of the key.
			return GetBitmap(symbolRef.Identifier, imageIndex, 0, width, height);
		}

		public Bitmap GetBitmap(string id, int imageIndex, int imageSubIndex, int width, int height)
		{
			Image image = GetImage(id, imageIndex, imageSubIndex, width, height);
			if (image == null)
				return null;
			// A Bitmap is returned as the same instance; any other Image is copied into a new
			// Bitmap.
			if (image is Bitmap)
				return image as Bitmap;
			return new Bitmap(image);
		}

		public Image GetImage(SymbolReference symbolRef, int imageIndex, int width, int height)
		{
			return GetImage(symbolRef.Identifier, imageIndex, 0, width, height);
		}

		public Image GetImage(string id, int imageIndex, int imageSubIndex, int width, int height)
		{
			if (_cacheFolder == null)
				return null;
			string key = GenerateKey(id, imageIndex, imageSubIndex, width, height);
			if (string.IsNullOrEmpty(key))
				return null;

			return _cacheFolder.InternalGetImage(key);
		}

		public bool SetImage(SymbolReference symbolRef, int imageIndex, Image image)
		{
			return SetImage(symbolRef.Identifier, imageIndex, 0, image);
		}

		public bool SetImage(string id, int imageIndex, int imageSubIndex, Image image)
		{
			if (_cacheFolder == null)
				return false;
			if (string.IsNullOrEmpty(id) || image == null)
				return false;

			string key = GenerateKey(id, imageIndex, imageSubIndex, image.Width, image.Height);
			if (string.IsNullOrEmpty(key))
				return false;

			return _cacheFolder.InternalSetImage(key, image);
		}

		protected override DataManager.DataRecord CreateRecord(int objectType)
		{
			switch ((ImageCacheObjectType)objectType)
			{
				case ImageCacheObjectType.ImageCacheRecord:	return new ImageCacheRecord();
				case ImageCacheObjectType.ImageCacheFolder:	return new ImageCacheFolder(null);
			}

			return base.CreateRecord(objectType);
		}

		public override bool Open(string fileName, FileAccess fileAccess, bool validateLoad)
		{
			// The reference is cleared before the base open, so a failed open leaves gets
			// returning null and sets returning false.
			Close();

			_cacheFolder = null;

			// Normal data manager open behavior
			if (base.Open(fileName, fileAccess, validateLoad) == false)
				return false;

			// Grab a reference to our cache folder
			_cacheFolder = RootFolder as ImageCacheFolder;
			// The open fails if the root folder is not an ImageCacheFolder.
			if (_cacheFolder == null)
				return false;

			return true;
		}

		public override bool Close()
		{
			// If the base close fails, the cache folder reference is kept.
			if (base.Close() == false)
				return false;

			_cacheFolder = null;

			return true;
		}

		protected override DataManager.DataFolder CreateRootFolder(DataManager.DataManager manager)
		{
 			return new ImageCacheRootFolder(manager);
		}

		private string GenerateKey(string id, int imageIndex, int imageSubIndex, int width, int height)
		{
			// For example, id "A", index 3, 16x16 gives "A::3::16::16", and sub-index 2 gives
			// "A::3:2::16::16". A zero or negative sub-index gives the first form.
			if (imageSubIndex > 0)
				return id + "::" + imageIndex + ":" + imageSubIndex + "::" + width + "::" + height;
			return id + "::" + imageIndex + "::" + width + "::" + height;
		}
	}
}
