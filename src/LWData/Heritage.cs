/*
 * Stores word recordings in data records and runs text, folder and tag searches over registered
 * providers. The two DataRecord subclasses write a HeritageRecording, or a
 * HeritageRecordingCluster of them, into alternate stream 0 with ZipLib compression, and read it
 * back by handing the stream's BinaryReader to the object's own Load. HeritageRecording holds a
 * composite part-of-speech string, a word and a byte buffer, and offers case-insensitive tests on
 * that string. SearchEntry describes one request, and SearchHelper filters a static provider
 * registry into a per-instance list before dispatching the request by its type. Results are sorted
 * by CompareResults, which ranks scores from ScoreText and ScoreTextFast, and are cut to 1000.
 */
using System;
using System.IO;
using System.Collections.Generic;

using DataManager;

namespace PelteMex.LWData
{
	#region Recording Data Record Code
	//wrap the base class for its constructors
	public class RecordingClusterDataRecord : DataRecord
	{
		const byte _currentVersion = 1;
		/// <summary>
		/// Alternate stream slot that both Load and Save use; they must agree, or a saved cluster
		/// can no longer be found on load.
		/// </summary>
		const int WAV_RECORDING_INDEX = 0;

		public override int ObjectTypeID
		{
			// Fixed type id for this record kind, distinct from the one RecordingDataRecord
			// returns.
			get { return 2031; }
		}

		public RecordingClusterDataRecord() : base()
		{}
		public RecordingClusterDataRecord( string name ) : base( name )
		{}

		/// <summary>
		/// Builds an empty cluster and fills it through the overload below; returns null rather
		/// than a partly filled cluster when the stream is absent or loading fails.
		/// </summary>
		public HeritageRecordingCluster LoadRecordingCluster()
		{
			HeritageRecordingCluster recordingCluster = new HeritageRecordingCluster();
			if( LoadRecordingCluster( recordingCluster ) )
			{
				return recordingCluster;
			}
			return null;
		}

		/// <summary>
		/// Returns false for a null target or a missing stream; otherwise returns what stream.Load
		/// reports after the delegate has run cluster.Load on the stream's reader (tag is unused,
		/// passed as null).
		/// </summary>
		public bool LoadRecordingCluster( HeritageRecordingCluster recordingCluster )
		{
			if( recordingCluster == null )
			{
				return false;
			}
			AltStream stream = GetAltStream( WAV_RECORDING_INDEX );
			if( stream == null )
			{
				return false;
			}
			return stream.Load( delegate( BinaryReader reader, object tag )
				{
					return recordingCluster.Load( reader );
				}
				, null );
		}

		/// <summary>
		/// A null cluster returns false before anything is written; otherwise the cluster
		/// serializes itself into stream 0 with ZipLib compression and the result is whether the
		/// stream was saved.
		/// </summary>
		public bool SaveRecordingCluster( HeritageRecordingCluster recordingCluster )
		{
			if( recordingCluster == null )
			{
				return false;
			}
			bool bWritten = SaveSpecificAltStream( WAV_RECORDING_INDEX, delegate( BinaryWriter writer, object tag )
				{
					return recordingCluster.Save( writer );
				}
				, null, RecordCompressionEnum.ZipLib );
			return bWritten;
		}
	}
	//wrap the base class for its constructors
	public class RecordingDataRecord : DataRecord
	{
		const byte _currentVersion = 1;
		const int WAV_RECORDING_INDEX = 0;

		public override int ObjectTypeID
		{
			get { return 2030; }
		}

		public RecordingDataRecord() : base()
		{}
		public RecordingDataRecord( string name ) : base( name )
		{}

		/// <summary>
		/// Same flow as the cluster record: false for a null recording or a missing stream 0, else
		/// the result of stream.Load running recording.Load.
		/// </summary>
		public bool LoadRecording( HeritageRecording recording )
		{
			if( recording == null )
			{
				return false;
			}
			AltStream stream = GetAltStream( WAV_RECORDING_INDEX );
			if( stream == null )
			{
				return false;
			}
			return stream.Load( delegate( BinaryReader reader, object tag )
				{
					return recording.Load( reader );
				}
				, null );
		}

		/// <summary>
		/// Writes one recording into stream 0 with ZipLib compression; false for a null recording.
		/// </summary>
		public bool SaveRecording( HeritageRecording recording )
		{
			if( recording == null )
			{
				return false;
			}
			bool bWritten = SaveSpecificAltStream( WAV_RECORDING_INDEX, delegate( BinaryWriter writer, object tag )
				{
					return recording.Save( writer );
				}
				, null, RecordCompressionEnum.ZipLib );
			return bWritten;
		}
	}
	#endregion

	#region Cluster Classes
	/// <summary>
	/// Groups recordings; its stream format is a version byte, a one-byte count, then each
	/// recording in HeritageRecording's own format back to back.
	/// </summary>
	public class HeritageRecordingCluster
	{
		private const byte CurrentVersion = 1;

		public HeritageRecordingCluster(){}

		#region CLUSTER PROPERTIES
		public string Word
		{
			get; set;
		}
		
		public List< HeritageRecording > RecordingList
		{
			get; set;
		}

		/// <summary>
		/// Gives 0 while RecordingList is null, so Save works on a cluster that never had
		/// AddRecording called.
		/// </summary>
		public int RecordingCount
		{
			get { return  RecordingList != null ? RecordingList.Count : 0; }
		}

