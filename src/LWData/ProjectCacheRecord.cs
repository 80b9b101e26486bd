/*
 * Extends a data record with a display name, a content property list and a sample flag for a
 * cached project file. CopyOrClone takes these three fields from another ProjectCacheRecord and
 * then lets the base record copy the rest.
 */
using ProjectSys;

namespace PelteMex.LWData
{
	public class ProjectCacheRecord: DataManager.DataRecord
	{
		private string						_friendlyName;
		private ProjectSys.ContentPropertyList	_propList;
		private bool						_isSample;


		#region Properties
		public string FriendlyName	 { get { return _friendlyName; } set { _friendlyName = value; } }
		public ContentPropertyList PropertyList	 { get { return _propList; } set { _propList = value; } }
		public bool IsSample	{ get { return _isSample; } set { _isSample = value; } }
		#endregion



		public ProjectCacheRecord() {}
		public ProjectCacheRecord(string fileName, string friendlyName, ContentPropertyList propList) : this(fileName, friendlyName, propList, false) { }
		public ProjectCacheRecord(string fileName, string friendlyName, ContentPropertyList propList, bool isSample) : base(fileName)
		{
			_friendlyName = friendlyName;
			_propList = propList;
			_isSample = isSample;
		}


		public override bool CopyOrClone(DataManager.DataRecord srcRecord, bool bCopy)
		{
			ProjectCacheRecord source = srcRecord as ProjectCacheRecord;

			// A source of any other type makes it return false with nothing changed.
			if (source == null)
				return false;

			_friendlyName = source._friendlyName;
			_propList = source._propList;
			_isSample = source._isSample;
			return base.CopyOrClone(srcRecord, bCopy);
		}
	}
}
