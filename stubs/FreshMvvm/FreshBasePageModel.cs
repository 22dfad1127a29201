// Stand-in for FreshMvvm's page model base: change notification, the page it drives and its
// Appearing/Disappearing, and the navigation calls the page models make.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
	public static class Constants
	{
		public const string DefaultNavigationServiceName = "DefaultNavigationService";
	}

	public class FreshBaseContentPage : ContentPage
	{
	}

	public abstract class FreshBasePageModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public IPageModelCoreMethods CoreMethods { get; set; }

		public Page CurrentPage { get; set; }

		public FreshBasePageModel PreviousPageModel { get; set; }

		public string CurrentNavigationServiceName { get; set; } = Constants.DefaultNavigationServiceName;

		public virtual void Init(object initData)
		{
		}

		protected virtual void ViewIsAppearing(object sender, EventArgs e)
		{
		}

		protected virtual void ViewIsDisappearing(object sender, EventArgs e)
		{
		}

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		internal void WireEvents(Page page)
		{
			page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
			page.Disappearing += (sender, e) => ViewIsDisappearing(sender, e);
		}
	}
}
