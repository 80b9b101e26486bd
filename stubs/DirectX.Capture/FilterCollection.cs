// Stand-in for DirectX.Capture's FilterCollection: the audio input devices found. See
// AudioCapture.cs.
using System.Collections;
using System.Collections.Generic;

namespace DirectX.Capture
{
	public class FilterCollection : IEnumerable
	{
		private readonly List<Filter> _filters;

		public FilterCollection(IEnumerable<Filter> filters)
		{
			_filters = new List<Filter>(filters);
		}

		public int Count
		{
			get { return _filters.Count; }
		}

		public Filter this[int index]
		{
			get { return _filters[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return _filters.GetEnumerator();
		}
	}
}