		/// <summary>
		/// Creates the list on first use, so callers need not set RecordingList first.
		/// </summary>
		public void AddRecording( HeritageRecording recording )
		{
			if( RecordingList == null )
			{
				RecordingList = new List< HeritageRecording >();
			}
			RecordingList.Add( recording );
		}
		#endregion

		#region CLUSTER METHODS
		public bool Save( BinaryWriter bw )
		{
			bw.Write( CurrentVersion );
			// The count is stored as a single byte, so the format holds 0 to 255 recordings per
			// cluster.
			bw.Write((byte)RecordingCount );
			if( RecordingCount > 0 )
			{
				foreach( HeritageRecording recording in RecordingList )
				{
					recording.Save( bw );
				}
			}
			return true;
		}

		/// <summary>
		/// The version byte is read to advance the stream; its value does not change how the rest
		/// is read. RecordingList is replaced, not appended to, and Word is left as it was.
		/// </summary>
		public bool Load( BinaryReader br )
		{
			byte version = br.ReadByte();
			byte recordingCount = br.ReadByte();

			RecordingList = new List< HeritageRecording >( recordingCount );
			// Each recording's Load consumes exactly the bytes its Save wrote, so the next one
			// starts right after it.
			for( byte i=0; i < recordingCount; i ++ )
			{
				HeritageRecording recording = new HeritageRecording();
				recording.Load( br );
				RecordingList.Add( recording );
			}
			return true;
		}
		#endregion
	}
	#endregion

	#region Recording Class
	public class HeritageRecording
	{
		private const byte CurrentVersion = 1;

		public HeritageRecording(){}

		#region HERITAGE PROPERTIES
		public string CompositePOS
		{
			get; set;
		}

		public string LowerCompositePOS
		{
			get
			{
				// Lowers a non-empty value and passes null or empty through unchanged; the POS
				// tests below call ToLower on pos, so they expect CompositePOS to be set.
				return !string.IsNullOrEmpty( CompositePOS ) ? CompositePOS.ToLower() : CompositePOS;
			}
		}

		public string Word
		{
			get; set;
		}

		public byte[] Buffer
		{
			get; set;
		}

		public bool HasWord
		{
			get { return ! String.IsNullOrEmpty( Word ); }
		}
		#endregion

		#region HERITAGE METHODS
		/// <summary>
		/// Writes version byte, CompositePOS and Word as length-prefixed strings, an Int32 buffer
		/// length, then the raw bytes. BinaryWriter rejects a null string, so CompositePOS must be
		/// set, and Buffer must be non-null.
		/// </summary>
		public bool Save( BinaryWriter bw )
		{
			bw.Write( CurrentVersion );
			bw.Write( this.CompositePOS );
			if( Word == null )
			{
				// A null Word is stored as an empty string; after Load it comes back as "" and
				// HasWord is still false.
				bw.Write( "" );
			}
			else
			{
				bw.Write( Word );
			}
			bw.Write( Buffer.Length );
			bw.Write( Buffer );
			return true;
		}

		/// <summary>
		/// Reads fields in the same order Save wrote them; the Int32 length tells ReadBytes how
		/// many buffer bytes belong to this recording.
		/// </summary>
		public bool Load( BinaryReader br )
		{
			byte version = br.ReadByte();
			this.CompositePOS = br.ReadString();
			this.Word = br.ReadString();
			//read the number of bytes in the recording buffer
			int iSize = br.ReadInt32();
			this.Buffer = br.ReadBytes( iSize );
			return true;
		}
		#endregion

		#region HELPER METHODS
		public bool FirstContainsPOS( HeritagePOSEnum pos )
		{
			// Enum overloads test the enum member's name through the string versions below.
			return FirstContainsPOS( pos.ToString() );
		}

		public bool ContainsPOS( HeritagePOSEnum pos )
		{
			return ContainsPOS( pos.ToString() );
		}

		public bool MatchesPOS( HeritagePOSEnum pos )
		{
			return MatchesPOS( pos.ToString() );
		}

		/// <summary>
		/// Tests only the segment before the first '|'. Example: CompositePOS "ADVERB|QUESTION"
		/// with pos "question" gives iSplit 6, segment "adverb", result false, where ContainsPOS
		/// would say true. Without a '|' the whole string is tested.
		/// </summary>
		public bool FirstContainsPOS( string pos )
		{
			int iSplit = CompositePOS.IndexOf( "|" );
			if( iSplit < 0 ) return ContainsPOS( pos );
			return LowerCompositePOS.Substring( 0, iSplit ).Contains( pos.ToLower() );
		}

		// will test the entire comp, so ADVERB|QUESTION will match on the search term "ADVERB" which is antagonistic to the purpose of this class
		public bool ContainsPOS( string pos )
		{
			// Substring test on lowered forms, so "verb" also matches "ADVERB".
			return LowerCompositePOS.Contains( pos.ToLower() );
		}

		public bool MatchesPOS( string pos )
		{
			// Whole-string equality after lowering: "adverb" matches "ADVERB" but not
			// "ADVERB|QUESTION".
			return LowerCompositePOS == pos.ToLower();
		}
		#endregion
	}
	#endregion

	#region Search Utilities
	/// <summary>
	/// Describes one search request; the constructor used sets the entry type, and the
	/// SearchProvider and Record getters only return their field for the matching type.
	/// </summary>
	public class SearchEntry
	{
		SearchEntryType _type = SearchEntryType.Search;
		System.Text.RegularExpressions.Regex _searchRegex = null;
		string _literalSearchTerm;
		string _searchTerm;
		object _record = null;
		SearchProvider _searchInfo = null;
		object _customObject = null;
		bool _suppressFolders = false;
		bool _suppressTags = false;
		bool _recurseFiles = false;
		PartOfSpeech _pos = PartOfSpeech.All;

