// Stand-in for FreshMvvm's page model resolver: XPageModel gets its page XPage from the same
// assembly, bound to it and initialised with the data.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
	public static class FreshPageModelResolver
	{
		public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel =>
			ResolvePageModel(typeof(T), initData, null);

		internal static Page ResolvePageModel(Type pageModelType, object initData, FreshBasePageModel previousPageModel)
		{
			var pageModel = (FreshBasePageModel)FreshIOC.Container.Resolve(pageModelType);
			var pageTypeName = pageModelType.AssemblyQualifiedName.Replace("PageModel", "Page");
			var pageType = Type.GetType(pageTypeName) ?? throw new InvalidOperationException($"No page {pageTypeName}.");
			var page = (Page)Activator.CreateInstance(pageType);

			pageModel.WireEvents(page);
			pageModel.CurrentPage = page;
			pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
			if (previousPageModel != null)
			{
				pageModel.PreviousPageModel = previousPageModel;
				pageModel.CurrentNavigationServiceName = previousPageModel.CurrentNavigationServiceName;
			}
			pageModel.Init(initData);
			page.BindingContext = pageModel;
			return page;
		}
	}
}
