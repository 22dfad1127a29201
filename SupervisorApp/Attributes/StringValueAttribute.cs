using System;

namespace SupervisorApp.Attributes
{
	/// <summary>
	/// A string kept on an enum member, read back by Extensions.GetStringValue.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class StringValueAttribute : Attribute
	{
		public StringValueAttribute(string value)
		{
			Value = value;
		}

		public string Value { get; }
	}
}
