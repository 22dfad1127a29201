using System;
using Xamarin.Forms;

namespace SupervisorApp.CustomViews
{
     //Custom Collection View addition, to support ItemAppearing Event 

    public class EnhancedCollectionView : CollectionView
    {
        /// <summary>
        /// Raised only through RaiseAppeared, and its item is always null; handlers get the index
        /// alone.
        /// </summary>
        public event EventHandler<ItemVisibilityEventArgs> ItemAppeared;
        public event Action ViewCellSizeChangedEvent;

        /// <summary>
        /// called from each page individually to force update the cell's containers.
        /// </summary>
        public void ForceNativeTableUpdate()
        {
            ViewCellSizeChangedEvent?.Invoke();
        }

        public void RaiseAppeared(int index)
        {
            ItemAppeared?.Invoke(this, new ItemVisibilityEventArgs(null, index));
        }
    }
}
