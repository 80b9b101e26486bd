using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	//The PropertyPaneProperty is a property descriptor stolen from the AsstObjlib and wrapping the Inspectable attribute.
	public class PropertyPaneProperty
	{
		public string Name;
		/// <summary>
		/// Key into the descriptor dictionary; a type with no entry gets a generic editor.
		/// </summary>
		public int Type;
		public PropertyPaneProperty(string name, int type)
		{
			Name = name;
			Type = type;
		}

		public PropertyPaneProperty(string name) : this(name, -1)
		{
		}
	}

	//An instance of PropertyInstance refers to a propertyinfo reference from an instance of a particular object
	//  so to set a property we get to pass along the reference to the object an call the propertyinfo's setvalue routine.
	//  Similar for GetValue - we wrap up the pairing to ensure that they are paired and allow a stateless logic between
	//  the different editors.
	public class PropertyInstance
	{
		private object _owner;
		private PropertyInfo PropertyInfo;

		public object Owner
		{
			get { return _owner; }
		}

		public PropertyInstance(object owner, PropertyInfo propInfo)
		{
			_owner = owner;
			PropertyInfo = propInfo;
		}

		public void SetValue(object value)
		{
			// Writes through reflection; a read-only property or a value of the wrong type throws
			// here.
			PropertyInfo.SetValue(_owner, value, null);
		}

		public object GetValue()
		{
			return PropertyInfo.GetValue(_owner, null);
		}
	}

	//A PropertyInstanceList is just a collection of PropertyInstance Objects
	//  Each PropertyInstanceList refers to a set of PropertyInstance objects - say all the Values of N PictureTiles
	//  or something else...
	public class PropertyInstanceList : List<PropertyInstance>
    {
		private PropertyInstanceList()
		{ }

		public int SubEditorId
		{
			get { return _subEditorId; }
		}
		private int _subEditorId;

		public PropertyInstanceList(int subEditorId)
		{
			_subEditorId = subEditorId;
		}

		public object CurrentValue
		{ 
			get {return _currentValue;} 
		}
		private object _currentValue;

		public new void Add(object owner, PropertyInfo propInfo)
		{
			if ((owner == null) || (propInfo == null))
				return;

            PropertyInstance pi = new PropertyInstance(owner, propInfo);
            object value = pi.GetValue();
			// The first instance fixes the shown value; a later unequal value clears it to null,
			// meaning mixed.
			if (Count <= 0) {
				_currentValue = value;
			} else {
				// A null value never clears the shared value, so null and "x" still show "x".
				if (_currentValue != null && value != null)
				{
					if(value.Equals(_currentValue) == false)
						_currentValue = null;
				}
			}
            base.Add(pi);
		}

		public void SetValue(object value)
		{
			SetValue(value, false); //by default we don't reget the values
		}

		//among older PropertyEditors there was a tendency to rely on the fact that the object would always be updated with the 
		//  last value that was set and then used.   The getting of the value was redundant and could be a disparity in rounding
		//  so the getvalue back resulted in different results then was expected.  In other cases the SelectedIndexChanged type
		//  events would fire multiple times on the same value - old systems relied on the old value to determine if a change had
		//  really been made or not.  For instance in displaying common elipses based on multiple values the widget changes between
		//  two different states causing selected index changed events to fire repeatedly.

		//It is up to the widget to determine actually whether the set should take place - FontBox does this by reading an incremental update flag
		//  and doing the set on focus on multiple selections...
		public void SetValue(object value, bool reGetValue)
		{
			foreach (PropertyInstance pi in this)
			{
				pi.SetValue(value);
			}

			// With reGetValue, the shown value is read back from the first instance, so it shows
			// what the setter stored, such as a rounded number.
			if ((Count > 0) & reGetValue) {
				_currentValue = this[0].GetValue();
			} else {
				_currentValue = value;
			}
 		}

		//Refresh values for editors refreshes values (for instance picturetilewidth after a resize since that isn't returned
		//  from sethandle, the listeditor's refreshvaluerecursive is keying off this
		public void RefreshValue()
		{
			if (Count <= 0) {
				_currentValue = null;
				return;
			}

			_currentValue = this[0].GetValue();
			// Stops at the first difference; nulls are skipped, as in Add.
			for (int i = 1; i < Count; ++i) 
			{
				object propCurVal = this[i].GetValue();
				if (_currentValue != null && propCurVal != null)
				{
					if(propCurVal.Equals(_currentValue) == false)
					{
						_currentValue = null;
						break;
					}
				}
			}
		}
    }

	//A PropertyCollection is a dictionary of PropertyInstanceLists
	public class PropertyCollection : Dictionary<int, PropertyInstanceList>
	{
		public PropertyInstanceList Default
		{
			get
			{
				// Prefers sub-editor 0; otherwise takes whichever list the dictionary enumerates
				// first.
				if (Count > 0) {
					PropertyInstanceList list;
					if (TryGetValue(0, out list) == true)
					{
						return list;
					} else {
						foreach (KeyValuePair<int, PropertyInstanceList> pair in this)
						{
							return pair.Value;
						}
					}
				}
				return null;
			}
		}

		public void Add(object owner, PropertyInfo propInfo, int subEditorId)
		{
			if ((owner == null) || (propInfo == null))
				return;

			// Type and Name come from the first property only and are never updated after that.
			if (Count <= 0) {
				Type = propInfo.PropertyType;
				Name = propInfo.Name;
			}

			PropertyInstanceList list;
			bool newList = false;
			if (TryGetValue(subEditorId, out list) == false)
			{
				list = new PropertyInstanceList(subEditorId);
				newList = true;
			}

			list.Add(owner, propInfo);
			// A list is stored only after its first add, and lists with a null owner or propInfo
			// are never stored.
			if (newList)
				this[subEditorId] = list;

		}

		public object CurrentValue(int subEditorId)
		{
			PropertyInstanceList list;
			if (TryGetValue(subEditorId, out list) == true) {
				return list.CurrentValue;
			}
			// A missing sub-editor reads as null, the same as mixed values.
			return null;
		}
		public void SetValue(int subEditorId, object value)
		{
			SetValue(subEditorId, value, false);
		}
		public void SetValue(int subEditorId, object value, bool reGetValue)
		{
			PropertyInstanceList list;
			// A missing sub-editor is ignored without any error.
			if (TryGetValue(subEditorId, out list) == true)
				list.SetValue(value, reGetValue);
		}

		//Used by picturetile editing - when the size changes - not sure if this is still used.
		public void RefreshValue()
		{
			foreach (KeyValuePair<int, PropertyInstanceList> pair in this)
			{
				pair.Value.RefreshValue();
			}
		}

		public void RefreshValue(int subEditorId)
		{
			PropertyInstanceList list;
			if (TryGetValue(subEditorId, out list) == true)
				list.RefreshValue();
		}

		//Result type of the Set - I suppose this is used by comboboxes etc type editors so they can see if they have a valid
		//  list type array to draw with...
		public Type Type;

		//Name of the propinfo being set - not sure if this is used...?
		public string Name;

		//Generally this is used by the Editor to reference something that's common to the entire set - example -
		//  the Various controlproperties tab Editor - sets this tag to the owning ControlPropertyItem since all of the
		//  editors on the tab are referencing the ControlPropertyItem of the owning TargetBuilderControl but 
		//  through different editors - generally the editors would only have a reference to the pieces of the 
		//  object that they are interfaces too, but using this tag we can still reference properties of the owner
		//
		//The tag comes from what is passed into the PropDescribed class.
		public object Tag;
    }
}
