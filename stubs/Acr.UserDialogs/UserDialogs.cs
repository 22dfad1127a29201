// Stand-in for Acr.UserDialogs: toasts and loading titles are written to the console; an action
// sheet is asked of Xamarin.Forms' own Page.DisplayActionSheet, which the platform shows and answers.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
	public interface IUserDialogs
	{
		void Toast(string message);

		Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

		IDisposable Loading(string title);
	}

	public class UserDialogs : IUserDialogs
	{
		public static IUserDialogs Instance { get; } = new UserDialogs();

		public void Toast(string message) => Console.WriteLine($"[toast] {message}");

		public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
			Application.Current.MainPage.DisplayActionSheet(title, cancel, destructive, buttons);

		public IDisposable Loading(string title)
		{
			Console.WriteLine($"[loading] {title}");
			return new Done();
		}

		class Done : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}
