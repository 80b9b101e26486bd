using System;

using System.Drawing;
using System.Threading;
using System.Timers;

namespace PelteMex.Core
{
	/// <summary>
	/// Drives an IAnimatable's value either toward a point or with drag momentum. A 33 ms
	/// System.Timers.Timer runs each step on the SynchronizationContext captured at construction.
	/// </summary>
	public class Dragimator : VectorAnimation, IDisposable
	{
		public delegate void EndAnimatingHandler(AnimResult result);
		public event EndAnimatingHandler AnimationDone;

		private const int _ticsPerSec = 1000;
		private bool _disposed;
		protected IAnimatable _animatable = null;
		protected System.Timers.Timer _timer;
		private bool _inDragTimer;
		private SynchronizationContext _SyncContext;

		// X and Y can be individially controlled. I.E. Set to false to keep the animation to move in the Y.
		protected bool _xEnabled;
		protected bool _yEnabled;
		protected object _tag;

		protected PointF _startValue; // This is the initial value of the animatable Value.
		// This along with the delta of position movement that 
		// this has gone through during animation will allow for setting back the animatable value.
		// i.e. Natural springing...

		public Point PosThreshold
		{
			set; get; // If dragable to less that this, we're not dragable.
		}

		public PointF MinVelocity
		{
			set;  // Min/Max Amount we will accelerate to.
			get;
		}

		public PointF MaxVelocity
		{
			set;
			get;
		}

		public PointF Deceleration
		{
			set;
			get; // How quickly we slow down.
		}

		//Hide the default constructor - Require a valid IAnimatable Implemetor
		private Dragimator()
		{
		}

		public Dragimator(IAnimatable animatable)
		{
			_animatable = animatable;
			// When constructed where Current is null, timer ticks do no work and AnimationDone
			// never fires.
			_SyncContext = SynchronizationContext.Current;

			_status = AnimStatus.None;
			_tag = null;

			PosThreshold = new Point(3, 3);

			MinVelocity = new PointF(100, 100);
			MaxVelocity = new PointF(10000, 10000);
			Deceleration = new PointF(1000, 1000);

			_timer = new System.Timers.Timer();
			_timer.Interval = 33;
			_timer.Elapsed  += new ElapsedEventHandler(Timer_Elapsed);
		}

		public bool AnimateTo(Point p, float sec, AnimFlag flags)
		{
			return AnimateTo(p, sec, flags, null);
		}

		// This will animate from the initial to the destination.
		public bool AnimateTo(Point p, float sec, AnimFlag flags, object tag)
		{
			// Stop clears every status bit, including DragStarted, so timer ticks go to Update
			// instead of UpdateDragAnimate.
			Stop();
			_startValue = _animatable.AnimatableValue;

			if (_startValue.X == p.X && _startValue.Y == p.Y)
			{
				return false;
			}

			_tag = tag;

			_xEnabled = _yEnabled = true;

			MoveTo(p, sec, flags);

			// MoveTo has already set _goal to p. Start and current are then replaced with the
			// animatable's value so interpolation runs from where the value really is.
			_start = _startValue; // Both start and current are at the animatable positions.
			_cur = _start;

			StartAnimating();
			return true;
		}

		public bool DragStart(Point p, bool bEnableX, bool bEnableY)
		{
			Stop();

			_xEnabled = bEnableX;
			_yEnabled = bEnableY;

			// Both, the drag start and the current position are at touch position.
			_cur = _start = p;
			_startValue = _animatable.AnimatableValue;
			_velocity.X = _velocity.Y = 0;
			_startTic = Environment.TickCount;

			AddStatus(AnimStatus.DragStarted);
			return true;
		}

