/*
 * Exposes a tree of data folders to the search system through ISearchable. GetMatches walks
 * depth-first down from the folder given to the constructor. It tests the name of each page record
 * and each folder with the caller's match delegate and scores hits with the caller's score
 * delegate. GetDirectories lists the records of one folder level without matching, for browsing.
 * Both paths send results through SearchHelper.AddResult with duplicate checking off and the
 * caller's comparison.
 */
using System;
using System.Collections.Generic;

using PelteMex.Core;
using PelteMex.Interfaces;


namespace PelteMex.LWData
{
	public class MpsPageSearchWrapper : ISearchable
	{
		/// <summary>
		/// Compared against DataRecord.ObjectTypeID to pick out pages, and folders when listing.
		/// </summary>
		private const int				PageObjectType = 1030;
		private const int				MpsFolderObjectType = 1011;

		private DataManager.DataFolder	_rootFolder;


		public MpsPageSearchWrapper(DataManager.DataFolder RootFolder)
		{
			_rootFolder = RootFolder;
		}


		#region ISearchable Members

		public TagRefType GetTagRefType()
		{
			return TagRefType.PageTag;
		}

		public object GetRootDirectory()
		{
			return _rootFolder;
		}

		public void GetMatches(List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			GetMatches(_rootFolder, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
		}

		public void GetDirectories(List<SearchResult> resultList, object startDir, bool getFiles, bool recurseFiles, Comparison<SearchResult> CompareResults)
		{
			DataManager.DataFolder startFolder = startDir as DataManager.DataFolder;
			// A null or non-folder start falls back to the root, and with no root there is nothing
			// to list.
			if (startFolder == null)
			{
				startFolder = _rootFolder;
				if (startFolder == null)
					return;
			}

			SearchResult tmpResult;
			foreach (DataManager.DataRecord tmpRecord in startFolder)
			{
				tmpResult = null;
				// Pages are listed only when getFiles is set, while records with the folder type
				// ID are always listed. Other records are skipped, and subfolders are not entered.
				if ((tmpRecord.ObjectTypeID == PageObjectType) && getFiles)
					tmpResult = new SearchResult(tmpRecord, SearchResultType.Page);
				else if (tmpRecord.ObjectTypeID == MpsFolderObjectType)
					tmpResult = new SearchResult(tmpRecord, SearchResultType.Folder);

				if (tmpResult != null)
				{
					tmpResult.ResultOrigin = ResultOriginEnum.CurrentTagMatch;
					tmpResult.BestString = tmpRecord.Name;
					SearchHelper.AddResult(resultList, tmpResult, false, CompareResults);
				}
			}
		}
		#endregion

		/// <summary>
		/// Pages are chosen by ObjectTypeID but folders by RecordType. Each folder is tested itself
		/// and then its contents are searched recursively.
		/// </summary>
		private void GetMatches(DataManager.DataFolder folder, List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			if (folder == null)
				return;

			foreach (DataManager.DataRecord tmpRecord in folder)
			{
				string lcaseName = tmpRecord.Name.ToLower();

				if (tmpRecord.ObjectTypeID == PageObjectType)
					TryAddResult(tmpRecord, SearchResultType.Page, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
				else if ((tmpRecord.RecordType == DataManager.DataRecordType.RootFolder) || (tmpRecord.RecordType == DataManager.DataRecordType.Folder))
				{
					TryAddResult(tmpRecord, SearchResultType.Folder, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
					GetMatches((DataManager.DataFolder)tmpRecord, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
				}
			}
		}

		private void TryAddResult(DataManager.DataRecord record, SearchResultType type, List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			if (record == null)
				return;

			string lcaseName = record.Name.ToLower();
			ProjectSys.MpsFolder folder = record as ProjectSys.MpsFolder;
			bool isMatch = false;
			// Records that are ProjectSys.MpsFolder objects match through their name and
			// properties. All other records match on the lowercased name alone.
			if (folder == null)
				isMatch = IsSearchMatch(lcaseName, searchEntry);
			else
				isMatch = SearchHelper.IsFolderRecordMatch(folder.Name, folder.Properties, searchEntry, IsSearchMatch);

			if (isMatch)
			{
				SearchResult tmpResult = new SearchResult(record, type);
				tmpResult.ResultOrigin = ResultOriginEnum.NameMatch;
				tmpResult.BestString = record.Name;
				// The score delegate gets both the lowercased and the original name, along with
				// both forms of the search term.
				tmpResult.MatchScore = ScoreText(lcaseName, record.Name, searchEntry.SearchTerm, searchEntry.LiteralSearchTerm);
				SearchHelper.AddResult(resultList, tmpResult, false, CompareResults);
			}
		}
	}
}
