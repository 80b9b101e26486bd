using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>The properties of the project, of an activity in it, and of a gadget.</summary>
	public partial class Atlas
	{
		partial void ShowProjectProps(MpsProject project)
		{
			using (Dialogs.ProjectProps dlg = new Dialogs.ProjectProps())
			{
				dlg.InitializeDialog(this, ProjectFileType.PageSetFormat, project, false, true, null);
				if (dlg.ShowDialog(this) == DialogResult.OK)
					OnProjectChanged();
			}
		}

		/// <summary>Edits a gadget file's properties; icon is its picture after the edit.</summary>
		public bool EditGadget(ProjectCacheRecord gadgetFile, out Image icon)
		{
			icon = null;
			MpsManager mngr = new MpsManager();
			if (!mngr.Open(gadgetFile.Name, FileAccess.ReadWrite))
				return false;
			try
			{
				using (Dialogs.ProjectProps dlg = new Dialogs.ProjectProps())
				{
					dlg.InitializeDialog(this, ProjectFileType.GadgetFormat, mngr.RootProject, false, true, null);
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return false;
					gadgetFile.PropertyList = mngr.RootProject.Properties.Clone();
					icon = mngr.RootProject.LoadThumbnail();
					return true;
				}
			}
			finally
			{
				mngr.Close();
			}
		}
	}
}
