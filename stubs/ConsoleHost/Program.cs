// The console host: starts the app as the Android head would, on the console's stand-in platform,
// and shows it on a text screen that the user acts on by typing.
using System;
using System.Text;
using System.Threading;
using SupervisorApp;

namespace ConsoleHost
{
	public static class Program
	{
		static readonly object _console = new object();
		static string _lastPrinted;

		public static void Main()
		{
			Console.OutputEncoding = Encoding.UTF8;
			ConsolePlatform.Init();
			var screen = new Screen();
			var loop = ConsolePlatform.MainLoop;
			loop.Post(_ =>
			{
				screen.Attach();
				ConsolePlatform.LoadApplication(new App());
			}, null);
			Console.WriteLine("SupervisorApp on the console. Type a number to tap, \"N text\" to type into an entry, \"N k\" to pick, \"N up\"/\"N down\" to scroll, back, quit.");

			new Thread(() =>
			{
				// Prints the screen again whenever it has changed and the app has settled.
				while (true)
				{
					Thread.Sleep(300);
					if (loop.IsIdle(TimeSpan.FromMilliseconds(600)) && !screen.HasPrompt)
					{
						print(render(screen), false);
					}
				}
			}) { IsBackground = true }.Start();

			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					string note = null;
					loop.Send(_ => note = screen.Handle(line), null);
					if (note != null)
					{
						lock (_console)
						{
							Console.WriteLine($"({note})");
						}
					}
					else if (!screen.HasPrompt)
					{
						print(render(screen), true);
					}
				}
				Environment.Exit(0);
			}) { IsBackground = true }.Start();

			loop.Run();
		}

		static string render(Screen screen)
		{
			string text = null;
			ConsolePlatform.MainLoop.Send(_ => text = screen.Render(), null);
			return text;
		}

		static void print(string text, bool always)
		{
			lock (_console)
			{
				if (always || text != _lastPrinted)
				{
					_lastPrinted = text;
					Console.WriteLine();
					Console.WriteLine(text);
					Console.Write("> ");
				}
			}
		}
	}
}
