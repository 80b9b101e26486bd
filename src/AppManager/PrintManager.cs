using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using ProjectSys;
using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.AppManager
{
    public class PrintManager
    {
        #region Private Member Vars
        /// <summary>
        /// Snapshot of an atom's DC, parent, bounds, scale and offset taken before printing and
        /// restored after its last sheet.
        /// </summary>
        protected class PageState
        {
            private AtomDC prevDC;
            private AtomOpen prevParent;
            private Rectangle prevBounds = Rectangle.Empty;
            private PointF prevScale = new PointF(1,1);
            private Point prevOffset;

            public PageState(Atom.Atom atom)
            {
                prevDC = atom.MainWindow.DC;
                prevParent = atom.Parent;
                prevBounds = atom.BoundingBox;
                prevScale = atom.Scale;
                prevOffset = atom.Offset;
            }
            public void SetState(Atom.Atom atom)
            {
                atom.MainWindow.DC = prevDC;
                // Offset and scale are restored together through SetTransform.
                // Before the parent, so the printing scale never reaches the designer's scroll bars.
                atom.SetTransform(prevOffset, prevScale);
                atom.Parent = prevParent;
                atom.BoundingBox = prevBounds;
            }
        }
        /// <summary>
        /// Non-null only while one atom is partway through its sheets; keeps its original state
        /// across PrintPage calls.
        /// </summary>
        private PageState _multiPageState;
		/// <summary>
		/// One-based sheet counter within the current atom, used for the from/to page range.
		/// </summary>
		private int		_printDocPage = 1;

        private AppMngr _appMngr = null;
        private PrintDocument _printDoc = null;
        private PrintType _printType = PrintType.Actual;
        /// <summary>
        /// Top-left of the part of the atom that the next sheet prints, in screen DPI units.
        /// </summary>
        private int _printDocXPos = 0;
        private int _printDocYPos = 0;
        /// <summary>
        /// Guards against a second print job while one is running.
        /// </summary>
        private bool _isPrinting = false;
        private bool _useDimForOrientation = false;

		List<IPrintItem> _itemsToPrint = null;
		int _curPrintItemIdx = 0;

        private bool _printPaginatedPages = true;

        public event PrintEventHandler PrintingFinished;
        #endregion

        #region Static Methods
        /// <summary>
        /// Converts between DPI systems, truncating; e.g. 850 at 100 DPI to 300 DPI gives 2550.
        /// </summary>
        public static int MapDPI(float srcVal, float toDPI, float fromDPI)
        {
            return (int)(srcVal * toDPI / fromDPI);
        }

        public static Point MapDPI(Point srcPt, float toDPI, float fromDPI)
        {
            return new Point(MapDPI(srcPt.X, toDPI, fromDPI), MapDPI(srcPt.Y, toDPI, fromDPI));
        }

        public static Rectangle MapDPI(Rectangle srcRect, float toDPI, float fromDPI)
        {
            return new Rectangle(MapDPI(srcRect.X, toDPI, fromDPI), MapDPI(srcRect.Y, toDPI, fromDPI), 
                                MapDPI(srcRect.Width, toDPI, fromDPI), MapDPI(srcRect.Height, toDPI, fromDPI));
        }

        public static Margins MapDPI(Margins srcMargin, float toDPI, float fromDPI)
        {
            return new Margins(MapDPI(srcMargin.Left, toDPI, fromDPI), MapDPI(srcMargin.Right, toDPI, fromDPI), 
                                MapDPI(srcMargin.Top, toDPI, fromDPI), MapDPI(srcMargin.Bottom, toDPI, fromDPI));
        }

        /// <summary>
        /// PageSettings bounds and margins are in hundredths of an inch, hence the source DPI of
        /// 100.
        /// </summary>
        public static Rectangle GetPrintableArea(PageSettings pgSettings, float dpi, bool isPreview)
        {
            Rectangle pgBounds = MapDPI(pgSettings.Bounds, dpi, 100);
            Margins pgMargin = MapDPI(pgSettings.Margins, dpi, 100);
            Point hardMargin = new Point(0, 0);
            // Preview output has no physical hard margin, so the offset applies only when
            // printing.
            if (!isPreview)
            {
                hardMargin = new Point((int)pgSettings.HardMarginX, (int)pgSettings.HardMarginY);
                hardMargin = MapDPI(hardMargin, dpi, 100);
            }

            Rectangle printArea = new Rectangle(pgMargin.Left, pgMargin.Top,
                pgBounds.Width - (pgMargin.Left + pgMargin.Right),
                pgBounds.Height - (pgMargin.Top + pgMargin.Bottom));
            // Printer Graphics origin sits at the hard margin, so the area is shifted back by it.
            printArea.Offset(-hardMargin.X, -hardMargin.Y);

            return printArea;
        }

        public static void InitPrinterSettings(PrinterSettings printerSettings)
        {
            // Set default margins to the hard margins
            try
            {
                int hardMarginX = (int)printerSettings.DefaultPageSettings.HardMarginX;
                int hardMarginY = (int)printerSettings.DefaultPageSettings.HardMarginY;
                // Margins equal to the hard margins make the usable area the whole printable part
                // of the sheet.
                printerSettings.DefaultPageSettings.Margins.Left = hardMarginX;     // set print margins to the hard margin, we will use the hard margin offset to center the page
                printerSettings.DefaultPageSettings.Margins.Top = hardMarginY;      // set print margins to the hard margin
                printerSettings.DefaultPageSettings.Margins.Right = hardMarginX;
                printerSettings.DefaultPageSettings.Margins.Bottom = hardMarginY;

                // Change printer resolution to 300 (if possible)
                if (printerSettings.DefaultPageSettings.PrinterResolution.X > 300)
                {
                    // Above 300 DPI the closest custom resolution is chosen; no match leaves the
                    // resolution as is.
                    PrinterResolution matchRes = PrintManager.FindClosestPrinterRes(printerSettings, 300);
                    if (matchRes != null)
                        printerSettings.DefaultPageSettings.PrinterResolution = matchRes;
                }
            }
            catch (InvalidPrinterException)
            {
                MessageBox.Show("The printer is invalid or does not exist.", "Printer Error");
                // The user is told, then the exception is rethrown so callers still see it.
                throw;
            }
        }

        public static PrinterResolution FindClosestPrinterRes(PrinterSettings printerSettings, int dpiToMatch)
        {
            PrinterResolution closestRes = null;
            // Sentinel larger than any real DPI difference, so the first custom resolution always
            // wins.
            int closestOffset = 9999999;

            for (int i = 0; i < printerSettings.PrinterResolutions.Count; i++)
            {
                PrinterResolution pr = printerSettings.PrinterResolutions[i];
                // Kind 0 is the custom kind; only those give a concrete DPI to compare.
                if (pr.Kind == 0)  // we only want custom resolutions, not high or low or what not
                { 
                    if (pr.X == dpiToMatch)	// return best match
                        return pr;				
                    else
                    {
                        int offset = Math.Abs(pr.X - dpiToMatch);
                        if (offset < closestOffset)
                        {
                            closestRes = pr;
                            closestOffset = offset;
                        }
                    }
                }
            }
            // Null when the printer lists no custom resolutions.
            return closestRes;
        }
        #endregion

        public PrintManager(AppMngr appMngr)
		{
            _appMngr = appMngr;
		}
 
        #region Implementation
        public void PrintProject(MpsProject proj, bool recurseProjects, PrintType printType, PrinterSettings printerSettings, bool printPaginatedPages, bool useDimForOrientation)
        {
            if (proj == null)
                return;

            // A temporary window gives closed project pages a context to open into.
            MainWindow tmpMainWindow = new MainWindow(_appMngr, new MpsContext((proj.DataManager as MpsManager), _appMngr.ScriptEngine, null), new BasicMainWndHost());
            List<IPrintItem> pageList = new List<IPrintItem>();
            // Add the project's pages to the page list
            GetProjectPages(proj, tmpMainWindow, _appMngr.AppUI.OpenWindows, pageList, recurseProjects);

            Print(pageList, printType, printerSettings, printPaginatedPages, useDimForOrientation);
        }

		public void Print(Atom.Atom atomToPrint, PrintType printType, PrinterSettings printerSettings, bool printPaginatedPages, bool useDimForOrientation)
		{
			if (atomToPrint == null)
				return;

            AtomPrintItem ai = new AtomPrintItem(atomToPrint);
            List<IPrintItem> printItems = new List<IPrintItem>();
            printItems.Add(ai);

			Print(printItems, printType, printerSettings, printPaginatedPages, useDimForOrientation);
		}

		public void Print(List<IPrintItem> itemsToPrint, PrintType printType, PrinterSettings printerSettings, bool printPaginatedPages, bool useDimForOrientation)
		{
			// Ignored when there is nothing to print or a job is already running.
			if (itemsToPrint == null || itemsToPrint.Count == 0 || _isPrinting)
				return;
            	
            {
                _useDimForOrientation = useDimForOrientation;
                _printPaginatedPages = printPaginatedPages;
				_itemsToPrint = itemsToPrint;
				_curPrintItemIdx = 0;

                _printType = printType;

                _printDoc = new PrintDocument();
                _printDoc.BeginPrint += new PrintEventHandler(_printDoc_BeginPrint);
                _printDoc.EndPrint += new PrintEventHandler(_printDoc_EndPrint);
                _printDoc.PrintPage += new PrintPageEventHandler(_printDoc_PrintPage);
                _printDoc.QueryPageSettings += new QueryPageSettingsEventHandler(_printDoc_QueryPageSettings);

                // Replace any printer settings with the set printer settings that we may have
                _printDoc.PrinterSettings = printerSettings;
                _printDoc.DefaultPageSettings = printerSettings.DefaultPageSettings;
                // PrintDocument.Print raises BeginPrint, QueryPageSettings, PrintPage and EndPrint
                // synchronously.
                try
                {
                    _printDoc.Print();
                }
                catch
                {
                    // On failure EndPrint may not run, so state and handlers are reset here so
                    // printing can be tried again.
                    ResetPrintMngr();
                    _isPrinting = false; // Reset the printing flag so that the user can try to print again
                }
            }
        }
		
		private void _printDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			// An index outside the list prints nothing and leaves HasMorePages false, which ends
			// the job.
			if (_curPrintItemIdx < 0 || _curPrintItemIdx >= _itemsToPrint.Count)
				return;

			if (_itemsToPrint.Count > 1)
			{
				// we have an outstanding print job!! see if we're in the pages.
				if ( e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages )
				{
					// With several items each item is one page, so FromPage skips straight to item
					// FromPage-1.
					if (_curPrintItemIdx < (e.PageSettings.PrinterSettings.FromPage-1))
						_curPrintItemIdx = (e.PageSettings.PrinterSettings.FromPage-1);
				}
			}
		
			IPrintItem itemToPrint = _itemsToPrint[_curPrintItemIdx];
            if (itemToPrint != null)
            {
                Atom.Atom atom = itemToPrint.GetPrintAtom();
                if ( atom != null )
                {
                    PrintAtom(atom, _printType, e);

                    // Pages loaded from the project are disposed after their last sheet; open window
                    // pages are not.
                    if (itemToPrint.ShouldDisposeAtom && !e.HasMorePages)
                        atom.Dispose();
                }
            }
            // HasMorePages false means the current item is finished, so move to the next item.
            if (!e.HasMorePages)
            {
                _curPrintItemIdx++;
                if (_curPrintItemIdx < _itemsToPrint.Count)
                {
					if (_itemsToPrint.Count > 1)
					{
						// multiple print jobs!! see if we're in range.
						if ( e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages )
						{
							// Stops once the next item is past ToPage.
							if (_curPrintItemIdx > (e.PageSettings.PrinterSettings.ToPage-1))
							{
								e.HasMorePages = false;
								return;
							}
						}
					}
                    e.HasMorePages = true;
                    // The next item starts its own sheets from the top-left.
                    ResetPrintPageVars();
                }
            }
		}

		private void _printDoc_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
			// Orientation is set per item from its shape, before its page is printed.
			if (_useDimForOrientation)
			{
                if (_itemsToPrint.Count > 1)
				{
					// we have an outstanding print job!! see if we're in the pages.
					if ( e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages )
					{
						if (_curPrintItemIdx < (e.PageSettings.PrinterSettings.FromPage-1))
							_curPrintItemIdx = (e.PageSettings.PrinterSettings.FromPage-1);
					}
				}
			
				IPrintItem itemToPrint = _itemsToPrint[_curPrintItemIdx];
				if (itemToPrint != null)
				{
					Atom.Atom atom = itemToPrint.GetPrintAtom();
					if ( atom != null )
					{
                        bool landscape = false;
						// Wider than tall prints landscape; square prints portrait.
						if (atom.BoundingBox.Width > atom.BoundingBox.Height)
                            landscape = true;
						e.PageSettings.Landscape = landscape;
					}
				}
			}
		}

        private void _printDoc_EndPrint(object sender, PrintEventArgs e)
        {
            if (PrintingFinished != null)
                PrintingFinished(this, e);
            // The finished event is raised before the reset.
            ResetPrintMngr();
            _isPrinting = false;
        }

        private void _printDoc_BeginPrint(object sender, PrintEventArgs e)
        {
        }

        /// <summary>
        /// Clears per-item pagination so the next item starts at its first sheet.
        /// </summary>
        private void ResetPrintPageVars()
        {
            _printDocXPos = 0;
            _printDocYPos = 0;
            _printDocPage = 1;
            _multiPageState = null;
        }

        private void ResetPrintMngr()
        {
            ResetPrintPageVars();
 
            _useDimForOrientation = false;
            _printPaginatedPages = true;
            _printType = PrintType.Actual;
			_curPrintItemIdx = 0;
            if (_printDoc != null)
            {
                // Handlers are removed before disposal so the old document cannot call back into
                // this manager.
                _printDoc.BeginPrint -= new PrintEventHandler(_printDoc_BeginPrint);
                _printDoc.EndPrint -= new PrintEventHandler(_printDoc_EndPrint);
                _printDoc.PrintPage -= new PrintPageEventHandler(_printDoc_PrintPage);
                _printDoc.QueryPageSettings -= new QueryPageSettingsEventHandler(_printDoc_QueryPageSettings);
                _printDoc.Dispose();
            }
            _printDoc = null;

			_itemsToPrint = null;
        }

        float GetPrintScale()
        {
            // Converts screen DPI units to the printer's hundredths of an inch, e.g. 0.5 at 200
            // DPI.
            return 100.0f / _appMngr.DPI;
        }

        private void PrintAtom(Atom.Atom atomToPrint, PrintType printType, PrintPageEventArgs ev)
        {
            if (atomToPrint == null)
            {
                ev.Cancel = true;
                return;
            }

			// Translate printable area so that we are printing from 0,0 of atomToPrint.
            Rectangle printableArea = ev.MarginBounds;
            // MarginBounds is relative to the sheet corner but drawing starts at the hard margin,
            // so it is shifted back.
            printableArea.Offset(-(int)ev.PageSettings.HardMarginX, -(int)ev.PageSettings.HardMarginY);

            // Map the printable area into our screen DPI.
            printableArea = MapDPI(printableArea, _appMngr.DPI, 100);

            // Now get a slightly modifed AtomDC for our Print Graphics
            PrintDC dc = new PrintDC(ev.Graphics);

            // Figure out our Print DPI <-> Custom DPI scale
            float printScale = GetPrintScale();

            // Set up a transform for the clientspace of our graphics (will scale the graphics as well as set the offset)
            Matrix clientSpaceMatrix = new Matrix();
            clientSpaceMatrix.Scale(printScale, printScale);
			dc.ResetClipping();
            // Clipping is cleared before the client space is set so earlier sheets do not clip
            // this one. Actual sizes its sheets from the origin, Center and Scale to Fit place
            // the atom within the margins, so each clips to where it prints.
            dc.SetClientSpace(clientSpaceMatrix, printType == PrintType.Actual ? new Rectangle(Point.Empty, printableArea.Size) : printableArea);

           	// Check and save off the scale and bounds of the Atom being printed.
			if (_multiPageState == null)
			{
				// Only on an atom's first sheet: state is saved, then it is detached from its
				// parent and drawn at origin at scale 1.
				_multiPageState = new PageState(atomToPrint);
				atomToPrint.Parent = null;
				atomToPrint.SetTransform(new Point(0,0), new PointF(1,1));
				Rectangle bounds = atomToPrint.BoundingBox;
				bounds.X = bounds.Y = 0;
				atomToPrint.BoundingBox = bounds;
			}

            // Print the atom based on what PrintType value we were called with
            switch (printType)
            {
                case PrintType.Actual:
                    PrintAtomPaginate(atomToPrint, dc, printableArea, ev);
                    break;
                case PrintType.Scale:
                    PrintAtomScaleToFit(atomToPrint, dc, printableArea, ev);
                    break;
                case PrintType.Center:
                    PrintAtomCentered(atomToPrint, dc, printableArea, ev);
                    break;
            }

            // Set atom size and scale back to what it was before we messed with it.
			if (!ev.HasMorePages)
			{
				_multiPageState.SetState(atomToPrint);
				_multiPageState = null;
			}
        }
		
        private void PrintAtomScaleToFit(Atom.Atom atomToPrint, AtomDC dc, Rectangle printableArea, PrintPageEventArgs ev)
        {
            Rectangle adjustedPgRect = Common.AspectRect(atomToPrint.BoundingBox.Width, atomToPrint.BoundingBox.Height, printableArea, HorizontalJust.Center, VerticalJust.Center);

            // Scale the object so that it fits on the printable area
            float newScale = 1.0f;
            // The scale comes from the longer side of the fitted rectangle, which has the atom's
            // aspect ratio.
            if (adjustedPgRect.Width >= adjustedPgRect.Height)
                newScale = adjustedPgRect.Width / (float)atomToPrint.BoundingBox.Width;
            else if (adjustedPgRect.Height > adjustedPgRect.Width)
                newScale = adjustedPgRect.Height / (float)atomToPrint.BoundingBox.Height;
            else
                newScale = 1.0f;

			atomToPrint.Offset = adjustedPgRect.Location;
            atomToPrint.Scale = new PointF(newScale, newScale);
            atomToPrint.Draw(dc);
        }

        private void PrintAtomCentered(Atom.Atom atomToPrint, AtomDC dc, Rectangle printableArea, PrintPageEventArgs ev)
        {
            // Just place in center of page                
            int offX = printableArea.X + ((printableArea.Width - atomToPrint.BoundingBox.Width) / 2);
            int offY = printableArea.Y + ((printableArea.Height - atomToPrint.BoundingBox.Height) / 2);
			atomToPrint.Offset = new Point(offX, offY);
			atomToPrint.Draw(dc);
        }

        private void PrintAtomPaginate(Atom.Atom atomToPrint, AtomDC dc, Rectangle printableArea, PrintPageEventArgs ev)
        {
			// 5000 stands for no upper limit when no page range applies.
			int toPage = 5000;
			int fromPage = 0;
            // A page range applies to sheets here only when printing a single item; with several
            // items it selects items.
            if (_itemsToPrint.Count == 1 && ev.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				fromPage = ev.PageSettings.PrinterSettings.FromPage;
				toPage = ev.PageSettings.PrinterSettings.ToPage;
				// Skipped sheets advance the position the same way as printed ones, left to right
				// then down.
				while (_printDocPage < fromPage) // if we have pages to skip if specific pages, let's do our increment here
				{
					int remainingWidth = atomToPrint.BoundingBox.Width - _printDocXPos;
					int remainingHeight = atomToPrint.BoundingBox.Height - _printDocYPos;
                    if (remainingWidth > printableArea.Width)
                        _printDocXPos += printableArea.Width;
	                else if (remainingHeight > printableArea.Height)
				    {
					    _printDocYPos += printableArea.Height;
					    _printDocXPos = 0;
				    }
					_printDocPage++;
				}
            }
            // Print from current position
			atomToPrint.Offset = new Point(-_printDocXPos, -_printDocYPos);
			atomToPrint.Draw(dc);

			// We are printing a page, calculate where next page origin is
			// Determine if we have more pages
            bool hasMoreHorz = false;
            bool hasMoreVert = false;

			int remainingW = atomToPrint.BoundingBox.Width - _printDocXPos;
			int remainingH = atomToPrint.BoundingBox.Height - _printDocYPos;
				
			if (remainingW > printableArea.Width)
				hasMoreHorz = true;
        
			if (remainingH > printableArea.Height)
				hasMoreVert = true;

			if (hasMoreHorz)
			{
				// X still has some left
				_printDocXPos += printableArea.Width;
			}
			else if (hasMoreVert)
			{
				// X is finished, print next row
				_printDocYPos += printableArea.Height;
				_printDocXPos = 0;
			}
			else
			{
				// Last sheet: the position goes back to origin.
				_printDocXPos = 0;
				_printDocYPos = 0;
			}
			_printDocPage++;
			// With pagination off only the first sheet is printed; ToPage also ends the job.
			if (!_printPaginatedPages || _printDocPage > toPage)
			{
				ev.HasMorePages = false;
				return;
			}
			// Sheets go left to right across a row before moving down to the next row.
			ev.HasMorePages = hasMoreHorz | hasMoreVert;
        }

        #endregion

        #region Project Methods
        public void AddPageRecToPageList(MpsPage pageRec, MainWindow mainWindow, List<AppWindow> openWindows, List<IPrintItem> pageList)
        {
            IPrintItem itemToPrint;

            // Check all open windows for a self contained version of the page (includes changes) to print
            Page pageAtom = null;
            // An open window's copy holds unsaved changes, so it is used before the stored record.
            if (openWindows != null)
            {
                foreach (AppWindow win in openWindows)
                {
                    if (win.MainWindow != null)
                    {
                        pageAtom = win.MainWindow.FindPageOpen(pageRec);
                        if (pageAtom != null)
                            break;
                    }
                }
            }

            if (pageAtom != null)
            {                    
                // if we have a page atom use it for printing
                itemToPrint = new AtomPrintItem(pageAtom);
            }
            else
            {
                // no transient data found - load the data in from the project without changes
                itemToPrint = new ProjectPagePrintItem(pageRec, mainWindow);
            }

            if (itemToPrint != null)
            {
                pageList.Add(itemToPrint);
            }
        }

        public void GetProjectPages(DataManager.DataFolder folder, MainWindow mainWindow, List<AppWindow> openWindows, List<IPrintItem> pageList, bool recurse)
        {
            // load the objects in the grid
            foreach (DataManager.DataRecord record in folder)
            {
                // go through all the data records and find folder and page records
                if (record.ObjectTypeID == 1011 || record.ObjectTypeID == 1010)
                {
                    if (recurse)
                    {
                        // add folders
                        GetProjectPages(record as DataManager.DataFolder, mainWindow, openWindows, pageList, recurse);
                    }
                }
                else if (record.ObjectTypeID == 1030)
                {
                    // add pages
                    MpsPage pageRec = record as MpsPage;
                    if (pageRec != null)
                    {
                        AddPageRecToPageList(pageRec, mainWindow, openWindows, pageList);
                    }
                }
            }
        }
        #endregion

        #region PrintItem Classes
        public class AtomPrintItem : IPrintItem
        {
            private Atom.Atom _atom = null;

            public AtomPrintItem(Atom.Atom atom) : base()
            {
                _atom = atom;
            }

            #region IPrintItem Members

            public PelteMex.Atom.Atom GetPrintAtom()
            {
                return _atom;
            }

            public bool ShouldDisposeAtom
            {
                get { return false; }
            }

            #endregion
        }

        /// <summary>
        /// Loads its page from the record on first request and caches it; the printer disposes it
        /// after its last sheet.
        /// </summary>
        private class ProjectPagePrintItem : IPrintItem
        {
            private MpsPage _pageRec;
            private MainWindow _mainWindow;
            private Page _page = null;

            public ProjectPagePrintItem(MpsPage pageRec, MainWindow mainWindow) : base()
            {
                _pageRec = pageRec;
                _mainWindow = mainWindow;
            }

            #region IPrintItem Members

            public PelteMex.Atom.Atom GetPrintAtom()
            {
                if (_page != null)
                    return _page;
                if (_pageRec == null || _mainWindow == null)
                    return null;

                // Null if the record or window is missing.
                _page = Page.OpenPage(_mainWindow, _pageRec);
                return _page;
            }

            public bool ShouldDisposeAtom
            {
                get { return true; }
            }
 
            #endregion
        }

        public interface IPrintItem
        {
            Atom.Atom GetPrintAtom();
            bool ShouldDisposeAtom { get; }
        }
        #endregion
	}
}
