/*
 * Specializes the base control dropper so it creates its own drop control with a 2-pixel margin
 * and 5-pixel padding, and reports that margin as its top margin.
 */
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	public class ScriptEditorControlDropper : DvControlDropper
	{
		protected class ScriptEditorDropControl : DvControlDropper.DvDropControl
		{
			public ScriptEditorDropControl(ScriptEditorControlDropper owner) :
				base(owner)
			{
				this.Margin = new Padding(2);
				this.Padding = new Padding(5);
			}

			/// <summary>
			/// Margin is uniform here, so Margin.All yields 2.
			/// </summary>
			protected override int TopMargin
			{
				get
				{
					return Margin.All;
				}
			}
		}

		protected override DvControlDropper.DvDropControl CreateDropControl()
		{
			return new ScriptEditorDropControl(this);
		}
	}
}
