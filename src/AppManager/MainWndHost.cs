using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;
using ProjectSys;

namespace PelteMex.AppManager
{
    /// <summary>
    /// Form that hosts one MainWindow and at most one Atom, and forwards keyboard, mouse, focus and
    /// drag input to the MainWindow through _inputHandler.
    /// </summary>
    public class MainWndHost : BasicMainWndHost
    {
        /////////////////////////////// members ///////////////////////////////

        // needed for multiple app scenario
        protected AppMngr _appMngr;
        
        // this is the main window we host
        protected MainWindow _mainWindow;

        // this is the atom we host
        protected Atom.Atom _atom;

        // targeting into MainWindow
        protected IInputHandler _inputHandler;

        /// <summary>
        /// property
        /// </summary>
        public AppMngr AppMngr { get { return _appMngr; } }

        public MainWindow MainWindow { get { return _mainWindow; } }

        public Atom.Atom Atom { get { return _atom; } }

        // default constructor should not be used
        private MainWndHost()
        {
        }

        // constructor given an AppMngr instance
        public MainWndHost(AppMngr appMngr, MpsContext projContext, Atom.Atom atom, int x, int y, FormBorderStyle borderStyle, string title)
        {
            // _appMngr is set before Initialize because AllocMainWindow passes it on to the new
            // MainWindow.
            _appMngr = appMngr;
            Initialize(projContext, atom, x, y, borderStyle, title);
        }

        // initialize with given size
        public MainWndHost(AppMngr appMngr, MpsContext projContext, Atom.Atom atom, int x, int y, int width, int height, FormBorderStyle borderStyle, string title)
        {
            _appMngr = appMngr;
            Initialize(projContext, atom, x, y, width, height, borderStyle, title);
        }

        /// <summary>
        /// Finalizer path: runs Dispose(false), which still disposes _atom and _mainWindow if they
        /// were not released earlier.
        /// </summary>
        ~MainWndHost()
        {
            Dispose(false);
        }

        // make the atom we host
        // the application may call this any time after MainWindow is created
        // should be called only once
        public bool SetHostedAtom(Atom.Atom atom)
        {
            // Returns false for a null atom or when an atom is already hosted, so a second call
            // changes nothing.
            if (atom == null || _atom != null)
                return (false);

            // move atom so upper-left corner is at (0, 0)
            Rectangle rect = atom.BoundingBox;
            // Only the position is reset; the atom keeps its width and height, and the window's
            // client area is then set to that size.
            rect.X = rect.Y = 0;
            // Atom will require updated pos and/or size
            atom.BoundingBox = rect;
            // add atom as child
            _mainWindow.AddChild(atom);
            // resize MainWindow
            ClientSize = atom.BoundingBox.Size;
            _atom = atom;

            return (true);
        }

        // must be called by the Shutdown() in derived class
        public virtual void Shutdown()
        {
            if (_mainWindow != null)
                _mainWindow.Shutdown();
        }

        // basic initializations
        protected void Initialize(MpsContext projContext, Atom.Atom atom, int x, int y, int width, int height, FormBorderStyle borderStyle, string title)
        {
            // need Paint only for updated areas,
			// otherwise flickering would arise
			SetStyle(ControlStyles.UserPaint, true);
			// With UserPaint, all painting happens in OnPaint, and OnPaintBackground below is left
			// empty.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // initial shape
			// size given in host model, not in app model
            Bounds = new Rectangle(x, y, width, height);
            // complete initialization
            init(projContext, atom, borderStyle, title);

            // size given in host model, not in app model
            if (_atom != null)
            {
	            // ClientSize is read after init(), so the atom fills whatever client area the
	            // border style leaves, not the outer width and height that were passed in.
	            Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
	            _atom.BoundingBox = rect;
	        }
        }

        // basic initializations
        protected void Initialize(MpsContext projContext, Atom.Atom atom, int x, int y, FormBorderStyle borderStyle, string title)
        {
            // initial position
            Location = new Point(x, y);
            // With no atom, the form keeps its default client size; otherwise it takes the atom's
            // size, before init() sets the border style.
            if (atom != null)
            {
                Rectangle rect = atom.BoundingBox;
                ClientSize = rect.Size;
            }
            // complete initialization
            init(projContext, atom, borderStyle, title);
        }