		public bool SuppressTags
		{
			get { return _suppressTags; }
		}

		public bool SuppressFolders
		{
			get { return _suppressFolders; }
		}

		public bool RecurseReferences
		{
			get { return _recurseFiles; }
		}
		
		public SearchEntryType Type
		{
			get { return _type; }
		}
		
		public SearchProvider SearchProvider
		{
			// Null for every type but Browser, even if a provider was stored.
			get { return _type == SearchEntryType.Browser ? _searchInfo : null; }
		}

		public object Record
		{
			// Null unless the entry is a Tag or Folder entry.
			get { return (_type == SearchEntryType.Tag || _type == SearchEntryType.Folder) ? _record : null; }
		}
		
		public PartOfSpeech PartOfSpeech
		{
			get { return _pos; }
		}
		
		public string SearchTerm
		{
			get { return _searchTerm; }
			set{ _searchTerm = value; }//used by the QuickFind class, the derived to lower class...
		}
		
		public string LiteralSearchTerm
		{
			get { return _literalSearchTerm; }
		}
		
		public System.Text.RegularExpressions.Regex SearchRegex
		{
			get { return _searchRegex; }
		}
		
		public bool IsRegex
		{
			get { return _searchRegex != null; }
		}

		public object CustomObject
		{
			get { return _customObject; }
		}

		/// <summary>
		/// Record entry: bFolder picks Folder over Tag, and recurseReferences is later passed to
		/// directory listing.
		/// </summary>
		public SearchEntry( object record, bool bFolder, bool recurseReferences )
		{
			_type = bFolder ? SearchEntryType.Folder : SearchEntryType.Tag;
			_record = record;
			_recurseFiles = recurseReferences;
		}

		public SearchEntry( SearchProvider searchInfo )
		{
			_type = SearchEntryType.Browser;
			_searchInfo = searchInfo;
		}
		
		public SearchEntry( DataManager.DataFolder folder )
		{
			_type = SearchEntryType.Folder;
			_record = folder;
		}

		/// <summary>
		/// Custom entry holding an arbitrary object; DoSearch has no branch for Custom and returns
		/// null for it.
		/// </summary>
		public SearchEntry( object customObj, bool isRecord )
		{
			_type = SearchEntryType.Custom;
			_customObject = customObj;
		}

		/// <summary>
		/// Bare entry of a given type, e.g. TopLevel for DoSearch; a Browser entry made this way
		/// has no provider.
		/// </summary>
		public SearchEntry( SearchEntryType type )
		{
			_type = type;
		}

		public SearchEntry( string searchTerm ) : this( searchTerm, false, false )
		{}
		
		/// <summary>
		/// SearchTerm is lowered for matching; LiteralSearchTerm keeps the original case for
		/// ScoreText's tie-break. A null searchTerm throws at ToLower.
		/// </summary>
		public SearchEntry( string searchTerm, bool suppressFolders, bool suppressTags )
		{
			_type = SearchEntryType.Search;
			_suppressFolders = suppressFolders;
			_suppressTags = suppressTags;
			_searchTerm = searchTerm.ToLower();
			_literalSearchTerm = searchTerm;
			// Only '*' switches on regex mode; '?' is turned into a single-character wildcard only
			// when a '*' is also present. The pattern is anchored at both ends, so "ca*" matches
			// "cat" but not "scat". The regex is built from the lowered term without IgnoreCase,
			// so the match checks lower the text first.
			if( _searchTerm.Contains( "*" ) )
			{
				// Regex.Escape turns '*' into "\*" and '?' into "\?", which is why the
				// replacements look for the escaped forms; "c?t*" becomes "^c.t.*$".
				_searchRegex = new System.Text.RegularExpressions.Regex( "^" +
					System.Text.RegularExpressions.Regex.Escape( _searchTerm )
					.Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$" );
			}
		}
	}

	/// <summary>
	/// Pairs an ISearchable manager with the search type it serves and a display name;
	/// ShowInBrowser decides whether GetBrowsers lists it.
	/// </summary>
	public class SearchProvider
	{
		ISearchable _manager;
		PelteMex.Interfaces.SearchType _type;
		string _name;
		bool _showInBrowser;

		public ISearchable Manager
		{
			get { return _manager; }
		}
		
		public string Name
		{
			get { return _name; }
		}

		public PelteMex.Interfaces.SearchType SearchType
		{
			get { return _type; }
		}

		public bool ShowInBrowser
		{
			get { return _showInBrowser; }
		}
		
		/// <summary>
		/// Keeps construction to the public overloads, so a provider always has its fields
		/// supplied.
		/// </summary>
		private SearchProvider() {}

		public SearchProvider( ISearchable mngr, PelteMex.Interfaces.SearchType type, string name )
			: this( mngr, type, name, true )
		{}

		public SearchProvider( ISearchable mngr, PelteMex.Interfaces.SearchType type, string name, bool showInBrowser )
		{
			_manager = mngr;
			_name = name;
			_type = type;
			_showInBrowser = showInBrowser;
		}
	}

	public class SearchHelper
	{
		/// <summary>
		/// AddResult compares the list count against this; above it, the kept object is updated
		/// through CopyFrom instead of being found with IndexOf and replaced.
		/// </summary>
		public const int ReplaceGutsThreshold = 100;//this value and above, replace the guts instead of the whole object, reuse the object
		/// <summary>
		/// Lists are cut to this many entries after sorting, so the lowest-ranked ones are dropped.
		/// </summary>
		const int MaxResultCount = 1000;

