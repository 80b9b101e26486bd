/*
 * Keeps a most-recent-first list of full file paths, capped at a maximum count. Storage is
 * delegated to subclasses through LoadItems and SaveItems. Load and Save drop empty paths and
 * files that no longer exist. Add moves an existing path to the front or inserts a new one there,
 * and Add, Remove and Clear write through Save only when asked.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PelteMex.Core
{
    public abstract class RecentFileList : System.Collections.IEnumerable
    {
        //======================================================================
        protected List<string> _recentList;
        /// <summary>
        /// At least 1, enforced by both the constructor and the MaxRecents setter.
        /// </summary>
        protected int _maxRecents;

        //======================================================================
        private RecentFileList() { }

        //======================================================================
        public RecentFileList(int maxItems)
        {
            // A non-positive maximum is raised to 1 rather than rejected.
            if (maxItems <= 0)
                maxItems = 1;
            _maxRecents = maxItems;
            _recentList = new List<string>();
        }

        //======================================================================
        public void Load() 
        {
            // Clears without saving so the stored list is not overwritten before it is read.
            Clear(false);
            string[] items = LoadItems();
            if (items == null || items.Length == 0)
                return;
            foreach (string path in items)
            {
                if (string.IsNullOrEmpty(path)) continue;
                if (!File.Exists(path)) continue;
                // This duplicate check is case-sensitive, unlike the case-insensitive lookups in
                // Add and Remove. Load does not trim the list to the maximum.
                if (!_recentList.Contains(path))
                    _recentList.Add(path);
            }
        }

        //======================================================================
        public void Save() 
        {
            List<string> toSave = new List<string>();
            for (int i = 0; i < _recentList.Count; i++)
            {
                if (string.IsNullOrEmpty(_recentList[i])) continue;
                if (!File.Exists(_recentList[i])) continue;
                toSave.Add(_recentList[i]);
            }
            SaveItems(toSave.ToArray());
        }

        //======================================================================
        public void Add(string path, bool save)
        {
            // turn the path into a full path just so we know what and where
            //  we are dealing with.
            path = Path.GetFullPath(path);

            // check to see if it alread exists
            int idx = -1;
            int sz = 0;
            // Paths are compared case-insensitively. With no break, the last matching index wins.
            for( int i = 0; _recentList != null && i < _recentList.Count; ++i )
            {
                if( String.IsNullOrEmpty( _recentList[i] ) ) continue;
                ++sz;
                if( String.Compare( _recentList[i], path, true ) == 0 )
                    idx = i;
            }
            // An existing path is only reordered, so the count cannot grow here.
            if( idx != -1 )
            {
                // this is the most recent again, so move to it to the front
                MoveToFront(idx);
                if( save ) Save();

                return;
            }

            // Starting from a full list of 4 with a maximum of 4, inserting makes 5 entries.
            // Removing index 4 then drops the oldest one.
            _recentList.Insert(0, path);

            // if we are over maxRecent size, delete the oldest (last) one
            if( _recentList.Count > _maxRecents )
                _recentList.RemoveAt(_maxRecents);

            if (save) Save();
        }

        //======================================================================
        public int MaxRecents
        {
            get { return _maxRecents; }
            // Lowering the maximum trims the oldest entries from the end immediately.
            set
            {
                if (value < 1)
                    value = 1;
                _maxRecents = value;

                while (_recentList.Count > _maxRecents)
                    _recentList.RemoveAt(_recentList.Count - 1);
            }
        }

        //======================================================================
        public void Remove(string path, bool save)
        {
            // Only the first case-insensitive match is removed.
            for (int i = 0; i < _recentList.Count; i++)
            {
                if (string.Compare(_recentList[i], path, true) == 0)
                {
                    _recentList.RemoveAt(i);
                    break;
                }
            }

            if (save) Save();
        }

        //======================================================================
        public void Clear(bool save)
        {
            _recentList.Clear();
            if (save) Save();
        }

        //======================================================================
        public int Count { get { return _recentList.Count; } }
        //======================================================================
        public string this[int index] { get { return _recentList[index]; } }

        //======================================================================
        protected virtual string[] LoadItems() { return null; }
        //======================================================================
        protected virtual void SaveItems(string[] items) { }

        //======================================================================
        private void MoveToFront(string path)
        {
            // Finds the first non-empty, case-insensitive match and moves it. An unknown path is
            // ignored.
            int idx = -1;
            for (int i = 0; i < _recentList.Count; i++)
            {
                if (string.IsNullOrEmpty(_recentList[i])) continue;
                if (String.Compare(_recentList[i], path, true) == 0)
                {
                    idx = i;
                    break;
                }
            }
            if (idx == -1)
                return;
            MoveToFront(idx);
        }

        //======================================================================
        private void MoveToFront(int idx)
        {
            // Builds a new list with the chosen entry first and the others in their old order,
            // dropping empty entries. For example, [a, b, c] with idx 2 becomes [c, a, b]. The
            // field then points to the new list.
            if (idx < 0 || idx >= _recentList.Count || String.IsNullOrEmpty(_recentList[idx]))
                return;

            List<string> tmp = new List<string>();
            tmp.Add(_recentList[idx]);
            for (int i = 0; i < _recentList.Count; i++)
            {
                if (i == idx) continue;
                if (string.IsNullOrEmpty(_recentList[i])) continue;
                tmp.Add(_recentList[i]);
            }

            _recentList = tmp;
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _recentList.GetEnumerator();
        }

        #endregion
    }
}
