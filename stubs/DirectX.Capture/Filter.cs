// Stand-in for DirectX.Capture's Filter: one audio input device, named and identified by its
// moniker string. See AudioCapture.cs.
namespace DirectX.Capture
{
	public class Filter
	{
		public Filter(string name, string monikerString)
		{
			Name = name;
			MonikerString = monikerString;
		}

		public string Name { get; private set; }

		public string MonikerString { get; private set; }
	}
}