		public bool DragPos(Point p)
		{
			// Ignored unless a drag was started and no animation is running.
			if (!HasStatus(AnimStatus.DragStarted) || HasStatus(AnimStatus.Running))
			{
				return false;
			}

			// As soon as we move more than the threshold - status will be DRAGMOVED.
			if (!HasStatus(AnimStatus.DragMoved))
			{
				// Movement must pass the threshold on either axis, 3 px by default; smaller moves
				// leave the value untouched.
				if (Math.Abs(p.X - _start.X) > PosThreshold.X || Math.Abs(p.Y - _start.Y) > PosThreshold.Y)
				{
					AddStatus(AnimStatus.DragMoved);
				}
			}

			// This is to filter out the jitter associated with pen clicks that are taken to be drag starts.
			if (HasStatus(AnimStatus.DragMoved))
			{
				int tickCount = Environment.TickCount;

				// This is in seconds.
				float deltaT = tickCount - _startTic;
				// The elapsed time is floored at 1000/30 = 33 ms, so fast events can't produce
				// huge speeds. For example 10 px in 5 ms counts as 33 ms, giving about 303 px/s.
				if (deltaT < _ticsPerSec / 30)
				{
					deltaT = _ticsPerSec / 30;
				}

				deltaT = (float)deltaT / _ticsPerSec;

				_velocity.X = _xEnabled ?
					(float)(p.X - _cur.X) / deltaT : 0.0f;

				_velocity.Y = _yEnabled ?
					(float)(p.Y - _cur.Y) / deltaT : 0.0f;

				// In relative mode the value moves opposite to the touch. With startValue.X 100
				// and a drag from 50 to 80, X becomes 70.
				SetPosition(p.X, p.Y, false);

				_startTic = tickCount;
			}

			return true;
		}

		public bool DragAnimate()
		{
			return DragAnimate(_velocity, null);
		}

		public bool DragAnimate(object tag)
		{
			return DragAnimate(_velocity, tag);
		}

		/// <summary>
		/// DragStarted is left set, so timer ticks run UpdateDragAnimate. _start is reset to the
		/// origin, so _cur measures travel from zero.
		/// </summary>
		public bool DragAnimate(PointF velocity, object tag)
		{
			RemoveStatus(AnimStatus.DragMoved);

			_flags = AnimFlag.Normal;
			_velocity = velocity;
			_tag = tag;

			// Stops and returns false only when both axes are below MinVelocity, 100 px/s by
			// default.
			if (Math.Abs(_velocity.X) < MinVelocity.X && Math.Abs(_velocity.Y) < MinVelocity.Y)
			{
				Stop();
				return false;
			}

			if (_velocity.X > MaxVelocity.X)
			{
				_velocity.X = MaxVelocity.X;
			}
			else if (_velocity.X < -MaxVelocity.X)
			{
				_velocity.X = -MaxVelocity.X;
			}

			if (_velocity.Y > MaxVelocity.Y)
			{
				_velocity.Y = MaxVelocity.Y;
			}
			else if (_velocity.Y < -MaxVelocity.Y)
			{
				_velocity.Y = -MaxVelocity.Y;
			}

			_start.X = _start.Y = 0;
			_cur = _start;

			_startValue = _animatable.AnimatableValue;
			_startTic = Environment.TickCount;

			StartAnimating();

			return true;
		}

		public void Stop()
		{
			_timer.Stop();
			_status = AnimStatus.None;
		}

		protected override bool SetPosition(float x, float y)
		{
			return SetPosition(x, y, true);
		}

		protected override void EndAnimating(AnimResult result)
		{
			// Stop must run first. Otherwise an animation started from within AnimatableDone would
			// be stopped straight away.
			Stop();
			_animatable.AnimatableDone(result, _tag);
			SendAnimationDoneEvent(result);
		}

		private void StartAnimating()
		{
			_timer.Start();

			AddStatus(AnimStatus.Running);
		}

		private void SendAnimationDoneEvent(AnimResult result)
		{
			if (AnimationDone != null && _SyncContext != null)
			{
				_SyncContext.Send(state =>
				{
					AnimationDone(result);
				}, null);
			}
		}

		private void Timer_Elapsed(Object sender, ElapsedEventArgs e)
		{
			// Timer events can overlap on pool threads; a tick that arrives while one is running
			// is skipped. Send blocks this thread until the work has run.
			if (_inDragTimer)
			{
				return;
			}

			_inDragTimer = true;

			if (HasStatus(AnimStatus.DragStarted))
			{
				if (_SyncContext != null)
				{
					_SyncContext.Send(state =>
					{
						UpdateDragAnimate();
					}, null);
				}
			}
			else
			{
				// We are animating to an destination
				if (_SyncContext != null)
				{
					_SyncContext.Send(state =>
					{
						Update();
					}, null);
				}
			}

			_inDragTimer = false;
		}

