using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Xml;
using PelteMex.AseActionCommon;
using PelteMex.Interfaces;
using PelteMex.LWData;

namespace PelteMex.AseActions
{
	/// <summary>
	/// The actions the script editors offer, from the action store: listed whole, by name (with
	/// their overloads) and by category, each category under its group; plus the user's snippets
	/// and favourite actions, kept in the user folder. It is also the search provider for actions.
	/// </summary>
	public class AseActionManager : ISearchable
	{
		/// <summary>
		/// What an action search gives: only actions, or all it finds.
		/// </summary>
		public enum SubSearchType
		{
			All,
			Action
		}

		public const string ActionsFileName = "ScriptActions.xml";

		private List<AseAction> _actionList = new List<AseAction>();
		private Dictionary<string, List<AseActionGroup>> _categoryLists = new Dictionary<string, List<AseActionGroup>>();
		private Dictionary<string, List<string>> _categoryGroups = new Dictionary<string, List<string>>();
		private List<AseSnippet> _snippets = new List<AseSnippet>();

		public AseActionManager(IActionStore store, bool isPowerUser)
		{
			foreach (CategoryGroup group in Enum.GetValues(typeof(CategoryGroup)))
				_categoryGroups[DisplayName(group.ToString())] = new List<string>();

			Dictionary<string, AseActionGroup> groups = new Dictionary<string, AseActionGroup>(StringComparer.OrdinalIgnoreCase);
			store.EnumActions(delegate(string name, string description, string prototype, string uid, ActionCategory categories, ActionFlags flags, object tag)
			{
				AseAction action = new AseAction(name, description, prototype, uid, categories, flags, tag);
				_actionList.Add(action);
				AseActionGroup group;
				if (groups.TryGetValue(name, out group))
					group.Add(action);
				else
					groups[name] = group = new AseActionGroup(action);
				foreach (ActionCategory category in Enum.GetValues(typeof(ActionCategory)))
				{
					if (category == ActionCategory.None || (categories & category) == 0)
						continue;
					string categoryName = DisplayName(category.ToString());
					List<AseActionGroup> list;
					if (!_categoryLists.TryGetValue(categoryName, out list))
					{
						_categoryLists[categoryName] = list = new List<AseActionGroup>();
						_categoryGroups[DisplayName(GroupOf(category).ToString())].Add(categoryName);
					}
					if (!list.Contains(group))
						list.Add(group);
				}
			}, isPowerUser);
			foreach (List<string> categoryNames in _categoryGroups.Values)
				categoryNames.Sort(StringComparer.CurrentCultureIgnoreCase);

			ActionResultType = SubSearchType.All;
			LoadActions();
			SearchHelper.RegisterAvailableSearchProvider(new SearchProvider(this, SearchType.ActionItems, "Actions"));
		}

		public List<AseAction> ActionList { get { return _actionList; } }

		/// <summary>
		/// The action groups of each category, by the category's display name.
		/// </summary>
		public Dictionary<string, List<AseActionGroup>> CategoryLists { get { return _categoryLists; } }

		/// <summary>
		/// The category names of each category group, by the group's display name, in the order
		/// of CategoryGroup.
		/// </summary>
		public Dictionary<string, List<string>> CategoryGroups { get { return _categoryGroups; } }

		public List<AseSnippet> Snippets { get { return _snippets; } }

		public SubSearchType ActionResultType { get; set; }

		/// <summary>
		/// Where the favourites and snippets are kept: the user folder, or beside the program
		/// when there is none.
		/// </summary>
		public static string ActionsFilePath
		{
			get
			{
				string folder = LWDataManager.UserPath;
				if (string.IsNullOrEmpty(folder))
					folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				return Path.Combine(folder, ActionsFileName);
			}
		}

		/// <summary>
		/// Writes the favourite actions (by their UID) and the snippets.
		/// </summary>
		public void SaveActions()
		{
			string path = ActionsFilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
			using (XmlWriter writer = XmlWriter.Create(path, settings))
			{
				writer.WriteStartElement("actions");
				foreach (AseAction action in _actionList)
				{
					if (!action.IsFavorite)
						continue;
					writer.WriteStartElement("favorite");
					writer.WriteAttributeString("uid", action.UID);
					writer.WriteEndElement();
				}
				foreach (AseSnippet snippet in _snippets)
				{
					writer.WriteStartElement("snippet");
					writer.WriteAttributeString("name", snippet.Name ?? "");
					writer.WriteAttributeString("desc", snippet.Description ?? "");
					writer.WriteCData(snippet.Script ?? "");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads what SaveActions wrote; a missing or broken file leaves no favourites or
		/// snippets.
		/// </summary>
		private void LoadActions()
		{
			string path = ActionsFilePath;
			if (!File.Exists(path))
				return;
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(path);
			}
			catch (XmlException)
			{
				return;
			}
			HashSet<string> favorites = new HashSet<string>();
			foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
			{
				if (element.Name == "favorite")
					favorites.Add(element.GetAttribute("uid"));
				else if (element.Name == "snippet")
					_snippets.Add(new AseSnippet(element.GetAttribute("name"), element.GetAttribute("desc"), element.InnerText));
			}
			foreach (AseAction action in _actionList)
				action.IsFavorite = action.UID != null && favorites.Contains(action.UID);
		}

		private static CategoryGroup GroupOf(ActionCategory category)
		{
			FieldInfo field = typeof(ActionCategory).GetField(category.ToString());
			CategoryAttr attr = field == null ? null : (CategoryAttr)Attribute.GetCustomAttribute(field, typeof(CategoryAttr));
			return attr == null ? CategoryGroup.Programming : attr.Group;
		}

		/// <summary>
		/// "MessageWindow" as "Message Window".
		/// </summary>
		private static string DisplayName(string name)
		{
			StringBuilder sb = new StringBuilder(name.Length + 4);
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
					sb.Append(' ');
				sb.Append(name[i]);
			}
			return sb.ToString();
		}

		#region ISearchable

		public TagRefType GetTagRefType()
		{
			return TagRefType.ActionTag;
		}

		public object GetRootDirectory()
		{
			return null;
		}

		/// <summary>
		/// Actions whose name or description the search matches.
		/// </summary>
		public void GetMatches(List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			foreach (AseAction action in _actionList)
			{
				string name = action.Name.ToLower();
				bool nameMatch = IsSearchMatch(name, searchEntry);
				if (!nameMatch && (action.Description == null || !IsSearchMatch(action.Description.ToLower(), searchEntry)))
					continue;
				SearchResult result = new SearchResult(action, SearchResultType.Action);
				result.ResultOrigin = ResultOriginEnum.NameMatch;
				result.BestString = action.Name;
				result.MatchScore = nameMatch ? ScoreText(name, action.Name, searchEntry.SearchTerm, searchEntry.LiteralSearchTerm) : 0;
				SearchHelper.AddResult(resultList, result, false, CompareResults);
			}
		}

		public void GetDirectories(List<SearchResult> resultList, object startDir, bool getFiles, bool recurseFiles, Comparison<SearchResult> CompareResults)
		{
		}

		#endregion
	}
}
