/*
 * Opens a symbol data file through the base DataManager and binds to one SymbolDataFolder inside
 * it, through which records and images are reached. Open picks the first or last top-level folder
 * depending on a static flag shared by all instances. Close saves that folder only when it is
 * writable and marked outdated. CreateRecord maps the file's object-type codes to the symbol
 * record classes, so the base loader builds them.
 */
using System.Collections.Generic;
using DataManager;
using System.Drawing;
using System.IO;

namespace PelteMex.LWData
{
	public class SymbolDataManager : DataManager.DataManager
	{
		/// <summary>
		/// Static, so setting it changes which folder every later Open selects, in every instance.
		/// </summary>
		private static bool _useLastFoundSymbolFolder;

		public static bool UseLastFoundSymbolFolder
		{
			get { return _useLastFoundSymbolFolder; }
			set { _useLastFoundSymbolFolder = value; }
		}

		public SymbolDataFolder SymbolFolder { get; set; }
		public bool IsActive { get; set; }

		/// <summary>
		/// Unlike the other folder properties, this one has no null check and needs an open folder.
		/// </summary>
		public List<string> CompositeNameList
		{
			get { return SymbolFolder.CompositeNameList; }
		}


		public string FamilyName
		{
			get
            {
				if (SymbolFolder != null)
				{
					return SymbolFolder.FamilyName;
				}
				else
				{
					return "None";
				}
			}
		}

		public string LibraryName
		{
			get
			{
				if (SymbolFolder != null)
				{
					return SymbolFolder.LibraryName;
				}
				else
				{
					return "None";
				}
			}
		}

		public int SymbolCount
		{
			get
			{
				if (SymbolFolder != null)
				{
					return SymbolFolder.Count;
				}
				return 0;
			}
		}

		public string DisplayName
		{
			get
			{
				return LibraryName;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return SymbolFolder != null ? SymbolFolder.IsReadOnly : false;
			}
		}

		public override bool Open(string fileName, System.IO.FileAccess fileAccess, bool validateLoad)
		{
			// The previous file is closed through the base class, skipping the save step in this
			// class's Close. IsActive is set even when the open then fails.
			base.Close();
			SymbolFolder = null;
			IsActive = true;
			if (!base.Open(fileName, fileAccess, validateLoad))
			{
				return false;
			}

			// A chosen entry that is not a SymbolDataFolder makes the cast throw. An empty folder
			// list leaves SymbolFolder null, so Open returns false.
			List<DataFolder> folderList = RootFolder.GetFolders(false);
			if (folderList != null && folderList.Count > 0)
			{
				if (_useLastFoundSymbolFolder)
				{
					SymbolFolder = (SymbolDataFolder)folderList[folderList.Count - 1];
				}
				else
				{
					SymbolFolder = (SymbolDataFolder)folderList[0];
				}
			}

			if (SymbolFolder == null)
			{
				return false;
			}
			
			return true;
		}

		public override bool Close()
		{
			if (SymbolFolder != null && !SymbolFolder.IsReadOnly && SymbolFolder.IsOutdated)
			{
				SymbolFolder.SaveAll(DataManager.DataRecord.SaveRecurseType.All);
				SymbolFolder.Close();
			}
			return base.Close();
		}

		/// <summary>
		/// Unknown type codes fall through to the base class.
		/// </summary>
		protected override DataRecord CreateRecord(int objectType)
		{
			if (objectType == (int)SymbolObjectType.SymbolRecord)
			{
				return new SymbolDataRecord();
			}
			if (objectType == (int)SymbolObjectType.SymbolFolder)
			{
				return new SymbolDataFolder();
			}
			if (objectType == (int)SymbolObjectType.LanguageRecord)
			{
				return new LanguageDataRecord();
			}
			if (objectType == (int)SymbolObjectType.CustomLanguageRecord)
			{
				return new CustomLanguageDataRecord();
			}
			return base.CreateRecord(objectType);
		}

		public SymbolDataRecord GetSymbolRecord(string id)
		{
			if (SymbolFolder == null)
			{
				return null;
			}
			return (SymbolDataRecord)SymbolFolder.GetRecord(id);
		}

		public Image GetImage(string id)
		{
			return GetImage(id, ColorPreferenceEnum.Color);
		}

		public Image GetImage(string id, ColorPreferenceEnum colorPreference)
		{
			SymbolDataRecord symbolRecord = GetSymbolRecord(id);
			if (symbolRecord == null)
			{
				return null;
			}

			if (colorPreference == ColorPreferenceEnum.Color)
			{
				return symbolRecord.LoadImage(0);
			}
			
			// MonoOnly loads the mono frame without checking HasMonoImage.
			if (colorPreference == ColorPreferenceEnum.MonoOnly)
			{
				return symbolRecord.LoadImage(symbolRecord.MonoFrameOffset);
			}

			// Any other preference takes the mono image (the first frame after the colour frames)
			// if there is one, else the colour image (index 0).
			if (symbolRecord.HasMonoImage)
			{
				return symbolRecord.LoadImage(symbolRecord.MonoFrameOffset);
			}
			else
			{
				return symbolRecord.LoadImage(0);
			}
		}

		public Image GetImage(string id, int index)
		{
			SymbolDataRecord symbolRecord = GetSymbolRecord(id);
			if (symbolRecord == null)
			{
				return null;
			}
			return symbolRecord.LoadImage(index);
		}

		public void TryRecoverFromCorruption()
		{
			if (SymbolFolder != null && !SymbolFolder.IsReadOnly)
			{
				SymbolFolder.TryRecoverFromCorruption();
			}
		}

		/// <summary>
		/// Needs an open folder. Marking it outdated is what makes Close save it, and the custom
		/// language record is written right away.
		/// </summary>
		public void AddSymbolRecord(SymbolDataRecord symbolRecord)
		{
			SymbolFolder.Add(symbolRecord);
            SymbolFolder.IsOutdated = true;
            SymbolFolder.SaveCustomLangueRecord();
        }

    }
}