        // more initialization
        protected void init(MpsContext projContext, Atom.Atom atom, FormBorderStyle borderStyle, string title)
        {
            // A null or empty title keeps the form's current Text.
            if (title != null && title.Length > 0)
                 this.Text = title;

			FormBorderStyle = borderStyle;

            // let this window to be active to get key messages
            SetStyle(ControlStyles.Selectable, true);

            // create main window, allocate a logic player, view a story from the initial page
            _mainWindow = AllocMainWindow(projContext);
            
			// targeting into MainWindow
			_inputHandler = _mainWindow;

            // complete hosting
            _atom = atom;
            if (_atom != null)
            {
                // mainWindow is the parent
                _atom.Position = new Point(0, 0);
                _mainWindow.AddChild(_atom);
            }
        }

		// needed for multiple app scenario
		protected virtual MainWindow AllocMainWindow(MpsContext projContext)
		{
			// Override to supply a derived MainWindow; this is called from init(), so it must not
			// depend on fields the derived constructor sets later.
			return new MainWindow(_appMngr, projContext, this);
		}

		// override Control.Dispose()
		protected override void Dispose(bool disposing)
		{
			// release native resources
			base.Dispose(disposing);

            // base.Dispose runs first, then the hosted atom is disposed before the MainWindow it
            // was added to. Both fields are nulled, so a repeated Dispose skips them.
            if (_atom != null)
            {
                _atom.Dispose();
                _atom = null;
            }
            
			if (_mainWindow != null)
			{
				_mainWindow.Dispose();
				_mainWindow = null;
			}
		}
        ///////////////////////// event handlers ///////////////////////////

        // post shutdown command before closed
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is never cancelled here; e is left untouched and base.OnClosing is not
            // called.
            Shutdown();
        }

        // intecept resize
        protected override void OnResize(EventArgs e)
        {
            // Resize can fire while Bounds is being set in Initialize, before init() has created
            // _mainWindow.
            if (_mainWindow == null) return;
            Rectangle mainWndShape = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
            // The window is only re-laid-out and repainted when the client size actually changes;
            // a move alone does nothing.
            if (mainWndShape.Size != _mainWindow.Size)
            {
                // need this to update _mainWindow.ClientRect
                _mainWindow.BoundingBox = mainWndShape;
                // adjust hosted atom correspondingly (Atom.Parent should be null...)
                if (_atom != null)
                    _atom.BoundingBox = _mainWindow.ClientRect;
				// needed only when not resized via resizing window,
				// i.e. when resized via system function.
                _mainWindow.Invalidate();
            }
        }

		// override Form.OnPaint()
        protected override void OnPaint(PaintEventArgs e)
        {
			// set up paint steps for _mainWindow, so we don't tell _mainWindow to BeginPaint() again
			_mainWindow.OnPaint(e);
            // update gdi+ display
            _mainWindow.DC.UpdateDisplay(e.Graphics);
            // caret support - draw caret on the screen if needed
            _mainWindow.TryDrawCaret(e.Graphics);
        }

