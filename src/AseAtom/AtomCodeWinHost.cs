using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.AtlasCore;
using PelteMex.AtlasCore.Atom;
using PelteMex.AseActionCommon;
using PelteMex.AseCodeEditor;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.WinControls;
using CodeChunk = PelteMex.AseCodeGenerator.CodeChunk;

namespace PelteMex.AseAtom {
	/// <summary>
	/// Hosts a CodeWin in an Atom screen object.
	/// </summary>
	public class AtomCodeWinHost : AtomControlHost, ICodeWinHost
	{
		private CodeWin			_codeWin;
		private ThemeSubClass	_themeSubClass;

		public CodeWin CodeWin
		{
			get { return _codeWin; }
		}

		public AtomCodeWinHost(MainWindow mainWindow, AseCodeGen codeGen)
			: base(mainWindow)
		{
			_themeSubClass = Theme.Classes[Theme.Class.Edit].GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0));

			Init(new PelteMex.AseCodeEditor.CodeWin(this, codeGen));
		} // end constructor

		public void Init(PelteMex.AseCodeEditor.CodeWin codeWin)
		{
			_codeWin = codeWin;
			SetHostedControl(_codeWin);
		} // end Init()

		protected override void OnDraw(AtomDC dc)
		{
			// The frame is drawn across the whole local rect first so the code window paints over
			// it inside the client area.
			_themeSubClass.Draw(dc, LocalRect);

			// Now draw the code window
			_control.OnDraw(dc.Graphics, 1);
		} // end OnDraw()

		public override Rectangle ClientRect
		{
			get
			{
				// The client area is the theme's inset of LocalRect; every mouse coordinate
				// forwarded to the code window is made relative to its top-left corner. The base
				// constructor's scroll bars ask before the theme is set.
				if (_themeSubClass == null)
					return LocalRect;
				Rectangle rcClient = _themeSubClass.GetRect(ThemeRect.Client, LocalRect, null);
				return rcClient;
			}
		}

		public override void OnMouseEnter(MouseEventArgs e)
		{
			Rectangle rcClient = ClientRect;
			// Points on the frame outside the client area are dropped, so the code window only
			// sees clicks inside its own drawing space.
			if (!rcClient.Contains(e.Location))
				return;
			// Translate into client coordinates, e.g. a host point (30, 40) with client origin (4,
			// 4) becomes (26, 36).
			MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - rcClient.X, e.Y - rcClient.Y, e.Delta);
			_control.OnMouseEnter(e1);
		}

		/// <summary>
		/// 取得被按下之游標訊息
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			Rectangle rcClient = ClientRect;

			if (!rcClient.Contains(e.Location))
				return;

			// Focus is taken before forwarding so keyboard input follows the click into the
			// editor.
			Focus();

			MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - rcClient.X, e.Y - rcClient.Y, e.Delta);
			_control.OnMouseDown(e1);
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			Rectangle rcClient = ClientRect;

			if (!rcClient.Contains(e.Location))
				return;

			MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - rcClient.X, e.Y - rcClient.Y, e.Delta);
			_control.OnMouseUp(e1);
		}

		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			Rectangle rcClient = ClientRect;

			if (!rcClient.Contains(e.Location))
				return;

			MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - rcClient.X, e.Y - rcClient.Y, e.Delta);
			_control.OnMouseDoubleClick(e1);
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			Rectangle rcClient = ClientRect;

			if (!rcClient.Contains(e.Location))
				return;

			MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - rcClient.X, e.Y - rcClient.Y, e.Delta);
			_control.OnMouseMove(e1);
		}

		public override void OnSelect(OnSelectType type, Atom.Atom selected, int id, MouseEventArgs e)
		{
			if (type == OnSelectType.Hover)
			{
				// Only line areas (id 0) get the base hover handling; parameter areas (id 1) are
				// left without it.
				if (id == 0)
					base.OnSelect(type, selected, id, e);
			}
			else if (type == OnSelectType.Up)
			{
				// Show edit popup
				if (id == 1)
				{
					// Id 1 marks a parameter area added in OnAddToScreenModel; a move is sent
					// first so the code window updates its state at the release point before the
					// popup is dismissed and asked to act.
					MouseEventArgs	e1 = new MouseEventArgs(e.Button, e.Clicks, e.X - ClientRect.X, e.Y - ClientRect.Y, e.Delta);

					Rectangle rcClient = ClientRect;
					if (!rcClient.Contains(e.Location))
						return;
					_control.OnMouseMove(e1);
					// Redispatch the Righ click to the popup
					if (_codeWin.EditPopup.Visible)
					{
						_codeWin.EditPopup.Hide();
						_codeWin.EditPopup.OnSelect();
					} // end if

				} // end if

				// Every Up selection still reaches the base handler, whether or not the popup was
				// used.
				base.OnSelect(type, selected, id, e);
			}
			else
				base.OnSelect(type, selected, id, e);
		} // end OnSelect()

		// I manually generated screen ojbects for each param escriptor.  I'd like to do this from the codeWin, but have
		// to make it a bit more generic (currently all AtomCodeWinHosts do the exact same thing).

		// Adds hot areas for all the parameters.
		public override void OnAddToScreenModel (List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom) 
		{
			// Bail out if we aren't all setup.
			if(_codeWin.Items != null && _codeWin.Items.Count <= 0)
				return;

			Rectangle	clientRect = ClientRect;

			Size itemOffset = _codeWin.ItemOffset;

			int bottomHeight = 0; // height of areas at the bottom of the codeWin that wasn't draw (1)
			// Only the visible rows from TopItemIndex to BottomItemIndex get hot areas;
			// scrolled-off lines get none.
			for(int i = _codeWin.TopItemIndex; i <= _codeWin.BottomItemIndex; i++)
			{
				CodeLineChunk lineChunk = _codeWin.Items[i];

				// Lines without children add no parameter areas and no line area either.
				if(lineChunk.NumChildren == 0)
					continue;

				Size offset = _codeWin.GetItemOffset(i);

				for(CodeChunk chunk = lineChunk.Children.First; chunk != null; chunk = chunk.Next)
				{
					if(chunk is CodeParamChunk)
					{
						CodeParamChunk paramChunk = (CodeParamChunk)chunk;

						// Chunk bounds are relative to their line, so the line's offset is added
						// before converting to screen coordinates.
						Rectangle	rcParam = new Rectangle (offset.Width + chunk.BoundingBox.X, offset.Height + chunk.BoundingBox.Y, chunk.BoundingBox.Width, chunk.BoundingBox.Height);
						ClientToScreen (ref rcParam);
						// Parameter areas are added before the line area that contains them.
						modelList.Add (new ScreenModelItem (this, rcParam, 1, paramChunk.Param.Name, ScreenModelItem.ItemFlags.IsSelectable));
					}
				}

				Rectangle	rcLine = this._codeWin.GetLineRect(i);
				ClientToScreen (ref rcLine);
				// The whole line becomes a selectable area with id 0 and an empty name.
				modelList.Add (new ScreenModelItem (this, rcLine, 0, "", ScreenModelItem.ItemFlags.IsSelectable));
				bottomHeight += _codeWin.LineHeight;
			}
		} // end OnAddToScreenModel()

		public void SetFont(Font font)
		{
			// for future use.
		} // end SetFont()

		public void NotifyMsg(string title, string msg)
		{
			AtomMessageBox.AskOk(MainWindow, msg);
		} // end NotifyMsg()

		public string DisplayEditor(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			string defaultVal;
			// Comment nodes show their raw text; anything else is regenerated from the AST, which
			// needs param to be non-null.
			if(param != null && param.Node != null && param.Node.Type == AstType.Comment)
				defaultVal = param.Node.NodeString;
			else
				// If the node is null, the root node is used.
				defaultVal = _codeWin.CodeGen.GenCodeText(param.Node, false);
			IExpressionPicker dlg = AppMngr.GetSystemDialog<IExpressionPicker>(_mainWindow);
			dlg.InitializeDialog(defaultVal);
			// Any result other than Ok counts as a cancel and returns null.
			if(dlg.ShowDlg() != DialogReturn.Ok)
			{
				res = CodeWinHostResult.Cancel;
				return null;
			}
			
			res = CodeWinHostResult.OK; 
			return dlg.Script;
		} // end DisplayEditor()

		public string DisplayBrowser(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			// Cancel is the default, so every branch that falls through returns null as a cancel.
			res = CodeWinHostResult.Cancel;

			if(param == null || param.Param == null)
				return null;

			_codeWin.EditPopup.Hide();

			AseParamInfo paramInfo = param.Param;
			// A parameter without an attribute is handled as Object and ends in the general
			// expression editor.
			ActionParamType paramType = paramInfo.Attribute != null ? paramInfo.Attribute.ParamType : ActionParamType.Object;
			
			// Handle all special types
			if(paramType == ActionParamType.Enum)
			{
				// The picker only works on enum types; anything else gives a cancel.
				if(paramInfo.Type != typeof(System.Enum) && !paramInfo.Type.IsSubclassOf(typeof(System.Enum)))
					return null;

				string[] nameList = System.Enum.GetNames(paramInfo.Type);

				List<string> list = new List<string>();
				for(int i = 0; i < nameList.Length; i++)
					list.Add(nameList[i]);

				IStringListPickerDialog dialog = AppMngr.GetSystemDialog<IStringListPickerDialog>(_mainWindow);
				dialog.InitializeDialog("Choose Value", list, param.Node.NodeString, false);
				if(dialog.ShowDlg() == DialogReturn.Ok && dialog.CurrentValue != null && dialog.CurrentValue.Length > 0)
				{
					res = CodeWinHostResult.OK;
					// Picked values are returned as quoted string literals for the script text.
					return string.Format("\"{0}\"", dialog.CurrentValue);
				} // end if
			} // end if
			else if(paramType == ActionParamType.Bool)
			{
				// Button1 is TRUE; any other answer, closing the box included, still gives OK with
				// "no".
				DialogReturn boolRes = AtomMessageBox.Ask(MainWindow, "Choose a value", "TRUE", "FALSE", null);
				res = CodeWinHostResult.OK; 
				if(boolRes == DialogReturn.Button1)
					return "yes";
				else
					return "no";
			} // end if
			else if(paramType == ActionParamType.Page)
			{
			} // end if
			else if(paramType == ActionParamType.Symbol)
			{
				using(ISymbolPickerDialog dlg = AppMngr.GetSystemDialog<ISymbolPickerDialog>(MainWindow))
				{
					if(dlg != null)
					{
						dlg.InitializeDialog(null, "Select Symbol", null, true, false, true);
						if(dlg.ShowDlg() == DialogReturn.Ok && dlg.CurrentSymbolRef != null)
						{
							res = CodeWinHostResult.OK;
							return string.Format("\"{0}\"", dlg.CurrentSymbolRef.Identifier);
						} // end if
					} // end if
				} // end using
			} // end if
			else if(paramType == ActionParamType.VideoFile)
			{
			} // end if
			else if(paramType == ActionParamType.AudioFile)
			{
			} // end if
			else if(paramType == ActionParamType.TextFile)
			{
			} // end if
			else if(paramType == ActionParamType.Key)
			{
				// The current key text is parsed into modifier mappings so the dialog opens on the
				// present keys.
				List<KeyModifierMapping> mapping = SystemKeyboardManager.ParseModifierKeys(param.Node.NodeString);
				IInsertKeyActionDialog dlg = AppMngr.GetSystemDialog<IInsertKeyActionDialog>(MainWindow);
				dlg.InitializeDialog(mapping);
				if(dlg.ShowDlg() == DialogReturn.Ok)
				{
					res = CodeWinHostResult.OK;
					return string.Format("\"{0}\"", SystemKeyboardManager.EncodeModifierKeys(dlg.ModKeys));
				} // end if
			} // end if
			else if(paramType == ActionParamType.Morph)
			{
				string morphVar = GetMorphVariant(param.Node.NodeString);
				if(morphVar != null)
				{
					res = CodeWinHostResult.OK;
					return string.Format("\"{0}\"", morphVar);
				}
			} // end if
			else if(paramType == ActionParamType.Slot)
			{
			} // end if
			else if(paramType == ActionParamType.NumSlider)
			{
				ActionParam attr = paramInfo.Attribute;

				double dval;
				if(!Double.TryParse(param.Node.NodeString, NumberStyles.Float, CultureInfo.InvariantCulture, out dval))
					dval = 0;

				// Pause sliders work in milliseconds, so a stored 1.5 seconds opens the slider at
				// 1500.
				int initialValue = ConvertSliderValueIn(attr.NumSliderType, dval);

				SliderValueCallback callback = null;
				if(attr.NumSliderType == ActionNumberSliderType.Pause)
					callback = new SliderValueCallback(PauseValueFn);

				ISliderNumberPicker dialog = AppMngr.GetSystemDialog<ISliderNumberPicker>(MainWindow);
				// The increment is passed for both of the dialog's two step arguments.
				dialog.InitializeDialog(attr.NumTitle, attr.NumLowLabel, attr.NumHiLabel, attr.NumLowRange, attr.NumHiRange, initialValue, attr.NumIncrement, attr.NumIncrement, callback);
				if(dialog.ShowDlg() == DialogReturn.Ok)
				{
					res = CodeWinHostResult.OK;

					// The slider integer is turned back into script units, e.g. 2500 for a pause
					// gives "2.5".
					return ConvertSliderOut(attr.NumSliderType, dialog.IntResult).ToString(CultureInfo.InvariantCulture);
				} // end if
			} // end if
			else if(paramType == ActionParamType.RichText)
			{
				string str;
				if(_mainWindow.KeyboardManager.GetStringWithSysKeyboard("Enter Text", param.Node.NodeString, false, out str))
				{
					res = CodeWinHostResult.OK;
					return string.Format("\"{0}\"", AseCore.Compiler.AseTokenizer.EscapeString(str, 0, str.Length));
				} // end if
			} // end if
			else if(paramType == ActionParamType.Color)
			{
			} // end if
			else if(paramType == ActionParamType.ScreenObject)
			{
				IPickAnAtom dialog = AppMngr.GetSystemDialog<IPickAnAtom>(MainWindow);
				dialog.InitializeDialog(_mainWindow.AppMngr, null);
				if(dialog.ShowDlg() == DialogReturn.Ok && dialog.SelectedAtom != null)
				{
					res = CodeWinHostResult.OK;
					return string.Format("\"{0}\"", dialog.SelectedAtom.Name);
				} // end if
			} // end if
			else
				return DisplayEditor(param, x, y, out res);

			return null;
		} // end DisplayBrowser()

		private string EncodeTagList(List<string> list)
		{
			string retVal = "";

			// Can only happen if you pass in a null list - should probably be ok.
			if(list == null || list.Count == 0)
				return retVal;

			foreach(string str in list)
			{
				if(retVal.Length > 0)
					retVal += ",";
				retVal += str;
			} // end foreach

			return retVal;
		} // end EncodeTagList()

		private int ConvertSliderValueIn(ActionNumberSliderType sliderType, double dval)
		{
			if(sliderType == ActionNumberSliderType.Pause)
				return (int)(1000 * dval);
			else
				return (int)dval;
		} // end ConvertSliderValueIn()

		private double ConvertSliderOut(ActionNumberSliderType sliderType, int ival)
		{
			if(sliderType == ActionNumberSliderType.Pause)
				return ival / 1000.0;
			else
				return ival;
		} // end ConvertSliderOut()

		private static string PauseValueFn(int val)
		{
			// Label shown by the pause slider, e.g. 1250 gives "1.3s".
			double seconds = val / 1000.0;
			return string.Format("{0:0.0}s", seconds);
		} // end PauseValueFn()

		private List<string> ParseTagList(string str)
		{
			List<string> list = new List<string>();
			if(str != null)
			{
				str = str.Trim();
				if(str.Length > 0)
				{
					// Blank entries are dropped, so " a, ,b " parses to "a" and "b".
					foreach(string strVal in str.Split(','))
					{
						string tmpVal = strVal.Trim();
						if(tmpVal.Length > 0)
							list.Add(tmpVal);
					} // end foreach()
				} // end if
			} // end if

			return list;
		} // end ParseTagList()

		private string GetMorphVariant(string inPOS)
		{
			string		currentLabel;
			List<string> allVariants = PelteMex.LWData.CultureBoss.AllVariants();
			List<string> allVariantLabels = this.GetVariantLabels(allVariants, inPOS, out currentLabel);
			// Missing labels are taken as a missing resource, so this throws instead of showing an
			// empty list.
			if(allVariantLabels == null || allVariantLabels.Count == 0)
				throw new Exception("Missing variant label resources in MorphologyAction.ShowEditor");
			if(currentLabel == null)
				currentLabel = "";

			IStringListPickerDialog dialog = AppMngr.GetSystemDialog<IStringListPickerDialog>(_mainWindow);
			dialog.InitializeDialog("Choose Word Form", allVariantLabels, currentLabel, false);
			if(dialog.ShowDlg() != DialogReturn.Ok || dialog.CurrentValue == null || dialog.CurrentValue.Length == 0)
				return null;

			// determine which index the current label exists at.
			int index = -1;
			// The label's index in the list maps back to the variant of the same index, so the two
			// lists must keep the same order.
			for(int i = 0; i < allVariantLabels.Count; i++)
			{
				if(dialog.CurrentValue == allVariantLabels[i])
				{
					index = i;
					break;
				} // end if
			} // end for

			if(index >= 0 && index < allVariants.Count)
				return allVariants[index];

			return null;
		} // end GetMorphVariant()

		// Returns list of variant labels and index in the list of currently matching POS.
		private List<string> GetVariantLabels(List<string> allVariants, string _targetPOS, out string current)
		{
			System.Resources.ResourceManager resManager = PelteMex.AtlasCore.Atom.Res.ResourceManager;
			current = null;

			if(resManager == null)
				return null;

			List<string> labels = new List<string>();
			foreach(string var in allVariants)
			{
				string sLabel;
				sLabel = resManager.GetString(var);
				// If any variant has no resource string the whole list is given up, so partial
				// lists never occur.
				if(sLabel == null)
					return null;

				labels.Add(sLabel);
				if(_targetPOS != null && var == _targetPOS)
					current = sLabel;
			}
			return labels;
		} // end GetVariantLabels()

	} // end AtomCodeWinHost
} // end namespace
