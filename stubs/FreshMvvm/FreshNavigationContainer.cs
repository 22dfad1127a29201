// Stand-in for FreshMvvm's navigation container: a NavigationPage registered under its name, so
// SwitchOutRootNavigation(name) can make it the app's root.
using Xamarin.Forms;

namespace FreshMvvm
{
	public class FreshNavigationContainer : NavigationPage
	{
		public FreshNavigationContainer(Page page) : this(page, Constants.DefaultNavigationServiceName)
		{
		}

		public FreshNavigationContainer(Page page, string navigationServiceName) : base(page)
		{
			NavigationServiceName = navigationServiceName;
			if (page.BindingContext is FreshBasePageModel pageModel)
			{
				pageModel.CurrentNavigationServiceName = navigationServiceName;
			}
			FreshIOC.Container.Register(this, navigationServiceName);
		}

		public string NavigationServiceName { get; }
	}
}
