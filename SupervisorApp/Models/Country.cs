/*
 * Plain data record pairing a name with a port number.
 */
namespace SupervisorApp.Models
{
	public class Country
	{
		public int PortNo { get; set; }
		public string Name { get; set; } = string.Empty;
	}
}