		// Note that of any of the Dragimating stuff currently, animatable object
		// will NEVER receive a bool of false.
		private void UpdateDragAnimate()
		{
			int tickCount = Environment.TickCount;

			// This is in seconds.
			float deltaT = tickCount - _startTic;

			if (deltaT < (_ticsPerSec / 30))
			{
				deltaT = (_ticsPerSec / 30);
			}

			deltaT = deltaT / _ticsPerSec;

			float deltaXVel = Deceleration.X * deltaT;
			float deltaYVel = Deceleration.Y * deltaT;

			if (_velocity.X > 0)
			{
				deltaXVel *= -1.0f;
			}

			if (_velocity.Y > 0)
			{
				deltaYVel *= -1.0f;
			}

			_startTic = tickCount;

			// A speed that would change sign is set to 0, as is a disabled axis.
			if (!_xEnabled || _velocity.X == 0 || (_velocity.X > 0 && _velocity.X + deltaXVel < 0) || (_velocity.X < 0 && _velocity.X + deltaXVel > 0))
			{
				_velocity.X = 0;
			}
			else
			{
				_velocity.X += deltaXVel;
			}

			if (!_yEnabled || _velocity.Y == 0 || (_velocity.Y > 0 && _velocity.Y + deltaYVel < 0) || (_velocity.Y < 0 && _velocity.Y + deltaYVel > 0))
			{
				_velocity.Y = 0;
			}
			else
			{
				_velocity.Y += deltaYVel;
			}

			float v = 1;
			deltaT *= v;

			float newX = _cur.X + _velocity.X * deltaT;
			float newY = _cur.Y + _velocity.Y * deltaT;

			AnimResult result = AnimResult.Done;

			// False means both axes sit at an extent; motion then stops with HitExtent.
			if (!SetPosition(newX, newY, false))
			{
				result = AnimResult.HitExtent;
				_velocity.X = _velocity.Y = 0;
			}

			const float eps = .1f;

			if (Math.Abs(_velocity.X) < eps && Math.Abs(_velocity.Y) < eps)
			{
				// We're done!
				EndAnimating(result);
			}
		}

		// For Animating absolute means from start position, with x,y usually from animatable value
		// No absoulte means is used in computing the animatable value while in DraAnimating mode.
		private bool SetPosition(float x, float y, bool absolute)
		{
			Point min = _animatable.AnimatableMinValue;
			Point max = _animatable.AnimatableMaxValue;

			if (!_xEnabled)
			{
				x = _start.X;
			}

			if (!_yEnabled)
			{
				y = _start.Y;
			}

			_cur.X = (float)x;
			_cur.Y = (float)y;

			PointF newVal;
			if (absolute)
			{
				newVal = new PointF(x, y);
			}
			else
			{
				newVal = new PointF(_startValue.X - (x - _start.X), _startValue.Y - (y - _start.Y));
			}

			if (newVal.X < min.X)
			{
				newVal.X = min.X;
			}
			else if (newVal.X > max.X)
			{
				newVal.X = max.X;
			}

			if (newVal.Y < min.Y)
			{
				newVal.Y = min.Y;
			}
			else if (newVal.Y > max.Y)
			{
				newVal.Y = max.Y;
			}

			_animatable.AnimatableValue = Point.Round(newVal);
			// The value is read back so the check uses what the animatable actually kept.
			Point val = _animatable.AnimatableValue;

			if ((val.X > min.X && val.X < max.X) || (val.Y > min.Y && val.Y < max.Y))
			{
				return true;
			}

			return false;
		}

		#region IDispose Pattern

		~Dragimator()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// On the finalizer path only the flags are reset; the timer is disposed only by Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				// If disposing is true, it means the method is called explicitly through Dispose by the client
				// and managed resources can be released.
				if (disposing)
				{
					if (_timer != null)
					{
						Stop();// Cancel any delay timer if we have one and kill the thread.

						_timer.Dispose();
						_timer = null;
					}
				}
			}

			_disposed = true;
			_animatable = null;
		}

		#endregion
	} // public class Dragimator
} // namespace PelteMex.Core
