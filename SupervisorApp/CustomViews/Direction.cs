namespace SupervisorApp.CustomViews
{
	/// <summary>
	/// Which way a GradientColorBoxView runs from StartColor to EndColor.
	/// </summary>
	public enum Direction
	{
		LeftToRight,
		TopToBottom
	}
}
