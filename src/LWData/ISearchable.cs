using System;
using System.Collections.Generic;
using System.Windows;

namespace PelteMex.LWData
{
    // Generic interface for something that is searchable, that is, it can be added
    // to a results list based on some text match and can itself return a list of 
    // matches based upon search terms.
    public interface ISearchable
    {
        // Returns the associated tag type.
        TagRefType GetTagRefType();

        // Returns the top-level element in the hierarchy.
        object GetRootDirectory();

        // The concrete object is added to the result list based on a match evaluation.
        void GetMatches(List<SearchResult> resultList, SearchEntry searchEntry,
					IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText,
					Comparison<SearchResult> CompareResults);

        // Traverses the browsing hierarchy. The concrete object determines which folders
        // and which files are added to the result list.
        void GetDirectories(List<SearchResult> resultList, object startDir, bool getFiles,
                bool recurseFiles, Comparison<SearchResult> CompareResults);
    }
}
