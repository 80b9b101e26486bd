/*
 * Runs a print dialog that previews and prints either one atom or a list of project pages, with
 * choices for printer, copies, quality, page range, orientation and print size. Each public
 * constructor builds a page list or takes an atom, then calls InitDialog, which creates the shared
 * PrinterSettings and selects the default printer. Nearly every handler changes _printerSettings
 * or the working page list, then calls UpdateInterface with flags for the parts of the form to
 * refresh. The preview is drawn lazily in the group box Paint handler from a cached buffer that is
 * thrown away whenever the preview flag is refreshed. Print hands the working list or the atom to
 * PrintManager, and the dialog closes when PrintManager raises PrintingFinished.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using PelteMex.Core;
using PelteMex.AppManager;
using IPrintItem = PelteMex.AppManager.PrintManager.IPrintItem;
using PelteMex.WinControls;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using GroupBox = System.Windows.Forms.GroupBox;
using ComboBox = System.Windows.Forms.ComboBox;
using PelteMex.DesignerCore.Dialogs.AtlasSettings;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Three public constructors exist: whole project, one page record, or one atom. When
	/// _workingPageList is null, the dialog is in single-atom mode, which changes page counting,
	/// preview tiling and which Print overload is called.
	/// </summary>
	public class PrintSetup : Form
	{
		/// <summary>
		/// Count shown in "Page x of y" and used as the maximum of both range spin boxes;
		/// recomputed only when UpdateInterface gets the PageCount flag.
		/// </summary>
		int _numPages = 1;

		/// <summary>
		/// Each flag is set while code changes a control itself, so that control's change handler
		/// returns early instead of writing the value back into the printer settings or refreshing
		/// again.
		/// </summary>
		bool _suppressOrientationCheck;
		bool _suppressRangeControls;
		bool _suppressPrintQualityControls;

		/// <summary>
		/// Quality combo entry: ToString gives the visible label, and the selection handler reads
		/// Resolution to apply it.
		/// </summary>
		class PrintResComboItem
		{
			public PrintResComboItem(string name, PrinterResolution resolution)
			{
				this.Name = name;
				this.Resolution = resolution;
			}

			public override string ToString()
			{
				return this.Name;
			}

			public string Name;
			public PrinterResolution Resolution;
		}


        /// <summary>
        /// Created in InitDialog; handlers change it in place and the same object is passed to
        /// PrintManager.Print.
        /// </summary>
        PrinterSettings _printerSettings;
		AppMngr		_appMngr;
		/// <summary>
		/// Atom being previewed; while it is null, OnLoad closes the dialog and UpdateInterface
		/// does nothing.
		/// </summary>
		Atom.Atom	_atomToPrint;
        /// <summary>
        /// Colour rendering of the current atom; the paint code uses the grayscale copy instead
        /// when the printer is not colour.
        /// </summary>
        Bitmap _previewBitmap;
        Bitmap _previewBitmapGrayScale;

        /// <summary>
        /// Composed preview image, kept between paints and rebuilt only after UpdateInterface
        /// disposes it; _curPage below is a zero-based index into the working list or the tile
        /// grid.
        /// </summary>
        Bitmap _printBuffer;
        int _curPage = 0;

        List<IPrintItem> _allPageList;		// all valid pages to print
        List<IPrintItem> _workingPageList;	// a subset of all valid pages to print based on the PrintRange

        /// <summary>
        /// Filled by PopulateEvenOddPageLists: _oddList gets list positions 0, 2, 4 (pages 1, 3, 5)
        /// and _evenList gets positions 1, 3, 5.
        /// </summary>
        List<IPrintItem> _oddList = new List<IPrintItem>();
        List<IPrintItem> _evenList = new List<IPrintItem>();
        /// <summary>
        /// Records whether _evenList is currently reversed from source order, so the checkbox
        /// handler reverses it only when the checkbox state really differs.
        /// </summary>
        bool _evenListIsReversed;

        /// <summary>
        /// DeferToSettings means the range comes from PrinterSettings; the other two values mean
        /// the working list is the odd or even list and Print widens ToPage.
        /// </summary>
        private enum EvenOddDefer { PrintEvenPages, PrintOddPages, DeferToSettings };
        EvenOddDefer _printerOddEvenSettings = EvenOddDefer.DeferToSettings;

		MainWindow	_mainWnd;

		/// <summary>
		/// Cached from the printer settings by UpdateCachedVars; the printable area is in the
		/// application's DPI.
		/// </summary>
		Rectangle	_printableArea, _paperSize;
		string		_paperName;
		bool		_color;

		/// <summary>
		/// Combined bit flags choose which parts UpdateInterface refreshes; PageRange and
		/// PrintQuality are only refreshed when All is passed.
		/// </summary>
		[Flags]
		private enum InterfacePiece
		{
			Preview			= 0x0001,
			PageSizeText	= 0x0002,
			PageCount		= 0x0004,
			Orientation		= 0x0080,
			PageRange		= 0x0100,
			PrintQuality	= 0x0200,
			All				= 0xFFFF,
		}

		/// <summary>
		/// Mode value for the second DocumentProperties call in OpenPrinterPropertiesDialog.
		/// </summary>
		const int	DM_OUT_BUFFER = 14;

		#region Controls
		private System.ComponentModel.IContainer components;
		private GroupBox _previewGroup;
		private ComboBox _printerCombo;
		private Label label1;
		private Button _printerSetupBtn;
		private Label label2;
		private Button _printBtn;
		private Button _cancelBtn;
		private ImmediateNumericUpDown _copiesUpDown;
		private Button _nextBtn;
		private Button _prevBtn;
		private Label _pageNumLbl;
		private GroupBox groupBox3;
		private PictureBox _orientationPic;
		private RadioButton _landscapeBtn;
		private RadioButton _portraitBtn;
		private RadioButton _normalRadio;
		private RadioButton _centerRadio;
		private RadioButton _scaleRadio;
		private GroupBox groupBox1;
		private GroupBox groupBox4;
		private RadioButton _allRadio;
		private Label label7;
		private ImmediateNumericUpDown _lastPageUpDown;
		private ImmediateNumericUpDown _firstPageUpDown;
		private RadioButton _pagesRadio;
		private RadioButton _curPageRadio;
		private Label label8;
		private CheckBox _partialPagesCheck;
		private GroupBox groupBox2;
		private ComboBox _qualityCombo;
		private Label _warningLbl;
		private RadioButton _perPageRadio;
        private CheckBox _cbxReverseOrder;
        private RadioButton _radioOddPages;
        private RadioButton _radioEvenPages;
		#endregion
		
        private PrintSetup()
		{
		}

		/// <summary>
		/// Every public constructor chains here, so the controls exist before any of them sets
		/// control state.
		/// </summary>
		private PrintSetup(AppMngr appMngr)
		{
			InitializeComponent();

			_appMngr = appMngr;
		}

		public PrintSetup(AppMngr appMngr, ProjectSys.MpsProject proj, bool recursive) : this(appMngr)
		{
			_partialPagesCheck.Visible = false;
			_perPageRadio.Visible = true;

			// Stops _perPageRadio_CheckedChanged from acting while the dialog has no page or
			// printer settings yet.
			_suppressOrientationCheck = true;

			_perPageRadio.Checked = true;

			_suppressOrientationCheck = false;

			// Opens the project's page records as atoms; it is disposed in Dispose.
			_mainWnd = new MainWindow(
				_appMngr,
				new ProjectSys.MpsContext(proj.DataManager as ProjectSys.MpsManager, _appMngr.ScriptEngine, null),
				new BasicMainWndHost());

			_allPageList = new System.Collections.Generic.List<IPrintItem>();
			// Fills _allPageList with the project's printable pages; recursive is passed straight
			// through.
			_appMngr.PrintMngr.GetProjectPages(proj, _mainWnd, _appMngr.AppUI.OpenWindows, _allPageList, recursive);

			_workingPageList = _allPageList;
            // The odd and even lists must exist before UpdateInterface checks their counts to
            // enable the odd and even radios.
            PopulateEvenOddPageLists();

			// For an empty project InitDialog is skipped, so _atomToPrint stays null and OnLoad
			// shows the error and closes the form.
			if (_workingPageList.Count == 0)
				return;

			// The first page sets up the preview and the starting orientation.
			InitDialog(GetPage(0));
		}

		/// <summary>
		/// Unlike the project constructor, this one never splits the page list, so the odd and even
		/// lists stay empty and UpdateInterface disables the odd, even, current-page and pages
		/// radios.
		/// </summary>
		public PrintSetup(AppMngr appMngr, ProjectSys.MpsPage pageRec, ProjectSys.MpsProject proj) : this(appMngr)
		{
			_partialPagesCheck.Visible = false;
			_perPageRadio.Visible = true;

			_suppressOrientationCheck = true;

			_perPageRadio.Checked = true;

			_suppressOrientationCheck = false;

			_mainWnd = new MainWindow(
				_appMngr,
				new ProjectSys.MpsContext(proj.DataManager as ProjectSys.MpsManager, _appMngr.ScriptEngine, null),
				new BasicMainWndHost());

			_allPageList = new System.Collections.Generic.List<IPrintItem>();
			_appMngr.PrintMngr.AddPageRecToPageList(pageRec, _mainWnd, _appMngr.AppUI.OpenWindows, _allPageList);

			_workingPageList = _allPageList;

			InitDialog(GetPage(0));
		}

		/// <summary>
		/// No page list is built, so the dialog runs in single-atom mode.
		/// </summary>
		public PrintSetup(AppMngr appMngr, PelteMex.Atom.Atom atomToPrint) : this(appMngr)
		{
			InitDialog(atomToPrint);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Closing here, before base.OnLoad, keeps the empty dialog from being shown.
			if (_atomToPrint == null)
			{
				MessageBox.Show("There are no pages in this project to print.", "Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
				return;
			}

			base.OnLoad (e);
		}

		private void _printBtn_Click(object sender, EventArgs e)
		{
			// Current page is sent as a one-page SomePages range in 1-based numbers: with preview
			// index 2, FromPage and ToPage are both 3.
			if (_curPageRadio.Checked)
			{
				_printerSettings.PrintRange = PrintRange.SomePages;
				_printerSettings.FromPage = _curPage + 1;
				_printerSettings.ToPage = _curPage + 1;
			}
			_printerSettings.Copies = (short)_copiesUpDown.Value;

			// For a monochrome printer, the resolution closest to 1200 replaces whatever the
			// quality combo chose.
			if (!_color)
			{
				PrinterResolution		pr;
				pr = PrintManager.FindClosestPrinterRes(_printerSettings, 1200);
				_printerSettings.DefaultPageSettings.PrinterResolution = pr;
			}

			PrintType	type;
			type = PrintType.Actual;
			// Actual is also the result when no size radio is checked.
			if (_normalRadio.Checked)
				type = PrintType.Actual;
			else if (_scaleRadio.Checked)
				type = PrintType.Scale;
			else if (_centerRadio.Checked)
				type = PrintType.Center;

			if (_workingPageList != null)
			{
                // make sure second half of booklet of even pages comes thru by setting final page value to total count
                if (_printerOddEvenSettings != EvenOddDefer.DeferToSettings)
                {
                    // With an even list of 5 items, ToPage becomes 5, whatever it was before.
                    _printerSettings.ToPage = _workingPageList.Count;
                }

				_appMngr.PrintMngr.Print(_workingPageList, type, _printerSettings, _partialPagesCheck.Checked, _perPageRadio.Checked);

                // With _allPageList null after this, Dispose skips its per-item atom disposal
                // loop.
                _oddList.Clear();
                _evenList.Clear();
                _workingPageList = null;
                _allPageList = null;
            }
			else
				_appMngr.PrintMngr.Print(_atomToPrint, type, _printerSettings, true, false);
		}

		/// <summary>
		/// Subscribed in InitDialog; closing leads to PrintSetup_FormClosed, which disposes the
		/// form.
		/// </summary>
		private void _appMngr_PrintingFinished(object sender, PrintEventArgs e)
		{
			Close();
		}

		private void _scaleRadio_CheckedChanged(object sender, EventArgs e)
		{
			// Radio groups raise CheckedChanged on both the old and the new radio; only the newly
			// checked one does the work.
			if (!_scaleRadio.Checked)
				return;

			_partialPagesCheck.Visible = false;
			TryShowClipWarning();

			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount);
		}

		private void _centerRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (!_centerRadio.Checked)
				return;

			_partialPagesCheck.Visible = false;
			TryShowClipWarning();

			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount);
		}

		private void _normalRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (!_normalRadio.Checked)
				return;

			// Print partial pages is only offered in page-list mode and only for Actual size.
			if (_workingPageList != null)
				_partialPagesCheck.Visible = true;
			TryShowClipWarning();

			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount);
		}

		private void _printerCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changing PrinterName means the caches and every part of the form must be refreshed,
			// including the quality list for the new printer.
			_printerSettings.PrinterName = (string)_printerCombo.SelectedItem;
			UpdateCachedVars();
			UpdateInterface(InterfacePiece.All);
		}

		private void _printerSetupBtn_Click(object sender, EventArgs e)
		{
			// The driver dialog has no owner window here; the caches and form are refreshed only
			// when the user accepts.
			if (OpenPrinterPropertiesDialog(_printerSettings, IntPtr.Zero))
			{
				UpdateCachedVars();
				UpdateInterface(InterfacePiece.All);
			}
		}

		private void _prevBtn_Click(object sender, EventArgs e)
		{
			// No range check here: UpdateInterface disables Previous at index 0 and Next at the
			// last page, and resets an out-of-range index to 0.
			_curPage--;
            // In page-list mode this swaps the preview atom before the preview is refreshed; in
            // single-atom mode it only moves to another tile.
            UpdatePreviewPage();
			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount);
		}

		private void _nextBtn_Click(object sender, EventArgs e)
		{
			_curPage++;
            UpdatePreviewPage();
			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount);
		}

		private void _portraitBtn_CheckedChanged(object sender, EventArgs e)
		{
			// The suppress flag is set while UpdateInterface checks this radio to match the
			// settings, so its own update is not written back.
			if (!_portraitBtn.Checked || _suppressOrientationCheck)
				return;

			_printerSettings.DefaultPageSettings.Landscape = false;
			UpdateCachedVars();
			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount | InterfacePiece.Orientation);
		}

		private void _landscapeBtn_CheckedChanged(object sender, EventArgs e)
		{
			if (!_landscapeBtn.Checked || _suppressOrientationCheck)
				return;

			_printerSettings.DefaultPageSettings.Landscape = true;
			UpdateCachedVars();
			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount | InterfacePiece.Orientation);
		}

		private void _perPageRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (!_perPageRadio.Checked || _suppressOrientationCheck)
				return;

			// Per Page makes orientation follow the current page's shape instead of a fixed
			// choice.
			TrySetOrientation(_atomToPrint, true);
			UpdateInterface(InterfacePiece.Preview | InterfacePiece.PageCount | InterfacePiece.Orientation);
		}

        private void _allRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (!_allRadio.Checked || _suppressRangeControls)
                return;

            // Each range radio resets the working list and goes back to the first page, so the
            // preview and count match the new selection.
            _printerOddEvenSettings = EvenOddDefer.DeferToSettings;
            _printerSettings.PrintRange = PrintRange.AllPages;
            _workingPageList = _allPageList;
            _curPage = 0;

            UpdatePreviewPage();
            UpdateInterface(InterfacePiece.All);
        }

		private void _curPageRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (!_curPageRadio.Checked || _suppressRangeControls)
				return;

			_printerOddEvenSettings = EvenOddDefer.DeferToSettings;
			// Uses the full list; the page actually printed is chosen from _curPage when Print is
			// clicked.
			_printerSettings.PrintRange = PrintRange.CurrentPage;
			_workingPageList = _allPageList;
			_curPage = 0;

			UpdatePreviewPage();
			UpdateInterface(InterfacePiece.All);
		}

		private void _pagesRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (!_pagesRadio.Checked || _suppressRangeControls)
				return;

			_printerOddEvenSettings = EvenOddDefer.DeferToSettings;
			_printerSettings.PrintRange = PrintRange.SomePages;
			_printerSettings.FromPage = (int)_firstPageUpDown.Value;
			// The spin box values are copied in because, while the Pages radio was off, their
			// handlers left the settings unchanged.
			_printerSettings.ToPage = (int)_lastPageUpDown.Value;
			_workingPageList = _allPageList;
			_curPage = 0;
		
			UpdatePreviewPage();
			UpdateInterface(InterfacePiece.All);
		}

        private void _radioOddPages_CheckedChanged(object sender, EventArgs e)
        {
            if (!_radioOddPages.Checked || _suppressRangeControls)
                return;

            _printerOddEvenSettings = EvenOddDefer.PrintOddPages;
            _printerSettings.PrintRange = PrintRange.SomePages;
            // Prints come from the odd sublist, so preview index 0 is page 1, index 1 is page 3,
            // and so on.
            _workingPageList = _oddList;
            _curPage = 0;

            UpdatePreviewPage();
            UpdateInterface(InterfacePiece.All);
        }

        private void _radioEvenPages_CheckedChanged(object sender, EventArgs e)
        {
            if (!_radioEvenPages.Checked || _suppressRangeControls)
                return;

            _printerOddEvenSettings = EvenOddDefer.PrintEvenPages;
            _printerSettings.PrintRange = PrintRange.SomePages;
            // The even sublist may be in reverse order, depending on the Print In Reverse Order
            // checkbox.
            _workingPageList = _evenList;
            _curPage = 0;

            UpdatePreviewPage();
            UpdateInterface(InterfacePiece.All);
        }

        private void _cbxReverseOrder_CheckedChanged(object sender, EventArgs e)
        {
            // Reversing only on a real state change keeps repeated events from undoing each other;
            // PopulateEvenOddPageLists relies on this when it sets the checkbox.
            if (_evenListIsReversed != _cbxReverseOrder.Checked)
            {
                _evenList.Reverse();
                _evenListIsReversed = _cbxReverseOrder.Checked;
            }

            _curPage = 0;

            // Same steps as UpdatePreviewPage: load page 0's atom, recheck the clip warning, and
            // adjust orientation in per-page mode.
            if (_workingPageList != null)
            {
                UpdateCurPrintAtom(GetPage(_curPage));
                TryShowClipWarning();
                if (_perPageRadio.Checked == true)
                {
                    TrySetOrientation(_atomToPrint, true);
                }
            }

            UpdateInterface(InterfacePiece.All);
        }

		private void _firstPageUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (_suppressRangeControls)
				return;

			int		page = (int)_firstPageUpDown.Value;
			// The last-page minimum follows the first page so the range cannot be inverted:
			// choosing first page 4 makes 4 the lowest allowed last page.
			_lastPageUpDown.Minimum = page;
			// The spin boxes can change while another range mode is active; only in Pages mode do
			// they write to the settings.
			if (_printerSettings.PrintRange == PrintRange.SomePages)
				_printerSettings.FromPage = page;
		}

		private void _lastPageUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (_suppressRangeControls)
				return;

			if (_printerSettings.PrintRange == PrintRange.SomePages)
				_printerSettings.ToPage = (int)_lastPageUpDown.Value;
		}

		private void _qualityCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_suppressPrintQualityControls)
				return;

			PrintResComboItem	selItem;
			selItem = _qualityCombo.SelectedItem as PrintResComboItem;
			// Items are always PrintResComboItem, but the cast guards against an empty selection.
			if (selItem != null)
				_printerSettings.DefaultPageSettings.PrinterResolution = selItem.Resolution;
		}

		private void PrintSetup_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Disposes as soon as the form closes, which also unsubscribes from PrintingFinished.
			Dispose(true);
		}

		private void UpdateInterface(InterfacePiece update)
		{
			if (_atomToPrint == null)
				return;

			if ((update & InterfacePiece.Orientation) != 0)
			{
				// Setting Checked below raises the orientation handlers; the flag keeps them from
				// changing Landscape again.
				_suppressOrientationCheck = true;

				if (_perPageRadio.Checked)
				{
					_orientationPic.Image = global::PelteMex.DesignerCore.Properties.Resources.portraitandlandscape;
				}
				else if (_printerSettings.DefaultPageSettings.Landscape)
				{
					_orientationPic.Image = Resource.landscape;
					_landscapeBtn.Checked = true;
				}
				else
				{
					_orientationPic.Image = Resource.portrait;
					_portraitBtn.Checked = true;
				}

				_suppressOrientationCheck = false;
			}

			if ((update & InterfacePiece.PageCount) != 0)
			{
				// List mode counts list items; Scale and Center always fit one atom on one page;
				// Actual size tiles the atom over printable areas.
				if (_workingPageList != null)
					_numPages = _workingPageList.Count;
				else if (!_normalRadio.Checked)
					_numPages = 1;
				
				else
				{

					Rectangle		printable = _printableArea;
					// A 1700 by 2200 atom on a 800 by 1000 printable area gives ceil(2.125)=3
					// columns and ceil(2.2)=3 rows, so 9 pages.
					double			xPages = Math.Ceiling((_atomToPrint.BoundingBox.Width / (double)printable.Width));
					double			yPages = Math.Ceiling((_atomToPrint.BoundingBox.Height / (double)printable.Height));
					_numPages = (int)(xPages * yPages);
				}

				// Keeps the index valid after the count shrinks, such as after switching to a
				// shorter sublist or to Scale.
				if (_curPage >= _numPages)
					_curPage = 0;

				_pageNumLbl.Text = "Page " + (_curPage + 1) + " of " + _numPages;

				if (_curPage <= 0)
					_prevBtn.Enabled = false;
				else
					_prevBtn.Enabled = true;

				if (_curPage + 1 >= _numPages)
					_nextBtn.Enabled = false;
				else
					_nextBtn.Enabled = true;

				// The range spin boxes cannot go past the current page count.
				_firstPageUpDown.Maximum = _numPages;
				_lastPageUpDown.Maximum = _numPages;
			}

			if ((update & InterfacePiece.PageRange) != 0)
			{
				// Checking a radio or setting a spin value below would otherwise run the range
				// handlers, which reset the working list and page.
				_suppressRangeControls = true;

                // Without at least one odd and one even page, the split modes and partial ranges
                // are switched off.
                if (_oddList.Count == 0 || _evenList.Count == 0)
                {
                    _curPageRadio.Enabled = false;
                    _pagesRadio.Enabled = false;
                    _radioOddPages.Enabled = false;
                    _radioEvenPages.Enabled = false;
                    _cbxReverseOrder.Visible = false;
                }
                else
                {
                    _radioOddPages.Enabled = true;
                    _radioEvenPages.Enabled = true;
                    _cbxReverseOrder.Visible = true;
                }

				bool		rangeEnabled = false;

                _cbxReverseOrder.Visible = false;

				// Only a plain SomePages range fills and enables the spin boxes; the odd and even
				// modes also use SomePages but leave the spin boxes disabled at 1.
				if (_printerSettings.PrintRange == PrintRange.SomePages && _printerOddEvenSettings == EvenOddDefer.DeferToSettings)
				{
					_firstPageUpDown.Value = _printerSettings.FromPage;
					_lastPageUpDown.Value = _printerSettings.ToPage;
					rangeEnabled = true;
					_pagesRadio.Checked = true;
				}
                else if (_printerSettings.PrintRange == PrintRange.SomePages && _printerOddEvenSettings == EvenOddDefer.PrintEvenPages)
                {
                    _firstPageUpDown.Value = 1;
                    _lastPageUpDown.Value = 1;
                    rangeEnabled = false;
                    _radioEvenPages.Checked = true;
                    _cbxReverseOrder.Visible = true;
                }
                else if (_printerSettings.PrintRange == PrintRange.SomePages && _printerOddEvenSettings == EvenOddDefer.PrintOddPages)
                {
                    _firstPageUpDown.Value = 1;
                    _lastPageUpDown.Value = 1;
                    rangeEnabled = false;
                    _radioOddPages.Checked = true;
                }
				else if (_printerSettings.PrintRange == PrintRange.CurrentPage)
					_curPageRadio.Checked = true;
				else
					_allRadio.Checked = true;

				_firstPageUpDown.Enabled = rangeEnabled;
				_lastPageUpDown.Enabled = rangeEnabled;
				_suppressRangeControls = false;
			}

			if ((update & InterfacePiece.PageSizeText) != 0)
			{
				_previewGroup.Text = "Preview  -  " + _paperName;
			}

			if ((update & InterfacePiece.PrintQuality) != 0)
			{
				_suppressPrintQualityControls = true;
				_qualityCombo.Items.Clear();

				PrinterSettings.PrinterResolutionCollection		resolutions;
				resolutions = _printerSettings.PrinterResolutions;
				bool			anyScaled = false;
				foreach (PrinterResolution pr in resolutions)
				{
					// First pass: if the printer reports any Custom (numeric dpi) resolution,
					// the second pass lists only those and leaves out kinds such as Draft or High.
					if (pr.Kind == PrinterResolutionKind.Custom)
					{
						anyScaled = true;
						break;
					}
				}
				foreach (PrinterResolution pr in resolutions)
				{
					// Custom resolutions are labelled by horizontal dpi: under 300 is Low, 300 to
					// 599 Normal, 600 and above High; 600 dpi shows as "High  (600 dpi)".
					if (pr.Kind == PrinterResolutionKind.Custom)
					{
						string		point = "";
						if (pr.X < 300)
							point = "Low";
						else if (pr.X >= 300 && pr.X < 600)
							point = "Normal";
						else if (pr.X >= 600)
							point = "High";
						PrintResComboItem	combo = new PrintResComboItem(string.Format("{0}  ({1} dpi)", point, pr.X.ToString()), pr);
						_qualityCombo.Items.Add(combo);
					}
					else if (!anyScaled)
					{
						PrintResComboItem	combo = new PrintResComboItem(pr.Kind.ToString(), pr);
						_qualityCombo.Items.Add(combo);
					}
				}
				// Default, at index 0, holds the resolution in effect now; selecting it under the
				// suppress flag leaves the settings unchanged.
				_qualityCombo.Items.Insert(0, new PrintResComboItem("Default", _printerSettings.DefaultPageSettings.PrinterResolution));
				
				_qualityCombo.SelectedIndex = 0;

				_suppressPrintQualityControls = false;
			}

			if ((update & InterfacePiece.Preview) != 0)
			{
				if (_printBuffer != null)
				{
					// The buffer is only rebuilt in _previewGroup_Paint, so freeing it and
					// invalidating forces a redraw with the new state.
					_printBuffer.Dispose();
					_printBuffer = null;
				}
				_previewGroup.Invalidate();
			}
		}

		private void InitDialog(Atom.Atom atomToPrint)
		{
			// The atom must be set first because TrySetOrientation reads its bounding box.
			UpdateCurPrintAtom(atomToPrint);

			_appMngr.PrintMngr.PrintingFinished += new System.Drawing.Printing.PrintEventHandler(_appMngr_PrintingFinished);
			_printerSettings = new PrinterSettings();

			// Use the orientation of the page at first.
			TrySetOrientation(atomToPrint, false);

			string		printerName = _printerSettings.PrinterName;
			foreach (string name in PrinterSettings.InstalledPrinters)
			{
				int		index = _printerCombo.Items.Add(name);
				// Selecting the matching printer runs _printerCombo_SelectedIndexChanged, which
				// fills the caches and refreshes all parts; when no name matches, that refresh
				// does not happen here.
				if (String.Compare(name, printerName) == 0)
					_printerCombo.SelectedIndex = index;
			}

			TryShowClipWarning();
		}

		private void UpdateCachedVars()
		{
			// The printable area is computed after PrintManager prepares the settings, so it
			// reflects the current paper and orientation.
			PrintManager.InitPrinterSettings(_printerSettings);
			_printableArea = PrintManager.GetPrintableArea(_printerSettings.DefaultPageSettings, _appMngr.DPI, true);

			_paperSize = _printerSettings.DefaultPageSettings.Bounds;
			_paperName = _printerSettings.DefaultPageSettings.PaperSize.PaperName;
			_color = _printerSettings.DefaultPageSettings.Color;
		}

        /// <summary>
        /// Items alternate between lists: pages A B C D E give odd A C E and even B D, and the even
        /// list is then reversed to D B.
        /// </summary>
        private void PopulateEvenOddPageLists()
        {
            _oddList.Clear();
            _evenList.Clear();

            if (_allPageList != null)
            {
                bool isOdd = true;
                foreach (IPrintItem item in _allPageList)
                {
                    if (isOdd)
                    {
                        _oddList.Add(item);
                    }
                    else
                    {
                        _evenList.Add(item);
                    }
                    isOdd = !isOdd;
                }
            }

            _evenList.Reverse();
            _evenListIsReversed = true;
            // The checkbox is set to match the flag, so its handler sees no difference and does
            // not reverse the list again.
            _cbxReverseOrder.Checked = _evenListIsReversed;
        }

		private void UpdatePreviewPage()
		{
			if (_workingPageList != null)
			{
				UpdateCurPrintAtom(GetPage(_curPage));
				TryShowClipWarning();
				// In per-page mode each page can flip the orientation, which also refreshes the
				// cached printable area.
				if (_perPageRadio.Checked == true)
				{
					TrySetOrientation(_atomToPrint, true);

				}
			}
		}

		private void UpdateCurPrintAtom(Atom.Atom atomToPrint)
		{
			// A null atom keeps the current atom and bitmaps unchanged.
			if (atomToPrint == null)
				return;

            // The old bitmaps are freed before the new atom is rendered, so nothing leaks when
            // pages change.
            if (_previewBitmap != null)
            {
                _previewBitmap.Dispose();
            }
            _previewBitmap = null;
            if (_previewBitmapGrayScale != null)
            {
                _previewBitmapGrayScale.Dispose();
            }
            _previewBitmapGrayScale = null;

			_atomToPrint = atomToPrint;
			_previewBitmap = _atomToPrint.CreateBitmap();
            // With no bitmap the grayscale copy stays null, and the paint code draws a blank page.
            if (_previewBitmap == null)
                return;

            // make a grayscale version
            _previewBitmapGrayScale = new Bitmap(_previewBitmap.Width, _previewBitmap.Height);
            Graphics g = Graphics.FromImage(_previewBitmapGrayScale);

            // conversion to gray
            System.Drawing.Imaging.ColorMatrix cMatrix =
                new System.Drawing.Imaging.ColorMatrix(
                                                           new float[][]{
                                                                            new float[]{.5F, .5F, .5F, 0, 0}, 
                                                                            new float[]{.5F, .5F, .5F, 0, 0},  
                                                                            new float[]{.5F, .5F, .5F, 0, 0},  
                                                                            new float[]{0, 0, 0, 1, 0, 0}, 
                                                                            new float[]{0, 0, 0, 0, 1, 0}, 
                                                                            new float[]{0, 0, 0, 0, 0, 1}});
     
            System.Drawing.Imaging.ImageAttributes atr = new System.Drawing.Imaging.ImageAttributes();
            atr.SetColorMatrix(cMatrix);
            g.DrawImage(_previewBitmap, new Rectangle(0, 0, _previewBitmap.Width, _previewBitmap.Height), 0, 0, _previewBitmap.Width, _previewBitmap.Height, GraphicsUnit.Pixel, atr);
            g.Dispose();
		}

		private void TryShowClipWarning()
		{
			// The warning only applies to Center, the only mode that can clip; the other modes
			// tile or scale the atom.
			if (!_centerRadio.Checked)
			{
				_warningLbl.Visible = false;
				return;
			}

			bool		needWarn = false;
			if (_atomToPrint != null)
			{
				// It is shown when the atom is larger than the printable area in either direction.
				if (_atomToPrint.BoundingBox.Width > _printableArea.Width ||
					_atomToPrint.BoundingBox.Height > _printableArea.Height)
					needWarn = true;
			}

			_warningLbl.Visible = needWarn;
		}

		private void TrySetOrientation(Atom.Atom atomToPrint, bool update)
		{
			if (atomToPrint == null)
				return;

			bool		landscape = false;
			// Only a wider-than-tall atom gets landscape; a square atom stays portrait.
			if (atomToPrint.BoundingBox.Width > atomToPrint.BoundingBox.Height)
				landscape = true;

			// Settings and caches are changed only when the orientation really differs.
			if (_printerSettings.DefaultPageSettings.Landscape != landscape)
			{
				_printerSettings.DefaultPageSettings.Landscape = landscape;
				if (update)
					UpdateCachedVars();
			}
		}

		private Page GetPage(int pageNum)
		{
			// Out-of-range indices and single-atom mode give null, which UpdateCurPrintAtom
			// ignores.
			if (_workingPageList == null || pageNum < 0 || pageNum >= _workingPageList.Count)
				return null;

			return GetPage(_workingPageList[pageNum]);
		}

		private Page GetPage(IPrintItem printItem)
		{
			// Items whose atom is not a Page give null.
			return printItem.GetPrintAtom() as Page;
		}

		private Page GetPage(ProjectSys.MpsPage pageRec)
		{
			if (pageRec == null)
				return null;

			// The window is created on first use with a NullMainWndHost owned by this dialog, and
			// then reused.
			if (_mainWnd == null)
			{
				ProjectSys.MpsManager	mgr = pageRec.DataManager as ProjectSys.MpsManager;
				if (mgr == null)
					return null;

				_mainWnd = new MainWindow(
					_appMngr,
					new ProjectSys.MpsContext(mgr, _appMngr.ScriptEngine, null),
					new NullMainWndHost(this));
			}

			Atom.Page		page = Atom.Page.OpenPage(_mainWnd, pageRec);
			if (page == null)
				return null;

			return page;
		}

		private void _previewGroup_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle			mainRect;
			mainRect = _previewGroup.ClientRectangle;
			// The preview image is inset inside the group box: 10 pixels on each side, 30 at the
			// top for the caption and 10 at the bottom.
			mainRect.X += 10;
			mainRect.Y += 30;
			mainRect.Width -= 20;
			mainRect.Height -= 40;

			// Seven pixels are kept for the page frame drawn around the buffer.
			Size		maxsize = new Size(mainRect.Width - 7, mainRect.Height - 7);
			if (_printBuffer == null)
			{
				Rectangle	printableArea = _printableArea;
				Rectangle	paperSize = _paperSize;

				Unit		paperUnitW, paperUnitH;
				// The paper bounds are converted to pixels with Unit, treating the values as
				// thousandths.
				paperUnitW = new Unit(paperSize.Width, UnitType.Thousandth);
				paperUnitH = new Unit(paperSize.Height, UnitType.Thousandth);

				Rectangle	paperRect = new Rectangle(0, 0,
					(int)paperUnitW.To(UnitType.Pixels).Value,
					(int)paperUnitH.To(UnitType.Pixels).Value);
				// The buffer keeps the paper's aspect ratio, fitted inside maxsize.
				Rectangle	pictRect = Common.AspectRect(paperRect.Width, paperRect.Height, maxsize.Width, maxsize.Height);

				// Scaled page bitmap
				pictRect.X = 0;
				pictRect.Y = 0;

				_printBuffer = new Bitmap(pictRect.Width, pictRect.Height);

				Graphics		g;
				g = Graphics.FromImage(_printBuffer);

				g.FillRectangle(Brushes.White, pictRect);

                // Calc scale wrt the new pictRect dims in pixels and position
				float	xScale = pictRect.Width / (float)paperRect.Width;
				float	yScale = pictRect.Height / (float)paperRect.Height;

				// Print area on new pic rect dims
				Rectangle	bmpRect = new Rectangle(
					(int)(printableArea.X * xScale),
					(int)(printableArea.Y * yScale),
					(int)(printableArea.Width * xScale),
					(int)(printableArea.Height * yScale));

				// Create an empty destination rect with dims of printable area
				// and then scale wrt the actual atom frame
				Rectangle	destRect;
				Rectangle	sourceRect;
				if (_scaleRadio.Checked)
				{
					// Scale fits the whole bitmap into the printable rectangle, keeping its aspect
					// ratio and aligned to the top left.
					destRect = Common.AspectRect(
						_atomToPrint.BoundingBox.Width,
						_atomToPrint.BoundingBox.Height,
						bmpRect,
						HorizontalJust.Left,
						VerticalJust.Top);

					sourceRect = _previewBitmap == null ? Rectangle.Empty : new Rectangle(0, 0, _previewBitmap.Width, _previewBitmap.Height);
				}
				else if (_centerRadio.Checked)
				{
					// Center draws the atom at paper scale, centred on the printable area, with
					// anything outside it clipped away.
					g.SetClip(bmpRect);
					int			xsize = (int)(_atomToPrint.BoundingBox.Width * xScale);
					int			ysize = (int)(_atomToPrint.BoundingBox.Height * yScale);
					int			xpos = bmpRect.X + (bmpRect.Width - xsize) / 2;
					int			ypos = bmpRect.Y + (bmpRect.Height - ysize) / 2;

					destRect = new Rectangle(xpos, ypos, xsize, ysize);
					sourceRect = _previewBitmap == null ? Rectangle.Empty : new Rectangle(0, 0, _previewBitmap.Width, _previewBitmap.Height);
				}
				else
				{
					destRect = bmpRect;

					// Actual shows one printable-sized tile of the bitmap; with 3 columns, tile 4
					// starts at column 1, row 1 (x = 1 width, y = 1 height).
					int			totalPages = (int)Math.Ceiling((_atomToPrint.BoundingBox.Width / (double)printableArea.Width));
					int			totalYPages = (int)Math.Ceiling((_atomToPrint.BoundingBox.Height / (double)printableArea.Height));
					int			nPageNum = _curPage;
					// In page-list mode _curPage chooses the page rather than a tile, so the first
					// tile is shown.
					if (_workingPageList != null)
						nPageNum = 0;

					int			xPos = (nPageNum % totalPages) * printableArea.Width;
					int			yPos = (nPageNum / totalPages) * printableArea.Height;

					sourceRect = new Rectangle(xPos, yPos, printableArea.Width, printableArea.Height);
				}

				// Colour printers get the colour bitmap; otherwise the gray copy is used, and the
				// colour one only if no gray copy exists.
				if (_previewBitmap != null && (_color || _previewBitmapGrayScale == null))
                    g.DrawImage(_previewBitmap, destRect, sourceRect, GraphicsUnit.Pixel);
                else if (_previewBitmapGrayScale != null)
                    g.DrawImage(_previewBitmapGrayScale, destRect, sourceRect, GraphicsUnit.Pixel);
 
				g.Dispose();
			}

			if (_printBuffer != null)
			{
				// The buffer is centred in mainRect inside a nine-slice page frame.
				WinControl.DrawFramedImage(e.Graphics,
					new WinControl.ImgFrame(Resource.PageFrame, new Padding(6, 6, 6, 6), new Padding(1, 1, 6, 6)),
					_printBuffer,
					mainRect,
					HorizontalJust.Center,
					VerticalJust.Center);
			}

		}

		#region Printer Dialog
		public bool OpenPrinterPropertiesDialog(PrinterSettings printerSettings, IntPtr pHandle)
		{
			// Retrieve the handle to the PrinterSettings's DEVMODE
			IntPtr hDevMode = printerSettings.GetHdevmode();

			// Lock the handle to get a valid pointer to the DEVMODE
			IntPtr pDevMode = GlobalLock(hDevMode);

			// Get the needed size of the buffer that will hold the user modified settings
			int fMode = 0;
			// Called with no buffers, DocumentProperties returns the DEVMODE size this printer
			// needs.
			int sizeNeeded = DocumentProperties(
				pHandle,
				IntPtr.Zero,
				printerSettings.PrinterName,
				IntPtr.Zero,
				IntPtr.Zero,
				fMode); // 0 to get the size of the devmode needed

			// Allocate a buffer larger if needed, retrieve the new settings, and unlock the buffer
			IntPtr pDevModeNew = Marshal.AllocHGlobal(sizeNeeded);
			fMode = DM_OUT_BUFFER; // Any values other than DM_OUT_BUFFER are ignored
			// Opens the driver's properties dialog, seeded from the current DEVMODE and writing
			// into the new buffer; 1 means the user accepted.
			int Result = DocumentProperties(
				pHandle,
				IntPtr.Zero,
				printerSettings.PrinterName,
				pDevModeNew,
				pDevMode,
				fMode);
			// The input DEVMODE is only needed during the call above, so it is unlocked right
			// after.
			GlobalUnlock(hDevMode);

			// Store the new DEVMODE data back to the PrinterSettings object and update the PageSettings object
			if (Result == 1)
			{
				// Both the printer and the default page settings take the new DEVMODE, so paper
				// and orientation changes reach the cached values.
				printerSettings.SetHdevmode(pDevModeNew);
				printerSettings.DefaultPageSettings.SetHdevmode(pDevModeNew);
			}

			// Free the memory created by "GlobalAlloc()"
			GlobalFree(hDevMode);
			Marshal.FreeHGlobal(pDevModeNew);
			if (Result == 1) return true;
			return false;
		}

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr hMem);
		[DllImport("kernel32.dll")]
		static extern bool GlobalUnlock(IntPtr hMem);
		[DllImport("kernel32.dll")]
		static extern bool GlobalFree(IntPtr hMem);
		[DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW",
		 SetLastError = true, ExactSpelling = true,
		 CallingConvention = CallingConvention.StdCall)]
		static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
		 [MarshalAs(UnmanagedType.LPWStr)]
		 string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
		#endregion

		#region IDisposable Members
		protected override void Dispose(bool disposing)
		{
			// Removing the handler keeps PrintManager from holding on to or closing a disposed
			// dialog.
			_appMngr.PrintMngr.PrintingFinished -= new System.Drawing.Printing.PrintEventHandler(_appMngr_PrintingFinished);

			// Cleanup page items used by multiple files.
			if (_allPageList != null)
			{
				foreach (IPrintItem item in _allPageList)
				{
					Atom.Atom pg = item.GetPrintAtom();

					// Only atoms marked ShouldDisposeAtom are disposed; the rest belong to other
					// owners, such as open windows.
					if (pg != null && item.ShouldDisposeAtom)
						pg.Dispose();
				}

				_workingPageList = null;
                _evenList.Clear();
                _oddList.Clear();
				_allPageList = null;
			}

			if (_mainWnd != null)
				_mainWnd.Dispose();
			_mainWnd = null;

			if (_previewBitmap != null)
				_previewBitmap.Dispose();
			_previewBitmap = null;

            if (_previewBitmapGrayScale != null)
                _previewBitmapGrayScale.Dispose();
            _previewBitmapGrayScale = null;

			if (_printBuffer != null)
				_printBuffer.Dispose();
			_printBuffer = null;

			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Designer layout: Center and All start checked, and Per Page and Print partial pages stay
		/// hidden until a constructor or the Actual radio shows them.
		/// </summary>
		private void InitializeComponent()
		{
            this._previewGroup = new System.Windows.Forms.GroupBox();
            this._printerCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._printerSetupBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._printBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._nextBtn = new System.Windows.Forms.Button();
            this._prevBtn = new System.Windows.Forms.Button();
            this._pageNumLbl = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._perPageRadio = new System.Windows.Forms.RadioButton();
            this._orientationPic = new System.Windows.Forms.PictureBox();
            this._landscapeBtn = new System.Windows.Forms.RadioButton();
            this._portraitBtn = new System.Windows.Forms.RadioButton();
            this._normalRadio = new System.Windows.Forms.RadioButton();
            this._centerRadio = new System.Windows.Forms.RadioButton();
            this._scaleRadio = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._warningLbl = new System.Windows.Forms.Label();
            this._partialPagesCheck = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this._cbxReverseOrder = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this._radioOddPages = new System.Windows.Forms.RadioButton();
            this._radioEvenPages = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this._lastPageUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._firstPageUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._pagesRadio = new System.Windows.Forms.RadioButton();
            this._curPageRadio = new System.Windows.Forms.RadioButton();
            this._allRadio = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._qualityCombo = new System.Windows.Forms.ComboBox();
            this._copiesUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lastPageUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._firstPageUpDown)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._copiesUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _previewGroup
            // 
            this._previewGroup.Location = new System.Drawing.Point(12, 12);
            this._previewGroup.Name = "_previewGroup";
            this._previewGroup.Size = new System.Drawing.Size(500, 502);
            this._previewGroup.TabIndex = 0;
            this._previewGroup.TabStop = false;
            this._previewGroup.Text = "Preview";
            this._previewGroup.Paint += new System.Windows.Forms.PaintEventHandler(this._previewGroup_Paint);
            // 
            // _printerCombo
            // 
            this._printerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._printerCombo.FormattingEnabled = true;
            this._printerCombo.Location = new System.Drawing.Point(561, 12);
            this._printerCombo.Name = "_printerCombo";
            this._printerCombo.Size = new System.Drawing.Size(215, 21);
            this._printerCombo.TabIndex = 0;
            this._printerCombo.SelectedIndexChanged += new System.EventHandler(this._printerCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(515, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Printer:";
            // 
            // _printerSetupBtn
            // 
            this._printerSetupBtn.Location = new System.Drawing.Point(691, 39);
            this._printerSetupBtn.Name = "_printerSetupBtn";
            this._printerSetupBtn.Size = new System.Drawing.Size(85, 23);
            this._printerSetupBtn.TabIndex = 1;
            this._printerSetupBtn.Text = "Printer Setup...";
            this._printerSetupBtn.UseVisualStyleBackColor = true;
            this._printerSetupBtn.Click += new System.EventHandler(this._printerSetupBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(515, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Copies:";
            // 
            // _printBtn
            // 
            this._printBtn.Location = new System.Drawing.Point(626, 520);
            this._printBtn.Name = "_printBtn";
            this._printBtn.Size = new System.Drawing.Size(75, 23);
            this._printBtn.TabIndex = 9;
            this._printBtn.Text = "Print";
            this._printBtn.UseVisualStyleBackColor = true;
            this._printBtn.Click += new System.EventHandler(this._printBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(707, 520);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 10;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _nextBtn
            // 
            this._nextBtn.Location = new System.Drawing.Point(295, 520);
            this._nextBtn.Name = "_nextBtn";
            this._nextBtn.Size = new System.Drawing.Size(75, 23);
            this._nextBtn.TabIndex = 8;
            this._nextBtn.Text = "Next";
            this._nextBtn.UseVisualStyleBackColor = true;
            this._nextBtn.Click += new System.EventHandler(this._nextBtn_Click);
            // 
            // _prevBtn
            // 
            this._prevBtn.Location = new System.Drawing.Point(146, 520);
            this._prevBtn.Name = "_prevBtn";
            this._prevBtn.Size = new System.Drawing.Size(75, 23);
            this._prevBtn.TabIndex = 7;
            this._prevBtn.Text = "Previous";
            this._prevBtn.UseVisualStyleBackColor = true;
            this._prevBtn.Click += new System.EventHandler(this._prevBtn_Click);
            // 
            // _pageNumLbl
            // 
            this._pageNumLbl.AutoSize = true;
            this._pageNumLbl.Location = new System.Drawing.Point(227, 524);
            this._pageNumLbl.Name = "_pageNumLbl";
            this._pageNumLbl.Size = new System.Drawing.Size(62, 13);
            this._pageNumLbl.TabIndex = 14;
            this._pageNumLbl.Text = "Page 1 of 1";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._perPageRadio);
            this.groupBox3.Controls.Add(this._orientationPic);
            this.groupBox3.Controls.Add(this._landscapeBtn);
            this.groupBox3.Controls.Add(this._portraitBtn);
            this.groupBox3.Location = new System.Drawing.Point(518, 298);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(264, 89);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Orientation";
            // 
            // _perPageRadio
            // 
            this._perPageRadio.AutoSize = true;
            this._perPageRadio.Location = new System.Drawing.Point(92, 66);
            this._perPageRadio.Name = "_perPageRadio";
            this._perPageRadio.Size = new System.Drawing.Size(69, 17);
            this._perPageRadio.TabIndex = 3;
            this._perPageRadio.TabStop = true;
            this._perPageRadio.Text = "Per Page";
            this._perPageRadio.UseVisualStyleBackColor = true;
            this._perPageRadio.Visible = false;
            this._perPageRadio.CheckedChanged += new System.EventHandler(this._perPageRadio_CheckedChanged);
            // 
            // _orientationPic
            // 
            this._orientationPic.Location = new System.Drawing.Point(6, 19);
            this._orientationPic.Name = "_orientationPic";
            this._orientationPic.Size = new System.Drawing.Size(72, 62);
            this._orientationPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this._orientationPic.TabIndex = 2;
            this._orientationPic.TabStop = false;
            // 
            // _landscapeBtn
            // 
            this._landscapeBtn.AutoSize = true;
            this._landscapeBtn.Location = new System.Drawing.Point(92, 42);
            this._landscapeBtn.Name = "_landscapeBtn";
            this._landscapeBtn.Size = new System.Drawing.Size(78, 17);
            this._landscapeBtn.TabIndex = 1;
            this._landscapeBtn.TabStop = true;
            this._landscapeBtn.Text = "Landscape";
            this._landscapeBtn.UseVisualStyleBackColor = true;
            this._landscapeBtn.CheckedChanged += new System.EventHandler(this._landscapeBtn_CheckedChanged);
            // 
            // _portraitBtn
            // 
            this._portraitBtn.AutoSize = true;
            this._portraitBtn.Location = new System.Drawing.Point(92, 20);
            this._portraitBtn.Name = "_portraitBtn";
            this._portraitBtn.Size = new System.Drawing.Size(58, 17);
            this._portraitBtn.TabIndex = 0;
            this._portraitBtn.TabStop = true;
            this._portraitBtn.Text = "Portrait";
            this._portraitBtn.UseVisualStyleBackColor = true;
            this._portraitBtn.CheckedChanged += new System.EventHandler(this._portraitBtn_CheckedChanged);
            // 
            // _normalRadio
            // 
            this._normalRadio.AutoSize = true;
            this._normalRadio.Location = new System.Drawing.Point(6, 23);
            this._normalRadio.Name = "_normalRadio";
            this._normalRadio.Size = new System.Drawing.Size(55, 17);
            this._normalRadio.TabIndex = 0;
            this._normalRadio.Text = "Actual";
            this._normalRadio.UseVisualStyleBackColor = true;
            this._normalRadio.CheckedChanged += new System.EventHandler(this._normalRadio_CheckedChanged);
            // 
            // _centerRadio
            // 
            this._centerRadio.AutoSize = true;
            this._centerRadio.Checked = true;
            this._centerRadio.Location = new System.Drawing.Point(6, 69);
            this._centerRadio.Name = "_centerRadio";
            this._centerRadio.Size = new System.Drawing.Size(56, 17);
            this._centerRadio.TabIndex = 2;
            this._centerRadio.TabStop = true;
            this._centerRadio.Text = "Center";
            this._centerRadio.UseVisualStyleBackColor = true;
            this._centerRadio.CheckedChanged += new System.EventHandler(this._centerRadio_CheckedChanged);
            // 
            // _scaleRadio
            // 
            this._scaleRadio.AutoSize = true;
            this._scaleRadio.Location = new System.Drawing.Point(6, 46);
            this._scaleRadio.Name = "_scaleRadio";
            this._scaleRadio.Size = new System.Drawing.Size(75, 17);
            this._scaleRadio.TabIndex = 1;
            this._scaleRadio.Text = "Scale to fit";
            this._scaleRadio.UseVisualStyleBackColor = true;
            this._scaleRadio.CheckedChanged += new System.EventHandler(this._scaleRadio_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._warningLbl);
            this.groupBox1.Controls.Add(this._partialPagesCheck);
            this.groupBox1.Controls.Add(this._normalRadio);
            this.groupBox1.Controls.Add(this._scaleRadio);
            this.groupBox1.Controls.Add(this._centerRadio);
            this.groupBox1.Location = new System.Drawing.Point(518, 403);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 101);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Print Size";
            // 
            // _warningLbl
            // 
            this._warningLbl.ForeColor = System.Drawing.Color.Red;
            this._warningLbl.Location = new System.Drawing.Point(81, 71);
            this._warningLbl.Name = "_warningLbl";
            this._warningLbl.Size = new System.Drawing.Size(177, 28);
            this._warningLbl.TabIndex = 4;
            this._warningLbl.Text = "Parts of the page are outside of the printable area.";
            this._warningLbl.Visible = false;
            // 
            // _partialPagesCheck
            // 
            this._partialPagesCheck.AutoSize = true;
            this._partialPagesCheck.Location = new System.Drawing.Point(148, 23);
            this._partialPagesCheck.Name = "_partialPagesCheck";
            this._partialPagesCheck.Size = new System.Drawing.Size(110, 17);
            this._partialPagesCheck.TabIndex = 3;
            this._partialPagesCheck.Text = "Print partial pages";
            this._partialPagesCheck.UseVisualStyleBackColor = true;
            this._partialPagesCheck.Visible = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._cbxReverseOrder);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this._radioOddPages);
            this.groupBox4.Controls.Add(this._radioEvenPages);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this._lastPageUpDown);
            this.groupBox4.Controls.Add(this._firstPageUpDown);
            this.groupBox4.Controls.Add(this._pagesRadio);
            this.groupBox4.Controls.Add(this._curPageRadio);
            this.groupBox4.Controls.Add(this._allRadio);
            this.groupBox4.Location = new System.Drawing.Point(518, 133);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(264, 149);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Print Range";
            // 
            // _cbxReverseOrder
            // 
            this._cbxReverseOrder.AutoSize = true;
            this._cbxReverseOrder.Checked = true;
            this._cbxReverseOrder.CheckState = System.Windows.Forms.CheckState.Checked;
            this._cbxReverseOrder.Location = new System.Drawing.Point(124, 92);
            this._cbxReverseOrder.Name = "_cbxReverseOrder";
            this._cbxReverseOrder.Size = new System.Drawing.Size(131, 17);
            this._cbxReverseOrder.TabIndex = 9;
            this._cbxReverseOrder.Text = "Print In Reverse Order";
            this._cbxReverseOrder.UseVisualStyleBackColor = true;
            this._cbxReverseOrder.CheckedChanged += new System.EventHandler(this._cbxReverseOrder_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(81, 119);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(30, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "from:";
            // 
            // _radioOddPages
            // 
            this._radioOddPages.AutoSize = true;
            this._radioOddPages.Location = new System.Drawing.Point(6, 69);
            this._radioOddPages.Name = "_radioOddPages";
            this._radioOddPages.Size = new System.Drawing.Size(78, 17);
            this._radioOddPages.TabIndex = 7;
            this._radioOddPages.Text = "Odd Pages";
            this._radioOddPages.UseVisualStyleBackColor = true;
            this._radioOddPages.CheckedChanged += new System.EventHandler(this._radioOddPages_CheckedChanged);
            // 
            // _radioEvenPages
            // 
            this._radioEvenPages.AutoSize = true;
            this._radioEvenPages.Location = new System.Drawing.Point(6, 92);
            this._radioEvenPages.Name = "_radioEvenPages";
            this._radioEvenPages.Size = new System.Drawing.Size(83, 17);
            this._radioEvenPages.TabIndex = 8;
            this._radioEvenPages.Text = "Even Pages";
            this._radioEvenPages.UseVisualStyleBackColor = true;
            this._radioEvenPages.CheckedChanged += new System.EventHandler(this._radioEvenPages_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(183, 119);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(19, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "to:";
            // 
            // _lastPageUpDown
            // 
            this._lastPageUpDown.Enabled = false;
            this._lastPageUpDown.Location = new System.Drawing.Point(204, 116);
            this._lastPageUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._lastPageUpDown.Name = "_lastPageUpDown";
            this._lastPageUpDown.Size = new System.Drawing.Size(51, 20);
            this._lastPageUpDown.TabIndex = 4;
            this._lastPageUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._lastPageUpDown.ValueChanged += new System.EventHandler(this._lastPageUpDown_ValueChanged);
            // 
            // _firstPageUpDown
            // 
            this._firstPageUpDown.Enabled = false;
            this._firstPageUpDown.Location = new System.Drawing.Point(114, 116);
            this._firstPageUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._firstPageUpDown.Name = "_firstPageUpDown";
            this._firstPageUpDown.Size = new System.Drawing.Size(51, 20);
            this._firstPageUpDown.TabIndex = 3;
            this._firstPageUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._firstPageUpDown.ValueChanged += new System.EventHandler(this._firstPageUpDown_ValueChanged);
            // 
            // _pagesRadio
            // 
            this._pagesRadio.AutoSize = true;
            this._pagesRadio.Location = new System.Drawing.Point(6, 115);
            this._pagesRadio.Name = "_pagesRadio";
            this._pagesRadio.Size = new System.Drawing.Size(55, 17);
            this._pagesRadio.TabIndex = 2;
            this._pagesRadio.Text = "Pages";
            this._pagesRadio.UseVisualStyleBackColor = true;
            this._pagesRadio.CheckedChanged += new System.EventHandler(this._pagesRadio_CheckedChanged);
            // 
            // _curPageRadio
            // 
            this._curPageRadio.AutoSize = true;
            this._curPageRadio.Location = new System.Drawing.Point(6, 46);
            this._curPageRadio.Name = "_curPageRadio";
            this._curPageRadio.Size = new System.Drawing.Size(87, 17);
            this._curPageRadio.TabIndex = 1;
            this._curPageRadio.Text = "Current Page";
            this._curPageRadio.UseVisualStyleBackColor = true;
            this._curPageRadio.CheckedChanged += new System.EventHandler(this._curPageRadio_CheckedChanged);
            // 
            // _allRadio
            // 
            this._allRadio.AutoSize = true;
            this._allRadio.Checked = true;
            this._allRadio.Location = new System.Drawing.Point(6, 23);
            this._allRadio.Name = "_allRadio";
            this._allRadio.Size = new System.Drawing.Size(36, 17);
            this._allRadio.TabIndex = 0;
            this._allRadio.TabStop = true;
            this._allRadio.Text = "All";
            this._allRadio.UseVisualStyleBackColor = true;
            this._allRadio.CheckedChanged += new System.EventHandler(this._allRadio_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._qualityCombo);
            this.groupBox2.Location = new System.Drawing.Point(518, 67);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(258, 50);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Quality";
            // 
            // _qualityCombo
            // 
            this._qualityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._qualityCombo.FormattingEnabled = true;
            this._qualityCombo.Location = new System.Drawing.Point(6, 19);
            this._qualityCombo.Name = "_qualityCombo";
            this._qualityCombo.Size = new System.Drawing.Size(239, 21);
            this._qualityCombo.TabIndex = 0;
            this._qualityCombo.SelectedIndexChanged += new System.EventHandler(this._qualityCombo_SelectedIndexChanged);
            // 
            // _copiesUpDown
            // 
            this._copiesUpDown.Location = new System.Drawing.Point(563, 39);
            this._copiesUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._copiesUpDown.Name = "_copiesUpDown";
            this._copiesUpDown.Size = new System.Drawing.Size(65, 20);
            this._copiesUpDown.TabIndex = 2;
            this._copiesUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // PrintSetup
            // 
            this.AcceptButton = this._printBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(794, 555);
            this.Controls.Add(this._printerSetupBtn);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this._printerCombo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._copiesUpDown);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._pageNumLbl);
            this.Controls.Add(this._prevBtn);
            this.Controls.Add(this._nextBtn);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._printBtn);
            this.Controls.Add(this._previewGroup);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintSetup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print Setup";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PrintSetup_FormClosed);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lastPageUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._firstPageUpDown)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._copiesUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
