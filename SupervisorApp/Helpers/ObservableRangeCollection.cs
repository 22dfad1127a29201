using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace SupervisorApp.Helpers
{
	/// <summary>
	/// An ObservableCollection that inserts a run of items with one change notification.
	/// </summary>
	public class ObservableRangeCollection<T> : ObservableCollection<T>
	{
		public ObservableRangeCollection()
		{
		}

		public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
		{
		}

		public void InsertRange(int index, IEnumerable<T> collection)
		{
			CheckReentrancy();
			var items = collection.ToList();
			for (var i = 0; i < items.Count; i++)
			{
				Items.Insert(index + i, items[i]);
			}
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index));
		}
	}
}
