// Stand-in for Xamarin.Forms.PancakeView: a ContentView that carries the corner radius and border
// the pages set; with no renderer here they are drawn by nothing.
namespace Xamarin.Forms.PancakeView
{
	public class PancakeView : ContentView
	{
		public CornerRadius CornerRadius { get; set; }
		public Border Border { get; set; }
	}

	public class Border
	{
		public Color Color { get; set; }
		public int Thickness { get; set; }
	}
}
