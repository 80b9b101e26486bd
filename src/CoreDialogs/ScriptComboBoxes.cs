/*
 * Two combo boxes for script dialogs. One lists value types, and the other lists a project's enums
 * plus an entry that creates a new enum. Both pair display text with a value and read the choice
 * back through SelectedItemValue.
 */
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	public class ScriptValueTypeComboBox : DvComboBox
	{
		public ScriptValueTypeComboBox() : base()
		{
			this.Sorted = true;
		}

		public void AddTypeItems(AseValueType curType)
		{
			Items.Clear();
			AseValueType[] typeValues = (AseValueType[])AseValueType.GetValues(typeof(AseValueType));
			int selItemIdx = -1;
			for (int i = 0; i < typeValues.Length; i++)
			{
				// None, List and Table are never offered. The current type is selected by value,
				// not by position, so sorting does not disturb it.
				if (typeValues[i] != AseValueType.None
					&& typeValues[i] != AseValueType.List
					&& typeValues[i] != AseValueType.Table)
				{
					this.AddItem(typeValues[i].ToString(), typeValues[i]);
					if (typeValues[i] == curType)
						selItemIdx = i;
				}
			}
			if (selItemIdx >= 0)
				this.SelectedItemValue = typeValues[selItemIdx];
		}

		/// <summary>
		/// Returns Object when nothing is selected.
		/// </summary>
		public AseValueType GetCurType()
		{
			object val = this.SelectedItemValue;
			if (val != null)
				return (AseValueType)val;
			return AseValueType.Object;
		}
	}

	public class ScriptEnumComboBox : DvComboBox
	{
		private MpsProject _enumProject;

		public ScriptEnumComboBox() : base()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public bool AddEnumItems(MpsProject enumProject, string curVal)
		{
			Items.Clear();
			// Without a project the list stays empty and false is returned.
			if (enumProject == null)
				return false;

			_enumProject = enumProject;
			int selItemIdx = -1;
			// This entry carries no value, so picking it makes GetCurEnum return null, which opens
			// the new-enum editor.
			this.AddItem("<new...>", null);
			AseEnum[] enums = enumProject.GetEnums(true, true, true);
			foreach (AseEnum node in enums)
			{
				int idx = this.AddItem(node.Name, node);
				if (string.Equals(node.Name, curVal))
					selItemIdx = idx;
			}
			if (selItemIdx >= 0)
				this.SelectedIndex = selItemIdx;
			return true;
		}
		public AseEnum GetCurEnum()
		{
			object val = this.SelectedItemValue;
			if (val == null)
				return null;
			return val as AseEnum;
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			base.OnSelectedIndexChanged (e);

			AseEnum curEnum = this.GetCurEnum();
			if (curEnum == null)
			{
				curEnum = new AseEnum();
				ScriptNewEnumEditor dlg = new ScriptNewEnumEditor(_enumProject, curEnum);
				// A created enum is added to the project and selected; on cancel the selection is
				// left unchanged.
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					_enumProject.AddEnum(curEnum);
					int idx = this.AddItem(curEnum.Name, curEnum);
					this.SelectedIndex = idx;
				}
			}
		}
	}
}