        // important to avoid useless erasing
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        
        // dispatch Win keyboard messages to MainWindow

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnKeyPress(e);
        }

        // nescessary thanks to of the pressed-state tracking in MainWindow/Atom
        protected override void OnKeyUp(KeyEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnKeyUp(e);
        }
        
        /// <summary>
        /// IsInputKey returns true for every key, so arrow, tab and similar keys also come through
        /// here and go to the MainWindow.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnKeyDown(e);
        }
        
        // dispatch Win mouse messages to MainWindow

        protected override void OnMouseDown(MouseEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnMouseMove(e);
            // Only mouse move also calls the base handler, so the form's MouseMove event still
            // fires; the other mouse handlers skip base and raise no events.
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
			// targeting into MainWindow
			_inputHandler.OnMouseDoubleClick(e);
        }

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// targeting into MainWindow
			_inputHandler.OnMouseWheel(e);
		}
		
        // focus change in gets or loses its input focus

        protected override void OnGotFocus(EventArgs e)
        {
            if (MainWindow != null)
                MainWindow.OnFocus(true);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (MainWindow != null)
                MainWindow.OnFocus(false);
        }

        // have to respond to drag&drop JUST when entering the window
        protected override void OnDragEnter(DragEventArgs e)
        {
			// The handler may set Effect on the copied args; copying it back to e is what tells
			// the drag source whether a drop is accepted.
			Point cursorScreenPos, cursorClientPos;
			DragEventArgs clientDragEvent;
			
			// All EventArgs.X and EventArgs.Y are always in screen coordinates, 
			// while MessagedHandlers always take coordinates in logic coordinates,		
			// so we have to adjust EventArgs here
			cursorScreenPos = new Point(e.X, e.Y);
			cursorClientPos = this.PointToClient(cursorScreenPos);
			
			// Now create a new clientDragEvent so we can set it for those methods	
			clientDragEvent = new DragEventArgs(e.Data, e.KeyState, cursorClientPos.X, cursorClientPos.Y, e.AllowedEffect, e.Effect);

			// Now we can send this new clientDragEvent out		
			_inputHandler.OnDragEnter(clientDragEvent);
			
			// Propegate back the drag effect the handler set
			e.Effect = clientDragEvent.Effect;
        }

        /// <summary>
        /// Same conversion as in OnDragEnter, and it runs on every drag-over. If Effect were not
        /// copied back, the cursor would show a refused drop.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
			Point cursorScreenPos, cursorClientPos;
			DragEventArgs clientDragEvent;
			
			// All EventArgs.X and EventArgs.Y are always in screen coordinates, 
			// while MessagedHandlers always take coordinates in logic coordinates,		
			// so we have to adjust EventArgs here
			cursorScreenPos = new Point(e.X, e.Y);
			cursorClientPos = this.PointToClient(cursorScreenPos);
			
			// Now create a new clientDragEvent so we can set it for those methods	
			clientDragEvent = new DragEventArgs(e.Data, e.KeyState, cursorClientPos.X, cursorClientPos.Y, e.AllowedEffect, e.Effect);

			// Now we can send this new clientDragEvent out		
			_inputHandler.OnDragOver(clientDragEvent);
			
			// Propegate back the drag effect the handler set
			e.Effect = clientDragEvent.Effect;
        }

        /// <summary>
        /// The drop location passed on is in client coordinates, like the mouse events the handler
        /// receives.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
			Point cursorScreenPos, cursorClientPos;
			DragEventArgs clientDragEvent;
			
			// All EventArgs.X and EventArgs.Y are always in screen coordinates, 
			// while MessagedHandlers always take coordinates in logic coordinates,		
			// so we have to adjust EventArgs here
			cursorScreenPos = new Point(e.X, e.Y);
			cursorClientPos = this.PointToClient(cursorScreenPos);
			
			// Now create a new clientDragEvent so we can set it for those methods	
			clientDragEvent = new DragEventArgs(e.Data, e.KeyState, cursorClientPos.X, cursorClientPos.Y, e.AllowedEffect, e.Effect);

			// Now we can send this new clientDragEvent out		
			_inputHandler.OnDragDrop(clientDragEvent);
			
			// Propegate back the drag effect the handler set
			e.Effect = clientDragEvent.Effect;
        }

        /// <summary>
        /// DragLeave carries no coordinates, so the args are passed on unchanged.
        /// </summary>
        protected override void OnDragLeave(EventArgs e)
        {
			// DragLeave has no relevant x,y parameters
			_inputHandler.OnDragLeave(e);
        }

		// important to accept additional messages for atom events, e.g. arrow keys
		protected override bool IsInputKey(Keys keyData)
		{
			// Every key counts as an input key, so dialog navigation never takes arrow keys or Tab
			// from this form.
			return true;
		}

		protected override bool IsInputChar(char charCode)
		{
			return true;
		}
		
		// needed to bring app to front when a message window is shown
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// BringToFront keeps this form above sibling windows each time it is activated.
			this.BringToFront();
		}
	}
}
