// Stand-in for FreshMvvm's core methods (with the popup calls of its Rg.Plugins.Popup companion):
// push and pop page models on the page's navigation, popups on the popup stack, and switching the
// app's root container.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace FreshMvvm
{
	public interface IPageModelCoreMethods
	{
		Task PushPageModel<T>() where T : FreshBasePageModel;

		Task PopPageModel(bool modal = false, bool animate = true);

		void SwitchOutRootNavigation(string navigationServiceName);

		Task PushPopupPageModel<T>(object data, bool animate = true) where T : FreshBasePageModel;

		Task PopPopupPageModel(bool animate = true);
	}

	public class PageModelCoreMethods : IPageModelCoreMethods
	{
		readonly Page _currentPage;
		readonly FreshBasePageModel _currentPageModel;

		public PageModelCoreMethods(Page currentPage, FreshBasePageModel currentPageModel)
		{
			_currentPage = currentPage;
			_currentPageModel = currentPageModel;
		}

		/// <summary>
		/// This stub pushes onto the current page's own Navigation, whereas FreshMvvm itself pushes
		/// through the navigation service registered under the page model's
		/// CurrentNavigationServiceName.
		/// </summary>
		public Task PushPageModel<T>() where T : FreshBasePageModel =>
			_currentPage.Navigation.PushAsync(FreshPageModelResolver.ResolvePageModel(typeof(T), null, _currentPageModel));

		public Task PopPageModel(bool modal = false, bool animate = true) =>
			modal ? _currentPage.Navigation.PopModalAsync(animate) : _currentPage.Navigation.PopAsync(animate);

		public void SwitchOutRootNavigation(string navigationServiceName) =>
			Application.Current.MainPage = FreshIOC.Container.Resolve<FreshNavigationContainer>(navigationServiceName);

		public Task PushPopupPageModel<T>(object data, bool animate = true) where T : FreshBasePageModel =>
			PopupNavigation.Instance.PushAsync((PopupPage)FreshPageModelResolver.ResolvePageModel(typeof(T), data, _currentPageModel), animate);

		public Task PopPopupPageModel(bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
	}
}
