using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// A binding list that supports sorting by a property.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _Sorted;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list) : base(list)
        {
        }

        /// <summary>
        /// Raises list changed notifications for an added item.
        /// </summary>
        /// <param name="index">The index of the added item.</param>
        public void TriggerItemAdded(int index)
        {
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        /// <summary>
        /// Raises a list changed notification for a deleted item.
        /// </summary>
        /// <param name="oldIndex">The index the item had.</param>
        public void TriggerItemDeleted(int oldIndex)
        {
            // Callers pass the index the item had before it was removed.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, oldIndex));
        }

        protected override bool SupportsSortingCore
        {
            get
            {
                // Lets a bound DataGridView sort by clicking column headers when a column's
                // SortMode is Automatic.
                return true;
            }
        }

        protected override bool IsSortedCore
        {
            get
            {
                return _Sorted;
            }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return _sortDirection;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return _sortProperty;
            }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Sorting works only when the backing Items is a List<T>; otherwise nothing is
            // reordered and IsSorted reports false.
            List<T> items = this.Items as List<T>;

            if (items != null)
            {
                PropertyComparer<T> comparer = new PropertyComparer<T>(prop, direction);
                // List<T>.Sort is not stable, so items with equal keys may change their relative
                // order.
                items.Sort(comparer);
                _Sorted = true;
                _sortProperty = prop;
                _sortDirection = direction;
                this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
            else
            {
                _Sorted = false;
            }
        }

        protected override void RemoveSortCore()
        {
            // Items are sorted in place and the original order is not kept, so removing a sort is
            // refused with NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
