/*
 * Slides a borderless, topmost form carrying an attached control down from the top of a screen
 * area, and back up again. animateInFromTop and animateOutToTop start a Dragimator move and set an
 * animating state. When the move finishes, animationEnded either hides the form through setOut or
 * marks it opened and starts a 100 ms polling timer. Each tick rolls the form up once a hard limit
 * passes, or once an idle timeout passes while the cursor is outside and okToAnimateOut, if set,
 * allows it. Each change of state raises rolloutFormStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	public class RolloutForm : AnimatablePositionForm
	{

		private System.Windows.Forms.Timer _toolbarTimer;
		private DateTime _toolbarTimeout;
		private DateTime _toolbarMustRollback;
		private Control _AttachedControl;
		private int _timeoutTime;

		/// <summary>
		/// Optional veto: returning false keeps an opened form up by pushing the idle deadline
		/// forward on each tick.
		/// </summary>
		public delegate bool OkToAnimateOut( object sender );
		public OkToAnimateOut okToAnimateOut;

		public delegate void RolloutFormStateChanged( object sender );
		public event RolloutFormStateChanged rolloutFormStateChanged;

		public enum RolloutState
		{
			animatingOpen,
			animatingClosed,
			opened,
			closed
		}
		private RolloutState _state = RolloutState.closed;
		private Rectangle _screenBounds;
		/// <summary>
		/// Limit in milliseconds after opening; once it passes, the form rolls up even while it is
		/// hovered or vetoed.
		/// </summary>
		private int _maxExposedTime = 30000;

		public RolloutForm( int timeoutTime )
			: this( timeoutTime, Screen.PrimaryScreen.Bounds )
		{
		}
		/// <summary>
		/// Creates the form for the given screen area.
		/// </summary>
		/// <param name="timeoutTime">
		/// Delay in milliseconds to consider the form stale and hide it.
		/// </param>
		public RolloutForm( int timeoutTime, Rectangle screenBounds )
		{
			FormBorderStyle = FormBorderStyle.None;
			// Sets the width and left edge from the screen area; the height comes from
			// AttachedControl.
			ScreenBounds = screenBounds;
			_timeoutTime = timeoutTime;
			this.StartPosition = FormStartPosition.Manual;
			this.Hide();
		}

		public Rectangle ScreenBounds
		{
			set
			{
				_screenBounds = value;
				Width = _screenBounds.Width;
				Left = _screenBounds.Left;
			}
		}

		public RolloutState State
		{
			get
			{
				return _state;
			}
		}

		public Control AttachedControl
		{
			get { return _AttachedControl; }
			set
			{
				_AttachedControl = value;
				// The form height is taken from the attached control when it is assigned.
				Height = value.Height;
			}
		}
		public void animateInFromTop()
		{
			// Repeated calls while opening are ignored; a call during any other state restarts the
			// slide from above the top edge.
			if ( _state == RolloutState.animatingOpen )
				return;

			stopTimer();

			this.Controls.Add( AttachedControl );
			AttachedControl.Location = new Point( 0, 0 );
			this.TopMost = true;
			this.Show();
			// Starts Height pixels above the area's top edge, so the slide brings the form down
			// into view.
			Location = new Point( Left, _screenBounds.Top - Height );
			_state = RolloutState.animatingOpen;
			Dragimator dragimator = new Dragimator( this );
			dragimator.AnimationDone += new Dragimator.EndAnimatingHandler( animationEnded );
			Point openedSpot = new Point( Left, _screenBounds.Top );
			dragimator.AnimateTo( openedSpot, 0.25f, AnimFlag.None );
			if ( rolloutFormStateChanged != null )
				rolloutFormStateChanged( this );
		}

		public void animateOutToTop()
		{
			// Ignored while already closing; the target is the same spot above the top edge where
			// opening starts.
			if ( _state == RolloutState.animatingClosed )
				return;

			stopTimer();

			_state = RolloutState.animatingClosed;
			Dragimator dragimator = new Dragimator( this );
			dragimator.AnimationDone += new Dragimator.EndAnimatingHandler( animationEnded );
			Point closedSpot = new Point( Left, _screenBounds.Top - Height );
			dragimator.AnimateTo( closedSpot, 0.25f, AnimFlag.None );
			if ( rolloutFormStateChanged != null )
				rolloutFormStateChanged( this );

		}

		/// <summary>
		/// Hides the form at once without animating, detaches the control and stops polling.
		/// </summary>
		public void setOut()
		{
			stopTimer();
			_state = RolloutState.closed;
			this.Controls.Remove( AttachedControl );
			Hide();
			if ( rolloutFormStateChanged != null )
				rolloutFormStateChanged( this );
		}

		private void stopTimer()
		{
			if ( _toolbarTimer != null )
			{
				_toolbarTimer.Stop();
				_toolbarTimer = null;
			}

		}

		/// <summary>
		/// Losing focus hides the form immediately, skipping the slide.
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			setOut();
		}


		private void animationEnded( AnimResult result )
		{
			// A finished close ends with setOut; any other finish counts as opening complete.
			if ( _state == RolloutState.animatingClosed )
			{
				setOut();
				return;
			}

			_state = RolloutState.opened;
			// Both deadlines are measured from the end of the opening slide. For example, a
			// timeout of 2000 closes the form 2 s after opening unless it is hovered, and the hard
			// limit is 30 s.
			_toolbarTimeout = DateTime.Now.AddMilliseconds( _timeoutTime );
			_toolbarMustRollback = DateTime.Now.AddMilliseconds( _maxExposedTime );
			stopTimer();
			_toolbarTimer = new System.Windows.Forms.Timer();
			_toolbarTimer.Interval = 100;
			_toolbarTimer.Tick += new EventHandler( t_Tick );
			_toolbarTimer.Start();

			if ( rolloutFormStateChanged != null )
				rolloutFormStateChanged( this );
		}

		void t_Tick( object sender, EventArgs e )
		{
			// A tick arriving after the state has changed just stops the timer.
			if ( _state != RolloutState.opened )
			{
				stopTimer();
				return;
			}

			if ( DateTime.Now > _toolbarMustRollback )
			{
				stopTimer();
				animateOutToTop();
				return;
			}
			else if ( this.Bounds.Contains( Cursor.Position )
				|| okToAnimateOut != null && !okToAnimateOut( this ) )
			{
				// While the form is hovered or vetoed, the idle deadline moves a full timeout past
				// now on each tick.
				_toolbarTimeout = DateTime.Now.AddMilliseconds( _timeoutTime );
			}
			else if ( DateTime.Now > _toolbarTimeout )
			{
				stopTimer();
				animateOutToTop();
			}
		}




	}
}