		/// <summary>
		/// Shared by every SearchHelper; one provider per SearchType key.
		/// </summary>
		static Dictionary< PelteMex.Interfaces.SearchType, SearchProvider > _registeredSearchProviders = new Dictionary<PelteMex.Interfaces.SearchType, SearchProvider>();
		/// <summary>
		/// Fixed at construction; TopLevel searches rebuild the provider list from it.
		/// </summary>
		PelteMex.Interfaces.SearchType _searchType;
		/// <summary>
		/// Type of the latest InitSearchList call; a Browser search changes it, and the private
		/// GetSearchMatches reads it to pick LanguageManager's search mode.
		/// </summary>
		PelteMex.Interfaces.SearchType _localSearchType;
		/// <summary>
		/// Rebuilt by InitSearchList; the public methods read its first entry or its count to
		/// choose a path.
		/// </summary>
		List< SearchProvider > _searchProviderList;

		public static void RegisterAvailableSearchProvider( SearchProvider searchInfo )
		{
			// Null is ignored; registering a second provider for a type replaces the first.
			if( searchInfo == null ) return;
			
			if( _registeredSearchProviders.ContainsKey( searchInfo.SearchType ) )
			{
				_registeredSearchProviders[ searchInfo.SearchType ] = searchInfo;
			}
			else
			{
				_registeredSearchProviders.Add( searchInfo.SearchType, searchInfo );
			}
		}
		
		public static void UnRegisterAvailableSearchProvider( PelteMex.Interfaces.SearchType type )
		{
			// Unregistering a type that was never registered does nothing; helpers keep the
			// provider in their lists until InitSearchList runs again.
			if( _registeredSearchProviders.ContainsKey( type ))
			{
				_registeredSearchProviders.Remove( type );
			}
		}
		
		public static TagRefType TagTypeFromSearchType( SearchResultType searchType )
		{
			// Eleven result types map to tag types; any other, including Tag and Browser, yields
			// BadTag.
			if( searchType == SearchResultType.Symbol ) return TagRefType.SymbolTag;
			if( searchType == SearchResultType.Page ) return TagRefType.PageTag;
			if( searchType == SearchResultType.Vocabulary ) return TagRefType.VocabularyTag;
			if( searchType == SearchResultType.MyPhrase ) return TagRefType.MyPhrasesTag;
			if( searchType == SearchResultType.Audio ) return TagRefType.AudioTag;
			if( searchType == SearchResultType.Video ) return TagRefType.VideoTag;
			if( searchType == SearchResultType.Text ) return TagRefType.TextTag;
			if( searchType == SearchResultType.Ebook ) return TagRefType.EbookTag;
			if( searchType == SearchResultType.Action ) return TagRefType.ActionTag;
			if( searchType == SearchResultType.Macro ) return TagRefType.MacroTag;
			if( searchType == SearchResultType.Project ) return TagRefType.ProjectTag;
			
			return TagRefType.BadTag;
		}
		
		public static SearchResultType SearchTypeFromTagType( TagRefType tagRefType )
		{
			// Inverse of TagTypeFromSearchType for the same eleven pairs; other tag types give
			// Unknown.
			if( tagRefType == TagRefType.SymbolTag ) return SearchResultType.Symbol;
			if( tagRefType == TagRefType.PageTag ) return SearchResultType.Page;
			if( tagRefType == TagRefType.VocabularyTag ) return SearchResultType.Vocabulary;
			if( tagRefType == TagRefType.MyPhrasesTag ) return SearchResultType.MyPhrase ;
			if( tagRefType == TagRefType.AudioTag ) return SearchResultType.Audio;
			if( tagRefType == TagRefType.VideoTag ) return SearchResultType.Video;
			if( tagRefType == TagRefType.TextTag ) return SearchResultType.Text;
			if( tagRefType == TagRefType.EbookTag ) return SearchResultType.Ebook;
			if( tagRefType == TagRefType.ActionTag ) return SearchResultType.Action;
			if( tagRefType == TagRefType.MacroTag ) return SearchResultType.Macro;
			if( tagRefType == TagRefType.ProjectTag ) return SearchResultType.Project;

			return SearchResultType.Unknown;
		}

		public static Charity.TagReferenceType ReferenceTypeFromSearchType( SearchResultType searchType )
		{
			// Only Symbol has a reference type here; everything else is Unknown.
			if( searchType == SearchResultType.Symbol ) return Charity.TagReferenceType.Symbol;
			return Charity.TagReferenceType.Unknown;
		}
		
		#region Utility Methods
		/// <summary>
		/// Keeps whichever of existingResult and newResult CompareResults ranks first and returns
		/// the one now in the list. Example with the static comparer: existing score 2 and new
		/// score 4 of the same origin and type compare as 1, so the new one wins. The replace path
		/// expects existingResult to be in resultList.
		/// </summary>
		public static SearchResult AddResult(List<SearchResult> resultList, SearchResult newResult, SearchResult existingResult, Comparison<SearchResult> CompareResults)
		{
			if (existingResult != null)
			{
				if (CompareResults(existingResult, newResult) > 0)
				{
					if (resultList.Count > ReplaceGutsThreshold)
					{
						//for large lists, update the guts in place instead of replacing the object
						existingResult.CopyFrom(newResult);
						return existingResult;
					}
					
					// Small lists replace the object itself, so references to the old result no
					// longer see the list entry.
					int index = resultList.IndexOf(existingResult);
					resultList[index] = newResult;
					return newResult;
				}

				return existingResult;
			}
			
			resultList.Add(newResult);
			return newResult;
		}

