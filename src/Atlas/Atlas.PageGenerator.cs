using PelteMex.DesignerCore.LCL;

namespace PelteMex.Atlas
{
	/// <summary>Pages of the open project generated from the content database.</summary>
	public partial class Atlas
	{
		partial void GeneratePages()
		{
			new PageGenerator().GeneratePagesInteractive(_appMngr, _projectTree);
		}
	}
}
