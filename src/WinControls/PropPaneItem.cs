using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	//The PropPaneItem class describes the properties that we need to create for a given object
	//  this usually consists of a control from the PropPanePropDescriptorList (obj must implement
	//  PropPaneEditable
	// - or -
	//Is a generic property that we create ourselves (a generic property editor)
	//PropertyDescriptor is a descriptor class stolen from the AsstObjlib and wrapping the Inspectable attribute.
	//PropertyCollection is a container class used by each editor class which tracks every instance of the property
	//It also contains functionality for setting or reading the current value that is displayed by the editor.
	class PropPaneItem
	{
		//This number is the key to identify a generic property of unknown type - the type is stored within the properties.
		public const int GenericPropertyType = int.MinValue;
		//The super-set of all properties across all PropertyPaneEditable objects
		public PropertyCollection Properties;
		//The unique identifier (list key) that was used to index the actual set of properties, or GenericPropertyType for a
		//  generic property.
		public int PropertyType;
		//The Property Descriptor that describes and gives editor information about the set of properties.
		public PropertyDescriptor PropertyDescriptor;

		//the editor control that's used to display the property value.  Once created by CreateControl the control remains active
		//  for the duration of the session.  Set all unused editors to non-visible as we switch between ListItems.
		public IPropertyPaneEditor Editor;
		/// <summary>
		/// The control returned by Attach; its Tag points back to this item so controls can be
		/// sorted with Compare.
		/// </summary>
		public Control Control;

		/// <summary>
		/// Set once an instance whose owner type differs from the first one is added; the first
		/// instance never sets it.
		/// </summary>
		public bool IsMultipleTypes;

		//Utility routine that determines whether we've create a generic editor or not.
		public bool IsGeneric { get { return (PropertyType == GenericPropertyType); } }

		//it is possible that as widely different types are added to one instance of PropPaneItem that we need to generate
		//  custom code to handle the mixed search - an example is when we are trying to display one editor for all the picturetiles
		//  that have mixed Labels and SemanticLabels - the newer PropPanePropDescriptorList implementation is a superset of both
		//  types and will select the LabelPropDescriptionList containing the Label property and the SemanticLabelPropDescriptorList
		//  containing the SemanticLabel property.  Since it will iterate over both Lists it will create one PropPaneItem but it will
		//  need to access Text from some and HTML from others.
		private Type _ownerType;

		/// <summary>
		/// The first owner fixes the owner type that later AddInstance calls are compared against.
		/// </summary>
		public PropPaneItem(object owner, Type ownerType, PropertyInfo propInfo, int propertyType, PropertyDescriptor propDesc, object tag)
		{
			//If we've added a Tag Object to the Parent - we have to make a new propcollection for each property
			//  that we hold onto so that we can pass along the helpful information.
			Properties = new PropertyCollection();
			Properties.Tag = tag;
			PropertyType = propertyType;
			this.PropertyDescriptor = propDesc;
                        _ownerType = ownerType;
			IsMultipleTypes = false;
			// Properties is empty here, so this first add also fixes Properties.Type and
			// Properties.Name.
			AddInstance(owner, ownerType, propInfo, propDesc);
		}

		//Add an instance of PropertyInfo to our current collection - this draws from different instances of the same object
		public void AddInstance(object owner, Type ownerType, PropertyInfo propInfo, PropertyDescriptor propDesc)
		{
			if (ownerType != _ownerType)
			{
				IsMultipleTypes = true;
                        }
			// Instances are filed under the descriptor's SubEditorId, so one item can feed several
			// sub-editors of one editor.
			Properties.Add(owner, propInfo, propDesc.SubEditorId);
		}

		//Update an instance of an editor-can be used to both set or -other overloads allow refreshing-
		public void SetValue(int subEditorId, object value)
		{
			//important to pass false flag here to avoid endless recursion as ListEditor used to simply run through PropPaneItems
			//  looking for setControl values and setting them
			Properties.SetValue(subEditorId, value);
		}

		//Create an editor instance that displays the Properties described by this list
		public void CreateControl()
		{
			// Items without a descriptor get no editor, and Editor and Control stay null.
			if (PropertyDescriptor == null)
				return;

			//Grab the constructor & create our instance of the editor...
			if (!Common.ImplementsInterface(PropertyDescriptor.EditorType, typeof(IPropertyPaneEditor)))
				return;


                    // The editor type needs a public parameterless constructor; without one info
                    // is null and Invoke throws a NullReferenceException.
                    ConstructorInfo info = PropertyDescriptor.EditorType.GetConstructor(Type.EmptyTypes);
                    object tmpObj = null;
                    try
                    {
                        tmpObj = info.Invoke(new object[] { });
                    }
                    catch (TargetInvocationException e)
                    {
                        // New call to "Invoke" causes compounding wraps of calling functions, we only really care about the internal exception anyway so
                        // for the purpose of this codepath let's just grab that.
                        if (e.InnerException != null)
                        {
                            // Copies the inner stack trace into a private field of Exception so
                            // the rethrown exception still shows where the editor constructor
                            // failed. This depends on a private field name of the .NET Framework
                            // Exception class.
                            typeof(Exception).GetField("_remoteStackTraceString", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(e.InnerException, e.InnerException.StackTrace + Environment.NewLine);
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw(); // Rethrow to preserve stack details
                        }

                        // Reached only when there is no inner exception, so the wrapper itself is
                        // rethrown.
                        throw;
                    }
			// Never null here, since the type was checked against IPropertyPaneEditor above.
			var editor = tmpObj as IPropertyPaneEditor;

			//Attach to the PropertyCollection that's been build for the current property
			Control ctrl = editor.Attach( Properties, PropertyDescriptor.DisplayName);

			Editor = editor;
			Control = ctrl;
			ctrl.Tag = this; //for sorting purposes
		}

		//Sort comparer used to organize Items into like groups   This should sort in a reasonable way - that is, it
		//  should be a sort function that we might actually like to use or understand..
		public static int Compare(PropPaneItem item1, PropPaneItem item2)
		{
			// Nulls sort before any item.
			if (item1 == null) {
				if (item2 == null) {
					return 0;
				} else {
					return -1;
				}
			}
			else if (item2 == null) {
				return 1;
			}

			int result = PropertyDescriptor.Compare(item1.PropertyDescriptor, item2.PropertyDescriptor);
			if (result == 0)
			{
				//fallback to sorting using property name - as property names are unique per type we 
				//  shouldn't ever fall to this if we are sorting things created from the same, unique set of editors
				result = String.Compare(item1.Properties.Name, item2.Properties.Name);
			}

			return result;
		}
	}

	//This class holds a set of PropPaneItem objects- references to objects that are represented by the lists
	//  in the current PropertyPane.
	class PropPaneItemList : List<PropPaneItem>
	{
		//The generics class keeps track of the types of generic properties that we've created and provides 
		//  a unique identifier for each type.
		internal class GenericCounts
		{	//q: Is this a robust way to ensure the rank of editor when displayed by the sort routine and not permit interleaving of editors of
		    //    different types?  We use large gaps - a potential for overflow is increased but if the same type of generics are a problem -
		    //    say 8 million textboxes are created which we can't display anyway- the list would be huge and perhaps less of a problem than
		    //    having editors with the same rank appear interwoven.
			enum OrderedGenerics
			{
				/// <summary>
				/// Declaration order sets each generic family's starting rank, so text editors sort
				/// before numbers, then yes/no, then lists, then the rest.
				/// </summary>
				Text,
				Value,
				Bool,
				Enum,
				Unknown
			}

			public int Text;
			public int Value;
			public int Bool;
			public int Enum;
			public int Unknown;
			
			int [] _startCounts;
			public GenericCounts()
			{
				Array generics = System.Enum.GetValues(typeof(OrderedGenerics));
				_startCounts = new int[generics.Length];

				// With 5 families, each one gets a band of int.MaxValue / 5 = 429496729 ranks:
				// Text starts at 0, Value at 429496729, Bool at 858993458, and so on.
				int genInc = int.MaxValue / generics.Length;

				for (int i = 0; i < generics.Length; ++i)
				{
					OrderedGenerics gen = (OrderedGenerics)generics.GetValue(i);
					int startVal = genInc * i;
					// This relies on the enum values being 0..4, matching their index in
					// GetValues.
					_startCounts[(int)gen] = startVal;
				}

				ClearCounts();
			}

			public void ClearCounts()
			{
				// The fixed indexes here must follow the OrderedGenerics order.
				Text = _startCounts[0];
				Value = _startCounts[1];
				Bool = _startCounts[2];
				Enum = _startCounts[3];
				Unknown = _startCounts[4];
			}
		
			// Used to create new instances of generic controls.
			public int IncrementCount(Type type)
			{
				// Every type falls into some branch, so -1 is never returned.
				int val = -1;
				if (type == typeof(string))
					val = ++Text;
				else if (type == typeof(bool))
					val = ++Bool;
				else if (type == typeof(int))
					val = ++Value;
				else if (type == typeof(float))
					val = ++Value;
				else if (type.IsEnum)
					val = ++Enum;
				else
					val = ++Unknown;

				return val;
			}

			//Used when iterating thru editors - we might need these values in the future
			public int CurrentCount(Type type)
			{
				if (type == typeof(string))
					return Text;
				else if (type == typeof(bool))
					return Bool;
				else if (type == typeof(int))
					return Value;
				else if (type == typeof(float))
					return Value;
				else if (type.IsEnum)
					return Enum;
				else
					return Unknown;
			}
		}

		GenericCounts generics;

		public PropPaneItemList()
		{
			generics = new GenericCounts();
		}

		/// <summary>
		/// Hides List.Clear so the rank counters restart with the list; a call through a
		/// List&lt;PropPaneItem&gt; reference skips the reset.
		/// </summary>
		public new void Clear()
		{
			generics.ClearCounts();
			base.Clear();
		}

		public bool Add(object owner, Dictionary<int, PropertyDescriptor> descriptorList, object tag)
		{
			if (owner == null)
				return false;

			// An owner that does not implement IPropertyPaneEditable makes the other overload
			// return false.
			return Add(owner, owner as IPropertyPaneEditable, owner.GetType(), descriptorList, tag);
		}

		//Add a set of Properties (from the IPropertyPaneEditable interface) to the current collection -we'll describe the properties and
		//  create a PropPaneItem which we'll use to create and update our editor later.

		//For an example where we are optimizing out 1 to many properties, see the comment for HasHTMLProperty in PropertyListEditor.cs
		public bool Add(object owner, IPropertyPaneEditable editable, Type ownerType, Dictionary<int, PropertyDescriptor> descriptorList, object tag)
		{
			if ((owner == null) || (editable == null))
				return false;

			bool result = false;
			//Process an entire set of properties which describe multiple settable items in the property list
			IEnumerator propListEnumerator = editable.GetPropertyEnumerator();
			if (propListEnumerator == null)
				return false;

			while (propListEnumerator.MoveNext())
			{
				// The enumerator must yield PropertyPaneProperty objects; any other type throws an
				// InvalidCastException.
				PropertyPaneProperty property = (PropertyPaneProperty)propListEnumerator.Current;
				System.Reflection.PropertyInfo propInfo = ownerType.GetProperty(property.Name);
				// Listed names that are not public properties of ownerType are skipped without
				// notice.
				if (propInfo != null)
				{
					PropertyDescriptor propDesc;
					if (descriptorList.TryGetValue(property.Type, out propDesc) == true)
					{
						result |= Add(owner, ownerType, propInfo, property.Type, propDesc, tag);
					}
					else
					{
						result |= AddGeneric(owner, ownerType, propInfo, tag);
					}
				}
			}
			// True if at least one property was added to an existing or new item.
			return result;
		}

		//Add a single property by verifying the item we're adding doesn't already exist and adding it in the right place
		//  in the list if it doesn't
		private bool Add(object owner, Type ownerType, PropertyInfo propInfo, int propType, PropertyDescriptor propDesc, object tag)
		{
			if ((owner == null) || (propInfo == null))
				return false;

			// A non-negative parent type groups related sub-properties, such as font size and
			// bold, under one item keyed by the parent.
			if (propDesc.ParentPropertyType >= 0)
			{
				//Special case for fonts - by using the parent type to create our dictionary we find the size, font
				//  bold, itallic types.
				propType = propDesc.ParentPropertyType;
			}

			for (int i = 0; i < Count; ++i)
			{
				PropPaneItem item = this[i];
				if (item.IsGeneric == false)
				{
					// Non-generic items merge only by property type, whatever their names, so all
					// selected objects share one editor per type.
					if (propType == item.PropertyType)
					{
						item.AddInstance(owner, ownerType, propInfo, propDesc);
						return true;
					}
				}
			}
			
			// New items are appended unsorted; ordering is left to Compare.
			Add(new PropPaneItem(owner, ownerType, propInfo, propType, propDesc, tag));
            return true;
		}

		//Routine to handle properties that we don't have a good editor for - these don't show up
		//  in the Inspectable record of objects so we'll "create" editor properties for these types.
		private bool AddGeneric(object owner, Type ownerType, PropertyInfo propInfo, object tag)
		{
			if ((owner == null) || (propInfo == null))
				return false;

			Type propType = propInfo.PropertyType;
			String propName = propInfo.Name;

			for (int i = 0; i < Count; ++i)
			{
				PropPaneItem item = this[i];
				
				//ensure that we generate unique descriptors for generic types by comparing the Type
				if (item.IsGeneric && (propType == item.Properties.Type) && (propName == item.Properties.Name))
				{
					// Reuses the existing item's SubGroup so the merged descriptor keeps the same
					// rank.
					item.AddInstance(owner, ownerType, propInfo, CreateGenericDescriptor(propType, propName, item.PropertyDescriptor.SubGroup));
					return true;
				}
			}

			//make a unique index for this generic property which won't conflict with others of the same type
			int typeIndex = generics.IncrementCount(propType);
			Add(new PropPaneItem(owner, ownerType, propInfo, PropPaneItem.GenericPropertyType, CreateGenericDescriptor(propType, propName, typeIndex), tag));
            return true;
		}

		//A generic descriptor is one which allows us to expose a property of an arbitrary type to the inspectable property record
		//  of the propertypane.
		private PropertyDescriptor CreateGenericDescriptor(Type type, string name, int subGroupId)
		{
			Type editorType = null;
			if (type == typeof(string))
				editorType = typeof(GenericTextPropertyEditor);
			else if (type == typeof(bool))
				editorType = typeof(GenericBoolPropertyEditor);
			else if (type == typeof(int))
				editorType = typeof(GenericIntPropertyEditor);
			else if (type == typeof(float))
				editorType = typeof(GenericFloatPropertyEditor);
			else if (type.IsEnum)
				editorType = typeof(GenericEnumPropertyEditor);
			else
				editorType = typeof(GenericUnknownPropertyEditor);

			// Group int.MaxValue places every generic descriptor after the described groups,
			// ranked by subGroupId. ParentPropertyType -1 keeps them from being regrouped, and
			// SubEditorId 0 puts them in the default list.
			return new PropertyDescriptor(int.MaxValue, subGroupId, 0, TextConverter.DeCamelCase(name), editorType, -1, 0, PropertyConstraint.None);
		}
	}
}
