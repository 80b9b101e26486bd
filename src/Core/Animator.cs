using System;

using System.Drawing;
using System.Timers;

namespace PelteMex.Core
{
	/// <summary>
	/// Flags combine. In Update, Spring is checked before Loop and Loop before Bounce, so the first
	/// one present wins.
	/// </summary>
	[Flags]
	public enum AnimFlag
	{
		Normal		= 0,
		None		= Normal,
		Spring		= 0x01,
		Loop		= 0x02,
		Bounce		= 0x04,
		EaseIn		= 0x08,
		EaseOut		= 0x10,
		Discrete	= 0x20,
		Absolute	= 0x40,

		// other names the callers use
		Linear		= Normal,
		Ease		= EaseIn | EaseOut,
		InEnter		= EaseIn,
		InLeave		= EaseOut,
		Recurring	= Loop
	};

	/// <summary>
	/// These values are used as bits in _status and combined with | and &amp;.
	/// </summary>
	public enum AnimStatus
	{
		None			= 0,
		Running			= 0x01,
		Started			= Running,
		VectorChanged	= 0x02,
		DragStarted		= 0x04,
		DragMoved		= 0x08,

		// other names the callers use: a drag is under way, or has moved; the value has changed
		Animating		= DragStarted,
		Pressure		= DragMoved,
		Position		= VectorChanged,
		Size			= VectorChanged
	};

	public enum AnimResult
	{
		Cancelled,
		Done,
		HitExtent,

		// other names the callers use
		Completed	= Done,
		Reject		= HitExtent
	}

	/// <summary>
	/// Moves one 2D value from _start to _goal over time as Update is called with tick counts.
	/// Subclasses react through SetPosition and EndAnimating.
	/// </summary>
	public class VectorAnimation
	{
		protected PointF _start;            // Start position of current vector animation.
		protected PointF _cur;              // Current position of the Animation vector.
		protected PointF _goal;             // End position of animation vector.
		protected PointF _velocity;         // Initial velocity of spring animation.
		protected AnimStatus _status;       // Status Bitmap Moving=0x01, VECTOR_CHANGED = 0x02.
		// This will be set by the object being animated (this).

		protected int _startTic;            // These are times in milliseconds.
		protected int _endTic;              // _EndTic - _StartTic will = totalTime
		protected int _totalTics;           // Careful about using this. For spring animation, there is no end, so the
		// value will be less than the time spent animating.

		protected AnimFlag _flags;          // How do we move?
		protected int _delay;				// # of ms to wait before moving
		protected int _numLoops;			// # of loops for animation to move.  n (n+1 times accross),
		// 0 or less (Forever)
		protected int _curLoop;				// How many loops have we done.

		protected bool _springing;          // This will be set to true when spring animation onces goal is
		// reached.  This way once we start to spring, _goal wont change.

		protected float _springConst = 300f;  // Default Values come from Java's AtomVector Class.
		// Increase Spring Constant to make more wiggly.

		protected float _springDamping = 10f; // Increase Spring Damping to make more damped.

		protected float _springEpsilon = .9f; // When forces are less that this (more or less)
		// will stop spring animation.

		public AnimStatus Status
		{
			get { return _status; }
		}

		public PointF Current
		{
			get { return _cur; }
		}

		public int Loops
		{
			get { return _numLoops; }
			set { _numLoops = value; }
		}

		public int Delay
		{
			get { return _delay; }
			set { _delay = value; }
		}

		public float SpringConstant
		{
			get { return _springConst; }
			set { _springConst = value; }
		}

		public float SpringDamping
		{
			get { return _springDamping; }
			set { _springDamping = value; }
		}

		public float SpringEpsilon
		{
			get { return _springEpsilon; }
			set { _springEpsilon = value; }
		}

		/// <summary>
		/// Copies only the delay, loop count, spring constant, damping and current position. Flags,
		/// goal, status and epsilon are not copied, so the clone stays idle until it is moved.
		/// </summary>
		public VectorAnimation Clone()
		{
			VectorAnimation pAnim = new VectorAnimation();

			// The caller must move the clone to a desired location. This will allow for copying of animation
			// parameters independent of delta vectors between start and end.

			pAnim._delay = _delay;			// # of ms to wait before moving
			pAnim._numLoops = _numLoops;	// # of loops for animation to move.

			pAnim._springConst = _springConst;  // Increase Spring Constant to make more wiggly.

			pAnim._springDamping = _springDamping; //Increase Spring Damping to make more damped.

			pAnim._cur = _cur;

			return pAnim;
		}

