/*
 * Holds a gradient's direction and two end colours on a BoxView, and raises a property-changed
 * notification only when one of them actually changes so a renderer or binding can redraw; nothing
 * here draws the gradient itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.CustomViews
{
    public class GradientColorBoxView : BoxView
    {
        Direction direction;
        Color endColor;
        Color startColor;

        public Direction Direction
        {
            get => direction;

            set
            {
                // Returning early on an equal value keeps re-setting the same direction from
                // raising a redundant notification.
                if (direction == value)
                {
                    return;
                }

                direction = value;
                OnPropertyChanged(nameof(Direction));
            }
        }

        public Color EndColor
        {
            get => endColor;

            set
            {
                if (endColor == value)
                {
                    return;
                }

                endColor = value;
                OnPropertyChanged(nameof(EndColor));
            }
        }

        public Color StartColor
        {
            get => startColor;

            set
            {
                if (startColor == value)
                {
                    return;
                }

                startColor = value;
                OnPropertyChanged(nameof(StartColor));
            }
        }
    }
}
