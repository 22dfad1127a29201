// The console host's screen: prints the top page as text, numbers what can be acted on, and
// carries out what the user types. It stands in for the Android head's renderers and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using SupervisorApp.CustomViews;
using SupervisorApp.Pages;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleHost
{
	public class Screen
	{
		/// <summary>
		/// Unlike a device, where a list shows as many items as fit its height, the console shows a
		/// fixed window of eight items per list; up and down move it by seven, so one item stays on
		/// screen across the move (offset 0 shows items 0 to 7, and down then shows 7 to 14).
		/// </summary>
		const int WindowSize = 8;

		readonly List<(string kind, BindableObject target)> _actions = new List<(string, BindableObject)>();
		readonly ConditionalWeakTable<ItemsView, ItemsWindow> _windows = new ConditionalWeakTable<ItemsView, ItemsWindow>();
		readonly List<Action> _afterRender = new List<Action>();
		readonly bool _colour = !Console.IsOutputRedirected;
		List<string> _lines;
		StringBuilder _inline;
		int _depth;
		Prompt _prompt;

		/// <summary>
		/// A question a page asked Xamarin.Forms for (an action sheet or an alert), waiting for the
		/// next line.
		/// </summary>
		public bool HasPrompt => _prompt != null;

		public void Attach()
		{
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) =>
			{
				var choices = arguments.Buttons.Where(button => !string.IsNullOrEmpty(button)).ToList();
				if (!string.IsNullOrEmpty(arguments.Destruction))
				{
					choices.Add(arguments.Destruction);
				}
				ask(arguments.Title, choices, arguments.Cancel, arguments.SetResult);
			});
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) =>
			{
				var choices = new List<string> { arguments.Accept };
				// A device alert shows its accept and cancel texts as two buttons; here accept is
				// choice 1 and cancel is choice 0, and the page gets true only when the chosen
				// text equals the accept text.
				ask($"{arguments.Title}: {arguments.Message}", choices, arguments.Cancel, choice => arguments.SetResult(choice == arguments.Accept));
			});
		}

		void ask(string title, List<string> choices, string cancel, Action<string> answer)
		{
			_prompt = new Prompt { Choices = choices, Cancel = cancel, Answer = answer };
			var text = new StringBuilder($"--- {title} ---\n");
			for (var i = 0; i < choices.Count; i++)
			{
				text.Append($"  {i + 1}) {choices[i]}\n");
			}
			if (!string.IsNullOrEmpty(cancel))
			{
				text.Append($"  0) {cancel}\n");
			}
			Console.Write(text.Append("choose a number: ").ToString());
		}

		/// <summary>
		/// Carries out one typed line; runs on the main loop. Returns a note for the user, or null.
		/// </summary>
		public string Handle(string line)
		{
			line = line.Trim();
			if (_prompt != null)
			{
				var prompt = _prompt;
				if (int.TryParse(line, out var choice) && choice >= 0 && choice <= prompt.Choices.Count && (choice > 0 || !string.IsNullOrEmpty(prompt.Cancel)))
				{
					_prompt = null;
					prompt.Answer(choice == 0 ? prompt.Cancel : prompt.Choices[choice - 1]);
					return null;
				}
				return "type one of the numbers shown";
			}
			if (line == "back")
			{
				return back();
			}
			var parts = line.Split(new[] { ' ' }, 2);
			if (!int.TryParse(parts[0], out var number) || number < 1 || number > _actions.Count)
			{
				return "type a number from the screen (N, N text, N k, N up, N down), back or quit";
			}
			var argument = parts.Length > 1 ? parts[1] : string.Empty;
			var (kind, target) = _actions[number - 1];
			if (argument.Length > 0 && !(target is Entry || target is Picker || kind == "scroll"))
			{
				return $"{number} takes no text: the screen may have changed, look again";
			}
			switch (target)
			{
				case Entry entry:
					entry.Text = argument;
					return null;
				case Picker picker:
					if (int.TryParse(argument, out var k) && k >= 1 && k <= picker.Items.Count)
					{
						picker.SelectedIndex = k - 1;
						return null;
					}
					return $"type {number} and a number from 1 to {picker.Items.Count}";
				case Button button:
					if (!button.IsEnabled)
					{
						return "that button is disabled";
					}
					button.SendClicked();
					return null;
				case Switch toggle:
					toggle.IsToggled = !toggle.IsToggled;
					return null;
				case Expander expander:
					expander.IsExpanded = !expander.IsExpanded;
					return null;
				case RefreshView refreshView:
					refreshView.IsRefreshing = true;
					return null;
				case ItemsView itemsView when kind == "scroll":
					return scroll(itemsView, argument);
				case View view:
					view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
					return null;
			}
			return null;
		}

		string back()
		{
			if (PopupNavigation.Instance.PopupStack.Any())
			{
				PopupNavigation.Instance.PopAsync();
				return null;
			}
			var navigation = Application.Current.MainPage.Navigation;
			if (navigation.NavigationStack.LastOrDefault() is BaseContentPage page && page.EnableBackButtonOverride)
			{
				page.CustomBackButtonAction?.Invoke();
				return null;
			}
			if (navigation.NavigationStack.Count > 1)
			{
				navigation.PopAsync();
				return null;
			}
			return "this is the first screen: back leaves nothing to go to (type quit to end)";
		}

		string scroll(ItemsView itemsView, string direction)
		{
			var window = _windows.GetOrCreateValue(itemsView);
			if (direction == "up")
			{
				window.Offset -= WindowSize - 1;
			}
			else if (direction == "down")
			{
				window.Offset += WindowSize - 1;
			}
			else
			{
				return "type up or down after the list's number";
			}
			return null;
		}

		/// <summary>
		/// The top page as text: a popup, else a modal page, else the navigation's current page.
		/// Runs on the main loop.
		/// </summary>
		public string Render()
		{
			_actions.Clear();
			_lines = new List<string>();
			_inline = null;
			_depth = 0;
			var mainPage = Application.Current?.MainPage;
			if (mainPage == null)
			{
				return "(starting)";
			}
			Page page = PopupNavigation.Instance.PopupStack.LastOrDefault();
			page = page ?? mainPage.Navigation.ModalStack.LastOrDefault();
			if (page == null)
			{
				page = mainPage is NavigationPage navigationPage ? navigationPage.CurrentPage : mainPage;
				var titleView = NavigationPage.GetTitleView(page);
				_lines.Add($"=== {page.GetType().Name.Replace("Page", string.Empty)} ===");
				if (titleView != null)
				{
					add(oneLine(() => render(titleView, null)));
				}
				else if (!string.IsNullOrEmpty(page.Title))
				{
					_lines.Add(page.Title);
				}
				foreach (var toolbarItem in page.ToolbarItems)
				{
					_lines.Add($"[{register("tap", toolbarItem)}] {toolbarItem.Text}");
				}
				_lines.Add(new string('-', 40));
			}
			else
			{
				_lines.Add($"=== {page.GetType().Name.Replace("Page", string.Empty)} (popup) ===");
			}
			if (page is ContentPage contentPage)
			{
				render(contentPage.Content, null);
			}
			foreach (var action in _afterRender)
			{
				action();
			}
			_afterRender.Clear();
			return string.Join("\n", _lines);
		}

		int register(string kind, BindableObject target)
		{
			_actions.Add((kind, target));
			return _actions.Count;
		}

		void add(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			if (_inline != null)
			{
				_inline.Append(_inline.Length > 0 ? "  " : string.Empty).Append(text);
			}
			else
			{
				_lines.Add(new string(' ', _depth * 2) + text);
			}
		}

		/// <summary>
		/// What a render writes, gathered onto one line (a list item, or a tappable group).
		/// </summary>
		string oneLine(Action render)
		{
			var outer = _inline;
			_inline = new StringBuilder();
			render();
			var text = _inline.ToString();
			_inline = outer;
			return text;
		}

		void render(Element element, Color? background)
		{
			if (element == null || element is VisualElement visual && !visual.IsVisible)
			{
				return;
			}
			if (element is VisualElement painted && !(element is Page) && !isClear(painted.BackgroundColor))
			{
				background = painted.BackgroundColor;
			}
			// An expander's header is tapped through the expander's own number.
			var tap = element is View tappable && !(element.Parent?.Parent is Expander) ? tappable.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() : null;
			if (tap != null && !(element is Label))
			{
				// A tappable group reads as one numbered line.
				var number = register("tap", element);
				var text = oneLine(() => renderInner(element, background));
				add($"[{number}] {(text.Trim().Length > 0 ? text : commandName(tap))}");
				return;
			}
			renderInner(element, background);
		}

		void renderInner(Element element, Color? background)
		{
			switch (element)
			{
				case Label label:
					var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(span => span.Text)) : label.Text;
					var labelTap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
					var painted = paint(text, label.TextColor, isClear(label.BackgroundColor) ? background : label.BackgroundColor);
					add(labelTap != null ? $"[{register("tap", label)}] {painted}" : painted);
					return;
				case Entry entry:
					// A password entry shows one star per character, where a device shows masking
					// dots.
					var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
					add($"[{register("type", entry)}] {entry.Placeholder}: {shown}{(entry.IsEnabled ? string.Empty : " (disabled)")}");
					return;
				case Button button:
					var caption = isIcon(button.Text) ? commandName(button) : button.Text;
					add($"[{register("tap", button)}] [ {caption} ]{(button.IsEnabled ? string.Empty : " (disabled)")}");
					return;
				case Switch toggle:
					add($"[{register("toggle", toggle)}] switch: {(toggle.IsToggled ? "on" : "off")}");
					return;
				case Picker picker:
					var items = string.Join("  ", picker.Items.Select((item, index) => $"{index + 1}) {item}"));
					add($"[{register("pick", picker)}] {picker.Title}: {picker.SelectedItem}   {items}");
					return;
				case Expander expander:
					add($"[{register("expand", expander)}] {(expander.IsExpanded ? "v" : ">")}");
					render(expander.Content, background);
					return;
				case RefreshView refreshView:
					add($"[{register("pull", refreshView)}] (pull to refresh){(refreshView.IsRefreshing ? " refreshing..." : string.Empty)}");
					render(refreshView.Content, background);
					return;
				case ItemsView itemsView:
					renderItems(itemsView, background);
					return;
			}
			IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
			if (element is Grid)
			{
				children = children.OrderBy(child => Grid.GetRow(child)).ThenBy(child => Grid.GetColumn(child)).ToList();
			}
			foreach (var child in children.ToList())
			{
				render(child, background);
			}
		}

		void renderItems(ItemsView itemsView, Color? background)
		{
			var window = _windows.GetOrCreateValue(itemsView);
			if (window.Source == null)
			{
				window.Source = itemsView;
				itemsView.ScrollToRequested += (sender, e) => window.ScrollTo(e);
			}
			var items = (itemsView.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
			window.Forget(itemsView.ItemsSource, items);
			if (items.Count == 0)
			{
				window.Shown = new List<object>();
				if (itemsView.EmptyView is View emptyView)
				{
					// As the platform does, the empty view shares the list's binding context.
					emptyView.BindingContext = itemsView.BindingContext;
					render(emptyView, background);
				}
				else
				{
					add(itemsView.EmptyView?.ToString());
				}
				return;
			}
			// A device stops scrolling at a list's ends; here any offset, whether typed or from a
			// scroll request, is pulled back into range at each render: with 20 items an offset of
			// 16 becomes 12, and with 5 items every offset becomes 0.
			window.Offset = Math.Max(0, Math.Min(window.Offset, items.Count - WindowSize));
			var shown = items.Skip(window.Offset).Take(WindowSize).ToList();
			var nested = _inline != null;
			if (items.Count > WindowSize)
			{
				add($"[{register("scroll", itemsView)}] {window.Offset} more above, {items.Count - window.Offset - shown.Count} more below (up/down)");
			}
			_depth++;
			foreach (var item in shown)
			{
				var view = window.ViewOf(item, itemsView);
				if (view == null)
				{
					add(item.ToString());
				}
				else
				{
					var text = oneLine(() => render(view, background));
					add(nested ? $"[ {text} ]" : $"- {text}");
				}
			}
			_depth--;
			if (itemsView is EnhancedCollectionView enhancedCollectionView)
			{
				// What the Android renderer does: each item that comes into view is announced.
				var appeared = shown.Where(item => !window.Shown.Contains(item)).Select(item => items.IndexOf(item)).ToList();
				_afterRender.Add(() => appeared.ForEach(enhancedCollectionView.RaiseAppeared));
			}
			window.Shown = shown;
		}

		static bool isClear(Color color) => color.IsDefault || color.A == 0;

		static bool isIcon(string text) => !string.IsNullOrEmpty(text) && text.All(character => character >= '\uE000' && character <= '\uF8FF');

		string paint(string text, Color foreground, Color? background)
		{
			if (!_colour || string.IsNullOrEmpty(text))
			{
				return text;
			}
			var codes = new List<string>();
			if (!isClear(foreground))
			{
				codes.Add($"38;2;{(int)(foreground.R * 255)};{(int)(foreground.G * 255)};{(int)(foreground.B * 255)}");
			}
			if (background.HasValue && !isClear(background.Value))
			{
				codes.Add($"48;2;{(int)(background.Value.R * 255)};{(int)(background.Value.G * 255)};{(int)(background.Value.B * 255)}");
			}
			// Where a device paints a label's colours, the console wraps the text in 24-bit ANSI
			// colour codes, each channel scaled from 0–1 to 0–255 (white gives 38;2;255;255;255),
			// and only when output is not redirected.
			return codes.Count == 0 ? text : $"\u001b[{string.Join(";", codes)}m {text} \u001b[0m";
		}

		/// <summary>
		/// An icon-only control is named by the command it is bound to.
		/// </summary>
		static string commandName(BindableObject bindable)
		{
			var property = bindable is Button ? Button.CommandProperty : TapGestureRecognizer.CommandProperty;
			var context = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(bindable, new object[] { property });
			var binding = context?.GetType().GetField("Binding", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(context) as Binding;
			return binding?.Path.Replace("Command", string.Empty) ?? "(tap)";
		}

		class Prompt
		{
			public List<string> Choices;
			public string Cancel;
			public Action<string> Answer;
		}

		class ItemsWindow
		{
			readonly Dictionary<object, View> _views = new Dictionary<object, View>();

			public ItemsView Source;
			public int Offset;
			public List<object> Shown = new List<object>();

			/// <summary>
			/// Each item's view is made once from the item template (or its selector) and kept, as a
			/// platform keeps realised cells, so an expanded item stays expanded.
			/// </summary>
			public View ViewOf(object item, ItemsView itemsView)
			{
				if (_views.TryGetValue(item, out var view))
				{
					return view;
				}
				var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
				view = template?.CreateContent() as View;
				if (view != null)
				{
					view.BindingContext = item;
					_views[item] = view;
				}
				return view;
			}

			object _itemsSource;

			/// <summary>
			/// Views of items that left the list are dropped; a new items source, like a new adapter
			/// on a device, binds every item afresh.
			/// </summary>
			public void Forget(object itemsSource, List<object> items)
			{
				if (!ReferenceEquals(itemsSource, _itemsSource))
				{
					_itemsSource = itemsSource;
					_views.Clear();
				}
				foreach (var gone in _views.Keys.Where(item => !items.Contains(item)).ToList())
				{
					_views.Remove(gone);
				}
			}

			public void ScrollTo(ScrollToRequestEventArgs e)
			{
				var items = (Source.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
				var index = e.Mode == ScrollToMode.Position ? e.Index : items.IndexOf(e.Item);
				if (index < 0)
				{
					return;
				}
				switch (e.ScrollToPosition)
				{
					case ScrollToPosition.Start:
						Offset = index;
						break;
					case ScrollToPosition.End:
						Offset = index - WindowSize + 1;
						break;
					case ScrollToPosition.Center:
						Offset = index - WindowSize / 2;
						break;
					default:
						if (index < Offset || index >= Offset + WindowSize)
						{
							Offset = index < Offset ? index : index - WindowSize + 1;
						}
						break;
				}
			}
		}
	}
}