		public VectorAnimation()
			: this(new PointF(0, 0))
		{
		}

		public VectorAnimation(PointF start)
		{
			_start = start;
			_cur = start;
		}

		public bool HasFlag(AnimFlag flags)
		{
			if ((_flags & flags) == 0)
			{
				return false;
			}

			return true;
		}

		public bool HasStatus(AnimStatus status)
		{
			if ((_status & status) == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Resets status, flags and loop count before starting. A zero delta returns with status
		/// None, so nothing runs. A non-positive duration jumps straight to the goal.
		/// </summary>
		public void MoveBy(PointF delta, float fSeconds, AnimFlag flags)
		{
			// Move By an amount, no desired destination.
			// How long will we take to move there.
			// How you will move there.
			_status = AnimStatus.None;
			_flags = flags;
			_curLoop = 0;

			_start = _cur;
			_goal = _cur;
			_springing = false;

			_goal = new PointF(_goal.X + delta.X, _goal.Y + delta.Y);
			if (_goal == _cur)
			{
				return;
			}

			if (fSeconds > 0)
			{
				_startTic = Environment.TickCount;
				// For example 0.25 seconds gives 250 tics.
				_totalTics = (int)(fSeconds * 1000.0);
				_endTic = _startTic + _totalTics;
				_status = AnimStatus.Running;//Turn on Motion.
				if (_delay > 0)
				{
					_status |= AnimStatus.VectorChanged;//Indicate Location has changed?(maybe)
				}
			}
			else
			{
				// In this event, we just move there.
				_cur = _goal;
				_status = AnimStatus.VectorChanged;// Indicate Location has changed.
			}
		}

		// As above but with the Delta being floats.
		public void MoveBy(float fX, float fY, float fSeconds, AnimFlag flags)
		{
			PointF delta = new PointF(fX, fY);
			MoveBy(delta, fSeconds, flags);
		}

		public void MoveTo(PointF pt, float fSeconds, AnimFlag flags)
		{
			MoveBy(new PointF(pt.X - _cur.X, pt.Y - _cur.Y), fSeconds, flags);
		}

		public void MoveTo(float fX, float fY, float fSeconds, AnimFlag flags)
		{
			PointF pt = new PointF(fX, fY);
			MoveTo(pt, fSeconds, flags);
		}

		public AnimStatus Update()
		{
			return Update(Environment.TickCount);
		}

		public AnimStatus Update(int curTic)
		{
			// When nothing is running, the status is returned once with VectorChanged and then
			// that bit is cleared. This reports a MoveBy jump exactly once.
			if ((_status & AnimStatus.Running) == 0)
			{
				AnimStatus oldStatus = _status;
				_status &= ~AnimStatus.VectorChanged;
				return oldStatus;
			}

			// Clamping keeps an earlier tick from producing negative progress.
			if (curTic < _startTic)
			{
				curTic = _startTic;
			}

			// If a delay is present, wait until later to do our thing.
			if (_delay > 0)
			{
				// Once the delay has passed, timing restarts from now and _delay is set to 0. The
				// delay therefore applies once unless Delay is set again.
				if (curTic >= _startTic + _delay)
				{
					_delay = 0;
					_startTic = Environment.TickCount;
					_endTic = _startTic + _totalTics;
				}

				return _status;
			}

			bool fLooping = false;
			// With _numLoops of 0 or less this stays false, and Loop or Bounce then repeat
			// forever.
			if ((_numLoops > 0) && (_curLoop <= _numLoops))
			{
				fLooping = true;
			}

			if (curTic >= _endTic)  // We're done Shooting.
			{
				// The spring phase starts only after any counted loops are used up. Its end comes
				// when the acceleration check below sets _endTic to curTic. On the following
				// Update _springing is true, so control falls through to the other branches.
				if (!fLooping && HasFlag(AnimFlag.Spring) && !_springing)
				{
					//In this case we are at the end of the first stage of spring animation
					//Set the initial velocity
					_velocity.X = (_goal.X - _start.X) / (_totalTics / 1000.0f);
					_velocity.Y = (_goal.Y - _start.Y) / (_totalTics / 1000.0f);
					_startTic = Environment.TickCount;  // Need to make this right to start spring.
					// 1,000,000 ms is about 16.7 minutes.
					_endTic = (curTic + 1000000);       // Effectively forever.

					_springing = true;
				}
				else if (HasFlag(AnimFlag.Loop))
				{
					// With N loops the motion restarts from _start N times, making N+1 passes in
					// all.
					if ((_numLoops > 0) && (_curLoop >= _numLoops))
					{
						// Move to destination, then exit this animation.
						SetPosition(_goal.X, _goal.Y);
						_status &= ~AnimStatus.Running;
						EndAnimating(AnimResult.Done);
					}
					else
					{
						_cur = _start;

						_startTic = Environment.TickCount;	//Need to make this right to start spring.
						_endTic = _startTic + _totalTics;
						_curLoop++;
						_springing = false;
					}
				}
				else if (HasFlag(AnimFlag.Bounce))
				{
					if ((_numLoops > 0) && (_curLoop >= _numLoops))
					{
						// Move to destination, then exit this animation.
						_cur = _goal;

						_status &= ~AnimStatus.Running;
						EndAnimating(AnimResult.Done);
					}
					else
					{
						// Swapping start and goal makes the next pass run back the other way.
						_cur = _goal;
						_goal = _start;
						_start = _cur;

						_startTic = Environment.TickCount;  //Need to make this right to start spring.
						_endTic = _startTic + _totalTics;
						_curLoop++;
						_springing = false;
					}
				}
				else
				{
					SetPosition(_goal.X, _goal.Y);           // Make sure we're there just in case.
					_status &= ~AnimStatus.Running;           // Turn off Motion.
					EndAnimating(AnimResult.Done);
				}
			}
			else
			{
				// We're still animating.
				if (_springing)
				{
					// The spring is integrated in fixed steps of at most 10 ms. The last step is
					// full size even when less time remains, so 33 ms gives four 10 ms steps.
					float deltaTLimit = 0.01f;

					// This is in seconds.
					float deltaT = (curTic - _startTic) / 1000.0f;
					_startTic = curTic;

					// The step size is fixed once for the whole interval.
					float deltaTTarget = deltaT;
					if (deltaTLimit < deltaT)
					{
						deltaTTarget = deltaTLimit;
					}

					while (deltaT > 0)
					{
						// Damped spring: acceleration = -k * displacement - damping * velocity.
						float accelerationX = -_springConst * (_cur.X - _goal.X) - _springDamping * _velocity.X;
						float accelerationY = -_springConst * (_cur.Y - _goal.Y) - _springDamping * _velocity.Y;

						_velocity.X += (accelerationX * deltaTTarget);
						_velocity.Y += (accelerationY * deltaTTarget);

						_cur.X += (_velocity.X * deltaTTarget);
						_cur.Y += (_velocity.Y * deltaTTarget);

						SetPosition(_cur.X, _cur.Y);

						// The spring ends only when both axes have acceleration inside plus or
						// minus epsilon.
						if ((accelerationX > -_springEpsilon) && (accelerationX < _springEpsilon) &&
							(accelerationY > -_springEpsilon) && (accelerationY < _springEpsilon))
						{
							 _endTic = curTic;   // This will terminate the spring animation.
						}

						deltaT -= deltaTTarget;
					}
				}
				else
				{
					// We're doing some other type of Timed Motion.
					float t = (curTic - _startTic) / (float)_totalTics;
					if (t > 1.0f)
					{
						t = 1.0f;
					}

					if (t < 0.0f)
					{
						t = 0.0f;
					}

					// pi is 3.1415926535897931, or 180 degrees
					const float pi = (float)Math.PI;
					const float halfpi = (float)(Math.PI * 0.5);
					if (HasFlag(AnimFlag.EaseIn) && HasFlag(AnimFlag.EaseOut))
					{
						// Ease in and out: (1 + sin(-pi/2 + t*pi)) / 2 keeps 0.5 at 0.5, with zero
						// slope at both ends.
						t = (1.0f + (float)Math.Sin(-halfpi + t * pi)) * 0.5f;
					}
					else if (HasFlag(AnimFlag.EaseIn))
					{
						// Ease in: 1 - cos(t*pi/2); t = 0.5 gives about 0.293.
						t = 1.0f + (float)Math.Sin(-halfpi + t * halfpi);
					}
					else if (HasFlag(AnimFlag.EaseOut))
					{
						// Ease out: sin(t*pi/2); t = 0.5 gives about 0.707.
						t = (float)Math.Sin(t * halfpi);
					}

					if (t > 1.0f)
					{
						t = 1.0f;
					}

					SetPosition(_start.X + (_goal.X - _start.X) * t, _start.Y + (_goal.Y - _start.Y) * t);
				}
			}

			_status |= AnimStatus.VectorChanged;

			return _status;
		}

		protected void AddStatus(AnimStatus status)
		{
			_status |= status;
		}

		protected void RemoveStatus(AnimStatus status)
		{
			_status = _status & ~status;
		}

		/// <summary>
		/// Returning false means the value could not move. Dragimator uses this to detect an
		/// extent.
		/// </summary>
		protected virtual bool SetPosition(float x, float y)
		{
			_cur.X = x;
			_cur.Y = y;

			return true;
		}

		protected virtual void EndAnimating(AnimResult result)
		{}
	}

	/// <summary>
	/// Combines three VectorAnimations. Rotation is stored in both X and Y of _animRot and read
	/// from X.
	/// </summary>
	public class Animator
	{
		public delegate void EndAnimatingHandler(AnimResult result);
		public event EndAnimatingHandler AnimationDone;

		protected VectorAnimation _animPos;
		protected VectorAnimation _animRot;
		protected VectorAnimation _animScale;
		protected AnimStatus _status;
		protected AnimStatus _prevStatus;

		public virtual PointF Scale
		{
			get { return _animScale.Current; }

			set { ScaleTo(value, 0, AnimFlag.Normal); }
		}

		public virtual float Rotation
		{
			get { return _animRot.Current.X; }

			set { RotateTo(value, 0, AnimFlag.Normal); }
		}

		public virtual Point Position
		{
			get { return Point.Round(_animPos.Current); }

			set { MoveTo(value, 0, AnimFlag.Normal); }
		}

		public Animator()
		{
			_animPos = new VectorAnimation();
			_animRot = new VectorAnimation();
			// Scale starts at 1,1 so the object begins unscaled.
			_animScale = new VectorAnimation(new PointF(1.0f, 1.0f));
		}

		public virtual AnimStatus Update(int curTic)
		{
			_status = AnimStatus.None;

			_status |= _animScale.Update(curTic);
			_status |= _animRot.Update(curTic);
			_status |= _animPos.Update(curTic);

			// Fires once, on the Update where the combined status changes from anything to None. A
			// one-time jump counts, because its VectorChanged is reported on one Update and
			// cleared on the next.
			if (_prevStatus != AnimStatus.None && _status == AnimStatus.None && AnimationDone != null)
			{
				AnimationDone(AnimResult.Done);
			}

			_prevStatus = _status;

			return _status;
		}

		public void MoveBy(PointF delta, float seconds, AnimFlag flags)
		{
			_animPos.MoveBy(delta, seconds, flags);
			_status |= _animPos.Status;
		}

		public void MoveBy(float x, float y, float seconds, AnimFlag flags)
		{
			_animPos.MoveBy(x, y, seconds, flags);
			_status |= _animPos.Status;
		}

		public void MoveTo(PointF loc, float seconds, AnimFlag flags)
		{
			_animPos.MoveTo(loc, seconds, flags);
			_status |= _animPos.Status;
		}

		public void MoveTo(float x, float y, float seconds, AnimFlag flags)
		{
			_animPos.MoveTo(x, y, seconds, flags);
			_status |= _animPos.Status;
		}

		public void RotateBy(float delta, float seconds, AnimFlag flags)
		{
			_animRot.MoveBy(delta, delta, seconds, flags);
			_status |= _animRot.Status;
		}

		public void RotateTo(float angle, float seconds, AnimFlag flags)
		{
			_animRot.MoveTo(angle, angle, seconds, flags);
			_status |= _animRot.Status;
		}

		public void ScaleBy(PointF delta, float seconds, AnimFlag flags)
		{
			_animScale.MoveBy(delta, seconds, flags);
			_status |= _animScale.Status;
		}

		public void ScaleBy(float x, float y, float seconds, AnimFlag flags)
		{
			_animScale.MoveBy(x, y, seconds, flags);
			_status |= _animScale.Status;
		}

		public void ScaleTo(PointF scale, float seconds, AnimFlag flags)
		{
			_animScale.MoveTo(scale, seconds, flags);
			_status |= _animScale.Status;
		}

		public void ScaleTo(float x, float y, float seconds, AnimFlag flags)
		{
			_animScale.MoveTo(x, y, seconds, flags);
			_status |= _animScale.Status;
		}
	} // public class Animator
} // namespace PelteMex.Core
