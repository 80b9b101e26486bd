/*
 * Edits an object's name in a property pane. The dropdown editor paints the name and, when its
 * button is pressed, prompts for a new one. It then validates the name, warns when the current
 * main window already uses it, and stores the accepted name. ObjectNamePropertyEditor narrows the
 * dropdown, wraps it in a GenericPropertyEditor and forwards its sizing calls to that host.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.WinControls;

#endregion

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Summary description for ObjectNamePropertyEditor.
	/// </summary>
	public class ObjectNamePropertyEditor : PelteMex.Dialogs.ObjectNamePropertyDropdownEditor, PelteMex.WinControls.IGenericPropertyEditor
	{
		protected GenericPropertyEditor _hostEditor;

		/// <summary>
		/// The base constructor reads this through SizeForContent, so the override's 90 already
		/// applies while an ObjectNamePropertyEditor is being built.
		/// </summary>
		protected override int DropdownWidth
		{
			get { return (90); }
		}
		public override Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			base.Attach( propertyCollection, displayName );

			// The host is 85 pixels wider than this control at the same height, and the host, not
			// this control, is what the pane receives.
			_hostEditor = new GenericPropertyEditor( new Size( 85 + Width, Height ) );
			_hostEditor.SetControl( this, displayName );

			return _hostEditor;
		}

		/// <summary>
		/// Needs Attach to have run first; before that _hostEditor is null.
		/// </summary>
		public Size GetControlSize( int availableWidth, out int labelWidth )
		{			 
			return _hostEditor.GetControlSize( availableWidth, out labelWidth );
		}

		public void SetControlSize( int maxLabelWidth, int availableWidth )
		{
			_hostEditor.SetControlSize( maxLabelWidth, availableWidth );
		}
	}



	public class ObjectNamePropertyDropdownEditor : PelteMex.WinControls.PropertyPaneDropdownEditor
	{
		private AppMngr _appMngr;
		private string  _text;

		protected virtual int DropdownWidth
		{
			get { return (150); }
		}

		#region Construction
		public ObjectNamePropertyDropdownEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent( DropdownWidth, 15 );
		}
		#endregion

		#region PropertyPaneDropdownEditor and PropertyEditor members
		public override Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			Control NewControl = base.Attach( propertyCollection, displayName );
			// Null when the collection's Tag is not an AppMngr, which makes NullChecks fail.
			_appMngr = _propCollection.Tag as AppMngr;

			if( _curVal != null )
			{
				_text = _curVal.ToString();
				return NewControl;
			}

			_text = "";
			return NewControl;
		}

		protected override void PaintValue( System.Drawing.Graphics g, System.Drawing.Rectangle bounds, object value )
		{
			g.DrawString( _text, SystemFonts.DefaultFont, Brushes.Black, bounds);
		}

		protected override void OnShowDropdown(bool show, Point p)
		{
			StringRequest nameRequest = new StringRequest();
			string retVal = _text;
			string errMsg;

			// retVal is both the default shown and the text entered, so after an invalid name or a
			// No answer the prompt reopens with what was typed; the loop ends when GetText returns
			// false.
			while(nameRequest.GetText( "Object Name", "New name:", retVal, out retVal ))
			{
				// Validate the name
				if(!NameValidator.NameIsValid(NameValidator.Type.Object, retVal, "Screen Object", out errMsg))
					MessageBox.Show(errMsg + "  Please enter another name.", "Invalid Object Name");
				else
				{
					// check for name already used
					if(_text == retVal)
						return; // name didn't actually change
					bool success = true;
					// Short-circuit: if the window chain can't be reached, the name is handled as
					// already in use and the user is asked.
					if(!NullChecks() || !_appMngr.AppUI.CurrentWindow.MainWindow.IsValidName(retVal))
					{
						DialogResult result = MessageBox.Show("This name is already in use by another object. Are you sure you want to use the same name?", "Object Name", MessageBoxButtons.YesNoCancel);
						// No reopens the prompt, Cancel keeps the old name, and Yes stores the
						// duplicate name.
						if(result == DialogResult.No)
							continue;
						else if(result == DialogResult.Cancel)
							success = false;
					}

					if(success)
					{
						_text = retVal;
						base.SetValue(retVal);
					}
					break;
				}
			}
		}
		#endregion

		private bool NullChecks()
		{
			if(_appMngr == null || _appMngr.AppUI == null || _appMngr.AppUI.CurrentWindow == null || 
				_appMngr.AppUI.CurrentWindow.MainWindow == null)
			{
				return (false);
			}
			else
				return (true);
		}
	}
}
