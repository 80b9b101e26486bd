/*
 * List wrapper whose Factory builds a SearchResultList. ListView returns that inner list cast, or
 * null if it is of another type.
 */
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.CoreDialogs
{
	public class WinSearchResultList : WinDvListView
	{	
		#region Properties
		public SearchResultList ListView
		{
			get
			{
				return _listView as SearchResultList;
			}
		}
		#endregion Properties		

		#region Protected Methods
		protected override DvListView Factory()
		{
			return new SearchResultList(this);
		}		
		#endregion
	}
}