		/// <summary>
		/// Duplicates are found by reference equality of ResultObject with a linear scan; on a hit
		/// the better-ranked of the pair stays and is returned, and nothing is appended.
		/// </summary>
		public static SearchResult AddResult(List<SearchResult> resultList, SearchResult newResult, bool checkForDuplicates, Comparison<SearchResult> CompareResults)
		{
			if (checkForDuplicates)
			{
				for (int i = 0; i < resultList.Count; i++)
				{
					SearchResult existingResult = resultList[i];
					if (existingResult.ResultObject == newResult.ResultObject)
					{
						if (CompareResults(existingResult, newResult) > 0)
						{
							resultList[i] = newResult;
						}
						return resultList[i];
					}
				}
			}
			
			resultList.Add(newResult);
			return newResult;
		}
		#endregion

		#region Search Entries
		public PelteMex.Interfaces.SearchType LocalSearchType
		{
			get { return _localSearchType; }
		}

		/// <summary>
		/// Builds the provider list from what is registered now; providers registered later are
		/// seen only after the next InitSearchList.
		/// </summary>
		public SearchHelper( PelteMex.Interfaces.SearchType searchType )
		{
			_searchProviderList = new List< SearchProvider >();
			_searchType = searchType;
			InitSearchList( _searchType );
		}
		
		//------------------
		//Searching Routines
		public List<SearchResult> DoSearch( SearchEntry entry, IsSearchMatchDelegate searchMatch, ScoreTextDelegate scoreText, Comparison<SearchResult> compareResults )
		{
			// A null entry yields null, as do entry types with no branch and Tag entries whose
			// record is neither a TagCore nor a TagRecord.
			if( entry == null ) return null;

			List< SearchResult > resultList = null;
			switch( entry.Type )
			{
			case SearchEntryType.TopLevel:
				// Resets the provider list to the constructor's type, undoing any narrowing left
				// by an earlier Browser search.
				InitSearchList( _searchType );
				if (_searchType == PelteMex.Interfaces.SearchType.All)
				{
					resultList = GetBrowsers( compareResults );
				}
				else
				{
					// Null directory means the root listing; tags are the fallback when the root
					// is empty.
					resultList = GetDirectories( null, true, entry.RecurseReferences, compareResults );
					if( resultList == null || resultList.Count == 0 )
					{
						resultList = GetTags( compareResults );
					}
				}
				break;
			case SearchEntryType.Browser:
				// Narrows the provider list to this provider's type and keeps it narrowed for
				// later calls; the entry must carry a provider or this throws.
				InitSearchList( entry.SearchProvider.SearchType );
				resultList = GetDirectories( null, true, entry.RecurseReferences, compareResults );
				if( resultList == null || resultList.Count == 0 )
				{
					resultList = GetTags( compareResults );
				}
				break;
			case SearchEntryType.Folder:
				// Lists the contents of the record held by the entry, with references included.
				resultList = GetDirectories( entry.Record, true, entry.RecurseReferences, compareResults );
				break;
			case SearchEntryType.Tag:
				if( entry.Record is Charity.TagCore )
				{
					resultList = GetObjectsWithTag( entry.Record as Charity.TagCore, entry.PartOfSpeech );
				}
				else
				{
					TagRecord tag = entry.Record as TagRecord;
					if( tag != null )
					{
						resultList = GetObjectsWithTag( tag.Id, entry.PartOfSpeech );
					}
				}
				break;
			case SearchEntryType.Search:
				if( _searchProviderList.Count > 1 )
				{
					resultList = GetSearchMatches( entry, searchMatch, scoreText, compareResults );
				}
				else
				{
					resultList = GetSearchMatches( entry, searchMatch, scoreText, compareResults );
				}
				break;
			}
			
			return resultList;
		}

		/// <summary>
		/// Returns the provider's root only when exactly one provider is active; with several it
		/// returns an empty result list. An empty provider list is not handled and throws at index
		/// 0.
		/// </summary>
		public object GetRootDirectory()
		{
			List<SearchResult> resultList = new List<SearchResult>();
			if (_searchProviderList.Count > 1)
			{
				return resultList;
			}
			
			SearchProvider searchInfo = _searchProviderList[0];
			if(searchInfo == null) return resultList;
			
			return searchInfo.Manager.GetRootDirectory();
		}
		
		/// <summary>
		/// One Browser result per visible provider, labelled with its name; duplicates are not
		/// checked, then the list is sorted.
		/// </summary>
		public List<SearchResult> GetBrowsers(Comparison<SearchResult> CompareResults)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			foreach (SearchProvider searchInfo in _searchProviderList)
			{
				if (searchInfo.ShowInBrowser)
				{
					SearchResult browserResult = new SearchResult(searchInfo, SearchResultType.Browser);
					browserResult.BestString = searchInfo.Name;
					AddResult(resultList, browserResult, false, CompareResults);
				}
			}
			
			resultList.Sort(CompareResults);
			return resultList;
		}
		
		/// <summary>
		/// Pools matches from every active provider into one list, then sorts and trims so the best
		/// 1000 survive.
		/// </summary>
		public List<SearchResult> GetSearchMatches( SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			foreach (SearchProvider searchInfo in _searchProviderList)
			{
				GetSearchMatches( searchInfo.Manager, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults );
			}
			
			//don't sort for managers, they want to add results in sequential order after searching...
			if (_searchProviderList[0].Manager != LWDataManager.LanguageManager)
			{
				resultList.Sort( CompareResults );
			}
			
			if (resultList.Count > MaxResultCount)
			{
				resultList.RemoveRange(MaxResultCount, resultList.Count - MaxResultCount);
			}
			
			return resultList;
		}
		
