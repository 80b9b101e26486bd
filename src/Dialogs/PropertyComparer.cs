using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace PelteMex.Dialogs
{
public class PropertyComparer<T> : IComparer<T>
{
    private PropertyDescriptor _property;
    private ListSortDirection _direction;

    public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
    {
        this._property = property;
        this._direction = direction;
    }

    #region IComparer<T> Members

    public int Compare(T xWord, T yWord)
    {
        // Get property values
        object xValue = GetPropertyValue(xWord, _property.Name);
        // The property is found by name on each item's runtime type, once per comparison.
        object yValue = GetPropertyValue(yWord, _property.Name);

        // Determine sort order
        if (_direction == ListSortDirection.Ascending)
        {
            return CompareAscending(xValue, yValue);
        }
        else
        {
            return CompareDescending(xValue, yValue);
        }
    }

    public bool Equals(T xWord, T yWord)
    {
        return xWord.Equals(yWord);
    }

    public int GetHashCode(T obj)
    {
        return obj.GetHashCode();
    }
    #endregion

    // Compare two property values of any type
    private int CompareAscending(object xValue, object yValue)
    {
        int result;

        // Null values sort before any non-null value
        if (xValue == null || yValue == null)
        {
            result = (xValue == null ? 0 : 1) - (yValue == null ? 0 : 1);
        }
        // If values implement IComparable
        else if (xValue is IComparable)
        {
            result = ((IComparable)xValue).CompareTo(yValue);
        }
        // If values don't implement IComparable but are equivalent
        else if (xValue.Equals(yValue))
        {
            result = 0;
        }
        // Values don't implement IComparable and are not equivalent, so compare as string values
        else
        {
            // String.CompareTo compares by the current culture.
            result = xValue.ToString().CompareTo(yValue.ToString());
        }

        // Return result
        return result;
    }

    private int CompareDescending(object xValue, object yValue)
    {
        // Return result adjusted for ascending or descending sort order ie
        // multiplied by 1 for ascending or -1 for descending
        return CompareAscending(xValue, yValue) * -1;
    }
    private object GetPropertyValue(T value, string property)
    {
        // Get property
        PropertyInfo propertyInfo = value.GetType().GetProperty(property);

        // Return value
        return propertyInfo.GetValue(value, null);
    }
}
}
