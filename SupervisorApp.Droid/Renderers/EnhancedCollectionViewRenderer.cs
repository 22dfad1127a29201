/*
 * Reports to the shared EnhancedCollectionView, by item position, each row view that the Android
 * list adds as a child. OnElementChanged keeps a typed reference to the element and attaches the
 * ChildViewAdded handler. The handler maps the added view to its item position and calls
 * RaiseAppeared on that element.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using SupervisorApp.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SupervisorApp.Droid.Renderers;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

[assembly: ExportRenderer(typeof(EnhancedCollectionView), typeof(EnhancedCollectionViewRenderer))]
namespace SupervisorApp.Droid.Renderers
{
    public class EnhancedCollectionViewRenderer : CollectionViewRenderer
    {
        private readonly Context _context;
        /// <summary>
        /// Set only when the new element is an EnhancedCollectionView; the ChildViewAdded handler
        /// reads it.
        /// </summary>
        private EnhancedCollectionView _enhancedCollectionView;

        public EnhancedCollectionViewRenderer(Context context) : base(context)
            => _context = context;

        protected override void OnElementChanged(ElementChangedEventArgs<ItemsView> elementChangedEvent)
        {
            base.OnElementChanged(elementChangedEvent);

            if (elementChangedEvent.NewElement is EnhancedCollectionView collectionView)
            {
                _enhancedCollectionView = collectionView;
            }

            // Taken off before it is added, so repeated element changes keep one handler and raise
            // each appearance once.
            ChildViewAdded -= enhancedCollectionViewRenderer_ChildViewAdded;
            ChildViewAdded += enhancedCollectionViewRenderer_ChildViewAdded;
        }

        void enhancedCollectionViewRenderer_ChildViewAdded(object sender, Android.Views.ViewGroup.ChildViewAddedEventArgs e)
        {
            // The added child's view holder gives AdapterPosition, the index of the bound item,
            // which is what the element receives.
            _enhancedCollectionView.RaiseAppeared(((RecyclerView)e.Parent).GetChildViewHolder(e.Child).AdapterPosition);
        }
    }
}
