// Stand-in for Rg.Plugins.Popup: a popup page, its move animation's settings, and a popup stack
// whose pages get Appearing and Disappearing as they are pushed and popped.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
	public enum MoveAnimationOptions
	{
		Center,
		Left,
		Top,
		Right,
		Bottom
	}
}

namespace Rg.Plugins.Popup.Animations
{
	/// <summary>
	/// Only its settings: no platform here draws the move.
	/// </summary>
	public class MoveAnimation
	{
		public uint DurationIn { get; set; }
		public uint DurationOut { get; set; }
		public Easing EasingIn { get; set; }
		public Easing EasingOut { get; set; }
		public MoveAnimationOptions PositionIn { get; set; }
		public MoveAnimationOptions PositionOut { get; set; }
	}
}

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public MoveAnimation Animation { get; set; }
		public bool CloseWhenBackgroundIsClicked { get; set; } = true;
		public bool HasSystemPadding { get; set; } = true;
	}
}

namespace Rg.Plugins.Popup.Services
{
	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }

		Task PushAsync(PopupPage page, bool animate = true);

		Task PopAsync(bool animate = true);
	}

	public class PopupNavigation : IPopupNavigation
	{
		readonly List<PopupPage> _popupStack = new List<PopupPage>();

		public static IPopupNavigation Instance { get; } = new PopupNavigation();

		public IReadOnlyList<PopupPage> PopupStack => _popupStack;

		public Task PushAsync(PopupPage page, bool animate = true)
		{
			_popupStack.Add(page);
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public Task PopAsync(bool animate = true)
		{
			if (_popupStack.Count > 0)
			{
				var page = _popupStack[_popupStack.Count - 1];
				_popupStack.RemoveAt(_popupStack.Count - 1);
				page.SendDisappearing();
			}
			return Task.CompletedTask;
		}
	}
}
