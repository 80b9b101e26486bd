using System.Windows.Forms;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>The macros of a project folder, and macro files to import and export.</summary>
	public partial class Atlas
	{
		private const string MacroFileFilter = "Macros (*.xml)|*.xml|All files (*.*)|*.*";

		partial void ShowMacrosEditor(MpsFolder folder)
		{
			using (Dialogs.MacrosEditor dlg = new Dialogs.MacrosEditor(this, folder))
				dlg.ShowDialog(this);
		}

		/// <summary>Adds a macro file to the folder's macros, under a name not yet used there.</summary>
		public bool ImportMacro(MpsFolder folder)
		{
			using (OpenFileDialog dlg = new OpenFileDialog() { Filter = MacroFileFilter })
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return false;
				MpsMacro macro = MpsMacro.Load(dlg.FileName);
				if (macro == null)
				{
					MessageBox.Show(this, dlg.FileName + " holds no macro.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
				macro.Rename(folder.MacroStore.GenerateUniqueName(macro.Name));
				return folder.AddMacro(macro);
			}
		}

		public void ExportMacro(MpsMacro macro)
		{
			using (SaveFileDialog dlg = new SaveFileDialog() { Filter = MacroFileFilter, FileName = macro.Name + ".xml" })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK && !macro.Save(dlg.FileName))
					MessageBox.Show(this, dlg.FileName + " could not be written.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