		/// <summary>
		/// Collects tags from each provider into one sorted list.
		/// </summary>
		public List<SearchResult> GetTags( Comparison<SearchResult> CompareResults)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			foreach (SearchProvider searchInfo in _searchProviderList)
			{
				GetTags(searchInfo.Manager, resultList, CompareResults);
			}
			
			resultList.Sort(CompareResults);
			return resultList;
		}
		
		public List<SearchResult> GetObjectsWithTag( Charity.TagCore TagCore, PartOfSpeech pos)
		{
			return GetObjectsWithTags( new Charity.TagCore[] { TagCore }, false, pos );
		}
		
		/// <summary>
		/// Only tagCores[0] is used. Symbol and Vocabulary providers read LanguageManager folder
		/// results for that tag with references and no recursion; other providers list it as a
		/// directory.
		/// </summary>
		public List<SearchResult> GetObjectsWithTags( Charity.TagCore[] tagCores, bool matchAll, PartOfSpeech pos)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			SearchProvider searchInfo = _searchProviderList[0];
			if (searchInfo == null) return resultList;

			if (searchInfo.SearchType == PelteMex.Interfaces.SearchType.Symbol)
			{
				LWDataManager.LanguageManager.GetFolderResults( Charity.TokenTypeEnum.Symbol, resultList, tagCores[0], true, false );
			}
			else if (searchInfo.SearchType == PelteMex.Interfaces.SearchType.Vocabulary)
			{
				LWDataManager.LanguageManager.GetFolderResults( Charity.TokenTypeEnum.Parteme, resultList, tagCores[0], true, false );
			}
			else
			{
				searchInfo.Manager.GetDirectories( resultList, tagCores[0], true, false, CompareResults );
			}
			
			if (resultList.Count > MaxResultCount)
			{
				resultList.RemoveRange(MaxResultCount, resultList.Count - MaxResultCount);
			}
			
