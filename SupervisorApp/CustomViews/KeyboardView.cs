/*
 * An empty Grid subclass; its constructor adds no children or layout.
 */
using Xamarin.Forms;

namespace SupervisorApp.CustomViews
{
    public class KeyboardView : Grid
    {
        public KeyboardView()
        {
        }
    }
}
