// Stand-in for Xamarin.CommunityToolkit's Expander: shows its Header, and below it the view made
// from ContentTemplate while IsExpanded; a tap on the header toggles it. No animation is drawn.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
	public class Expander : ContentView
	{
		public static readonly BindableProperty HeaderProperty =
			BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: (bindable, _, __) => ((Expander)bindable).update());

		public static readonly BindableProperty ContentTemplateProperty =
			BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), propertyChanged: (bindable, _, __) => ((Expander)bindable).update());

		public static readonly BindableProperty IsExpandedProperty =
			BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (bindable, _, __) => ((Expander)bindable).update());

		readonly TapGestureRecognizer _headerTap;

		public Expander()
		{
			_headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
		}

		public View Header
		{
			get => (View)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		public DataTemplate ContentTemplate
		{
			get => (DataTemplate)GetValue(ContentTemplateProperty);
			set => SetValue(ContentTemplateProperty, value);
		}

		public bool IsExpanded
		{
			get => (bool)GetValue(IsExpandedProperty);
			set => SetValue(IsExpandedProperty, value);
		}

		/// <summary>
		/// Stored but unused in this stub: nothing animates, so expanding shows the content at
		/// once, while the toolkit's Expander animates over this many milliseconds.
		/// </summary>
		public uint ExpandAnimationLength { get; set; }

		void update()
		{
			var stack = new StackLayout { Spacing = 0 };
			if (Header != null)
			{
				if (!Header.GestureRecognizers.Contains(_headerTap))
				{
					Header.GestureRecognizers.Add(_headerTap);
				}
				stack.Children.Add(Header);
			}
			if (IsExpanded && ContentTemplate?.CreateContent() is View content)
			{
				stack.Children.Add(content);
			}
			Content = stack;
		}
	}
}
