using System;
using System.Collections.Generic;

namespace Charity
{
	public partial class Lexeme : IComparable<Lexeme>
	{
		#region Public Methods

		/// <summary>
		/// Creates a Lexeme with the given ID
		/// </summary>
		/// <param name="id">ID of lexeme</param>
		public Lexeme(int id)
		{
			_id = id;
		}

		public void AddPluginLink(string name, string value, int id)
		{
			// The links array is rebuilt rather than grown in place, so a reader holding the old
			// array never sees it change; a null array counts as an empty list.
			var links = _pluginLinks != null ? new List<PluginLink>(_pluginLinks) : new List<PluginLink>();

			links.Add(new PluginLink(name, value, id));

			_pluginLinks = links.ToArray();
		}

		public bool RemovePluginLink(PluginLink link)
		{
			// A null array means no links, and removing from it reports false.
			if (_pluginLinks == null || _pluginLinks.Length == 0)	return false;

			var links = new List<PluginLink>(_pluginLinks);

			if (links.Remove(link) == false)	return false;

			// An emptied array is set back to null rather than kept at length zero, so callers can
			// keep testing for null.
			if (links.Count == 0)	_pluginLinks = null;
			else			_pluginLinks = links.ToArray();

			return true;
		}

		public PluginLink GetPluginLinkByName(string name)
		{
			if (_pluginLinks == null || _pluginLinks.Length == 0)	return null;

			foreach (PluginLink pluginLink in _pluginLinks)
			{
				// The name must match exactly, with case; the first link with that name wins when
				// there are duplicates.
				if (string.Equals(pluginLink.Name, name))	return pluginLink;
			}

			return null;
		}

		/// <summary>
		/// Adds the given sense uniquely to the list of senses on the lexeme
		/// </summary>
		/// <param name="sense">sense to be added</param>
		/// <param name="ensureReciprocity">also ensure that the sense has a link to the lexeme</param>
		public void AddSense(Sense sense, bool ensureReciprocity)
		{
			int senseCount = SenseCount;
			int newIndex = senseCount;

			if (senseCount == 0)
			{
				Senses = new[] { sense };
			}
			else
			{
				// The binary search uses the same reverse comparer that the sort below uses, so
				// the senses must always stay in that order; a duplicate returns before the
				// reciprocal link is added.
				if (Array.BinarySearch(Senses, sense, new ReverseComparer<Sense>()) >= 0) return;

				Array.Resize(ref _senses, newIndex + 1);

				_senses[newIndex] = sense;

				// The new sense is appended and the whole array re-sorted, so an insert costs a
				// full sort.
				Array.Sort(_senses, new ReverseComparer<Sense>());
			}

			if (ensureReciprocity) sense.AddLexeme(this, false);
		}

		/// <summary>
		/// Removes the given sense from the list of senses on the lexeme
		/// </summary>
		/// <param name="sense">sense to be removed</param>
		public void RemoveSense(Sense sense)
		{
			int i, newIndex;

			// With exactly one sense whose ID matches, the array is cleared and the sense is told
			// to drop this lexeme.
			if (SenseCount == 1 && _senses[0].ID == sense.ID)
			{
				_senses = null;

				sense.RemoveLexeme(this);

				return;
			}

			for (i = 0, newIndex = 0; i < _senses.Length; i++)
			{
				if (_senses[i].ID != sense.ID)
				{
					_senses[newIndex] = _senses[i];

					newIndex++;

					continue;
				}

				// Each sense with a matching ID is dropped from the array and told to drop this
				// lexeme.
				sense.RemoveLexeme(this);
			}

			if (newIndex == 0)
			{
				_senses = null;

				return;
			}

			Array.Resize(ref _senses, newIndex);

			// The remaining senses keep the reverse order that AddSense searches on.
			Array.Sort(_senses, new ReverseComparer<Sense>());
		}

		/// <summary>
		/// Compares lexemes by unique ID
		/// </summary>
		/// <param name="lexeme">the lexeme to be compared</param>
		/// <returns>comparison</returns>
		public int CompareTo(Lexeme lexeme)
		{
			// LexemeBoss relies on this ID order for its BinarySearch lookups in LexemeList.
			return ID.CompareTo(lexeme.ID);
		}

		#endregion
	}
}