			return resultList;
		}
		
		public List<SearchResult> GetObjectsWithTag( string tagLabel, PartOfSpeech pos)
		{
			return GetObjectsWithTags( new string[] { tagLabel }, false, pos );
		}
		
		/// <summary>
		/// Gathers per provider, sorts unless the first provider is LanguageManager, then trims to
		/// 1000.
		/// </summary>
		public List<SearchResult> GetObjectsWithTags( string[] tagLabels, bool matchAll, PartOfSpeech pos)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			foreach (SearchProvider searchInfo in _searchProviderList)
			{
				GetObjectsWithTags(searchInfo.Manager, resultList, tagLabels, matchAll, pos);
			}
			
			
			if (_searchProviderList[0].Manager != LWDataManager.LanguageManager)
			{
				resultList.Sort(CompareResults);
			}
			
			if (resultList.Count > MaxResultCount)
			{
				resultList.RemoveRange(MaxResultCount, resultList.Count - MaxResultCount);
			}
			
			return resultList;
		}
		
		/// <summary>
		/// Works only with exactly one active provider, otherwise returns an empty list. Symbol and
		/// Vocabulary types read from LanguageManager; a record that is not a TagCore reaches it as
		/// null.
		/// </summary>
		public List<SearchResult> GetDirectories( object directoryRecord, bool getReferences, bool recurseReferences, Comparison<SearchResult> CompareResults)
		{
			List<SearchResult> resultList = new List<SearchResult>();
			
			if (_searchProviderList.Count != 1)
			{
				return resultList;
			}
			
			SearchProvider searchInfo = _searchProviderList[0];
			if(searchInfo == null) return resultList;
			
			if (searchInfo.SearchType == PelteMex.Interfaces.SearchType.Symbol)
			{
				LWDataManager.LanguageManager.GetFolderResults( Charity.TokenTypeEnum.Symbol, resultList, directoryRecord as Charity.TagCore, getReferences, recurseReferences );
			}
			else if (searchInfo.SearchType == PelteMex.Interfaces.SearchType.Vocabulary)
			{
				LWDataManager.LanguageManager.GetFolderResults( Charity.TokenTypeEnum.Parteme, resultList, directoryRecord as Charity.TagCore, getReferences, recurseReferences );
			}
			else
			{
				searchInfo.Manager.GetDirectories(resultList, directoryRecord, getReferences, recurseReferences, CompareResults);
			}
			
			// LanguageManager results keep the order in which they were added; others are sorted
			// before trimming.
			if (searchInfo.Manager != LWDataManager.LanguageManager)
			{
				resultList.Sort(CompareResults);
			}
			
			if (resultList.Count > MaxResultCount)
			{
				resultList.RemoveRange(MaxResultCount, resultList.Count - MaxResultCount);
			}
			
			return resultList;
		}
		#endregion
		
		#region Generic Providers
		/// <summary>
		/// A registered provider is kept when its key shares any flag bit with type, so a combined
		/// flag picks up several providers; they are added in the dictionary's enumeration order.
		/// </summary>
		private void InitSearchList(PelteMex.Interfaces.SearchType type)
		{
			_localSearchType = type;
			_searchProviderList.Clear();
			foreach (KeyValuePair<PelteMex.Interfaces.SearchType, SearchProvider> keyPair in _registeredSearchProviders)
			{
				if ((type & keyPair.Key) != PelteMex.Interfaces.SearchType.None)
				{
					_searchProviderList.Add(keyPair.Value);
				}
			}
		}
		#endregion
		
		#region Utility Methods
		private void GetSearchMatches(ISearchable search, List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			// LanguageManager is searched per local type: Symbol uses its generic GetMatches,
			// Vocabulary its parteme matches; both return before the tag pass, and any other type
			// throws.
			if (search == LWDataManager.LanguageManager)
			{
				//add symbol and/or parteme search results
				if( _localSearchType == PelteMex.Interfaces.SearchType.Symbol )
				{
					search.GetMatches(resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
					return;
				}
				else if( _localSearchType == PelteMex.Interfaces.SearchType.Vocabulary )
				{
					LWDataManager.LanguageManager.GetPartemeMatches(resultList, searchEntry);
					return;
				}
				else
				{
					throw new Exception("Illegal search type for LanguageManager");
				}
			}
			else
			{
				search.GetMatches(resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
			}
			
			// Other managers also get speculative tag hits unless the entry suppresses tags.
			if (searchEntry.SuppressTags) return;
			
			List< Charity.TagCore > tagList = Charity.TagBoss.Instance.GetMatchingTagCoreList(IsSearchMatch, searchEntry);
			if (tagList == null || tagList.Count <= 0) return;
			
			// Every provider checks tagged objects with the Symbol reference type here.
			Charity.TagReferenceType tagRefType = Charity.TagReferenceType.Symbol;

			foreach (Charity.TagCore tagRecord in tagList)
			{
				//make sure matched tags have at least one object of search type
				if( tagRecord.HasTaggedObjectOfType( tagRefType ) )
				{
					SearchResult hit = new SearchResult( tagRecord, SearchResultType.Tag );
					hit.ResultOrigin = ResultOriginEnum.SpeculativeTagMatch;
					hit.BestString = tagRecord.Name;
					hit.ID = tagRecord.GetCompositeName();
					// The lowered name is the match text and the original name the literal, so
					// ScoreText's case tie-break can compare first characters.
					hit.MatchScore = ScoreText.Invoke( hit.BestString.ToLower(), hit.BestString, searchEntry.SearchTerm, searchEntry.LiteralSearchTerm );
					AddResult( resultList, hit, false, CompareResults );
				}
			}
		}

		private void GetTags( ISearchable search, List< SearchResult > resultList, Comparison< SearchResult > CompareResults )
		{}

		private void GetObjectsWithTags( ISearchable search, List< SearchResult > resultList, Charity.TagCore[] tagCores, bool matchAll, PartOfSpeech pos)
		{
			// A null or empty tag array adds nothing; otherwise only the first tag is listed as a
			// directory.
			if (tagCores == null || tagCores.Length == 0) return;
			search.GetDirectories(resultList, tagCores[0], true, false, CompareResults);
		}

		private void GetObjectsWithTags( ISearchable search, List< SearchResult > resultList, string[] tagIDs, bool matchAll, PartOfSpeech pos )
		{}
		#endregion
			
		#region Search Match Delegates and Methods
		/// <summary>
		/// True on the first hit among the name, each comma-separated tag, CreatedBy and
		/// Description. Tags are not trimmed, so "red, blue" tests " blue". A null entry is never a
		/// match.
		/// </summary>
		public static bool IsFolderRecordMatch( string name, ProjectSys.ContentPropertyList propList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch )
		{
			if( searchEntry == null ) return false;
			
			if( IsSearchMatch( name, searchEntry ) ) return true;

			if( propList != null )
			{
				//need to split comma-del tags
				string[] tags = propList[ ProjectSys.ContentPropertyList.Type.Tags ].Split( ',' );
				if( tags != null && tags.Length > 0 )
				{
					foreach( string t in tags )
					{
						if( IsSearchMatch( t, searchEntry ) ) return true;
					}
				}
				if( IsSearchMatch( propList[ ProjectSys.ContentPropertyList.Type.CreatedBy ], searchEntry ) ) return true;
				if( IsSearchMatch( propList[ ProjectSys.ContentPropertyList.Type.Description ], searchEntry ) ) return true;
			}
			return false;
		}
		
		#region Searching Algorithm
		public static bool CheckMatch( string text, SearchEntry searchEntry )
		{
			// Regex entries match the whole lowered text; others use a substring test with the
			// already-lowered term, so "Cat" finds "Concatenate".
			if( searchEntry.IsRegex ) return searchEntry.SearchRegex.IsMatch( text.ToLower() );
		    return text.ToLower().Contains( searchEntry.SearchTerm );
		}

		public static bool CheckMultiword( string text, SearchEntry searchEntry)
		{
			if (searchEntry.IsRegex) return searchEntry.SearchRegex.IsMatch(text.ToLower());

			// Every space-separated word must appear somewhere, in any order: "red car" matches
			// "car, red". Double spaces produce empty pieces, which every string contains, so they
			// never cause a miss.
			string[] searchTerms = searchEntry.SearchTerm.Split(' ');
			
			string lowerText = text.ToLowerInvariant();
			for (int i = 0; i < searchTerms.Length; i++)
			{
				if( lowerText.Contains( searchTerms[ i ].Trim().ToLowerInvariant() ) == false ) return false;
			}
			
			return true;
		}

		/// <summary>
		/// Orders results: score 5 or above first, then ResultOrigin ascending, then ResultType
		/// ascending; within one type, higher score if UsesMatchScore, non-null BestString, then
		/// string.Compare. Example: scores 5 and 4.9 give -1 whatever the origins.
		/// </summary>
		public static int CompareResults( SearchResult result1, SearchResult result2 )
		{
			if( result1 == result2 ) return 0;
			
			//sort threshold items to top
			double score1 = result1.MatchScore;
			double score2 = result2.MatchScore;
			if( score1 >= 5 && score2 < 5 ) return -1;
			if( score1 < 5 && score2 >= 5 ) return +1;

			if (result1.ResultOrigin == result2.ResultOrigin)
			{
				if (result1.ResultType == result2.ResultType)
				{
					if (result1.UsesMatchScore)
					{
						if (result1.MatchScore > result2.MatchScore) return -1;
						else if (result1.MatchScore < result2.MatchScore) return 1;
					}
					
					if( result1.BestString != null && result2.BestString == null ) return -1;
					if( result1.BestString == null && result2.BestString != null ) return 1;
					
					int result = string.Compare( result1.BestString, result2.BestString );
					if( result != 0 ) return result;

					if( result1.ResultType == SearchResultType.Symbol && result2.ResultType == SearchResultType.Symbol )
					{}
				}
				else
				{
					if (result1.ResultType < result2.ResultType) return -1;
					if (result1.ResultType > result2.ResultType) return 1;
				}
			}
			else
			{
				if (result1.ResultOrigin < result2.ResultOrigin) return -1;
				if (result1.ResultOrigin > result2.ResultOrigin) return 1;
			}
			
			//Always return something other than 0, so that comparisions between
			//matching criteria don't remove duplicates from the List
			if( result1.GetHashCode() < result2.GetHashCode() )
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Expects text lowered and searchTerm lowered; literal strings only serve the tie-break.
		/// Example: text "cat", literal "Cat", term "ca", literal term "Ca": index 0, fast score 2
		/// + 2/3, matching 'C' adds 0.001, giving about 2.668.
		/// </summary>
		public static float ScoreText( string text, string literalText, string searchTerm, string literalSearchTerm )
		{
			int indexOf = text.IndexOf( searchTerm );
			if( indexOf < 0 ) return 0;

			float baseScore = ScoreTextFast( text, indexOf, searchTerm );		

			//the text is compared lower-cased, so a prefix match on the literal
			//first character breaks ties between case variants
			if( indexOf == 0 && searchTerm.Length > 0 && literalText[ 0 ] == literalSearchTerm[ 0 ] )
			{
				baseScore += 0.001f;
			}
			
			return baseScore;
		}

		/// <summary>
		/// Scores each space-separated word alone and keeps the best, not the sum. Example: "red
		/// car" against text "red car": "red" at 0, whole word, 4 + 3/7; "car" after a space, 3 +
		/// 3/7; result about 4.43.
		/// </summary>
		public static float ScoreMultiword( string text, string literalText, string searchTerm, string literalSearchTerm )
		{
			string[] searchTerms = searchTerm.Split( ' ' );
			
			float floatScores = 0f;
			for( int i = 0; i < searchTerms.Length; ++ i )
			{
				string lSearchTerm = searchTerms[ i ].Trim();
				string lowerSearchTerm = lSearchTerm.ToLowerInvariant();
				
				float localScore = ScoreText( text, literalText, lowerSearchTerm, lSearchTerm );
				if( localScore > floatScores )
				{
					floatScores = localScore;
				}
			}
			return floatScores;
		}
			
		//we're assuming that the text IS contained at index, so no validity checking is done here
		//this function assumes all inputs are lowercased
		public static float ScoreTextFast( string text, int index, string searchTerm )
		{
			// Tiers: a term under 3 characters scores 5 on an exact match, 2 plus length ratio as
			// a prefix, else the ratio; longer terms reach 4 or 3 plus ratio for whole words, and
			// a term equal to the text also reaches 5, the threshold CompareResults ranks first.
			if( searchTerm.Length < 3 )
			{
				//1 and 2 character search terms are only rewarded as prefix matches
				if( index == 0 )
				{
					if( searchTerm.Length == text.Length )
					{
						return 5f;
					}
					return 2f + ( (float)searchTerm.Length ) / text.Length;
				}
				return ( (float)searchTerm.Length ) / text.Length;
			}

			//matches starting at a word boundary score higher
			if( index == 0 || text[ index - 1 ] == ' ' )
			{
				// End of the word the match starts in; with no later space the word runs to the
				// end of the text.
				int spaceIndex = text.IndexOf( ' ', index + searchTerm.Length );
				if( spaceIndex < 0 )
				{
					spaceIndex = text.Length;
				}
				
				//whole word match
				if( ( index + searchTerm.Length ) == spaceIndex )
				{
					if( index == 0 ) return 4f + ( (float)searchTerm.Length ) / text.Length;
					return 3f + ( (float)searchTerm.Length ) / text.Length;
				}

				// Partial word-start match weighs coverage of the word at 0.8 and of the text at
				// 0.2. Example: "cat" in "catalog": spaceIndex 7, 2 + 0.8·3/7 + 0.2·3/7, about
				// 2.43.
				if( index == 0 ) return 2f + 0.8f * searchTerm.Length / ( spaceIndex - index ) + 0.2f * searchTerm.Length / text.Length;
				return 1f + 0.8f * searchTerm.Length / ( spaceIndex - index ) + 0.2f * searchTerm.Length / text.Length;
			}

			//fallthrough
			return ( (float)searchTerm.Length ) / text.Length;
		}
		#endregion
		#endregion
	}
	#endregion
}
