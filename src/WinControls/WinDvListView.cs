/*
 * Wraps a DvListView in a ControlHost. The constructor builds the list through the overridable
 * Factory, turns on double buffering and hosts it, and mouse-wheel input is turned into scroll
 * offsets.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls {
	public class WinDvListView : ControlHost {
		public DvListView ListView {
			get {
				return _listView;
			}
		}

		public WinDvListView() {
			_listView = Factory();
			_listView.DoubleBuffered = true;
			SetHostedControl(_listView);
		}

		/// <summary>
		/// With 3 wheel lines the factor is 15, so one notch up (Delta 120) lowers Y by 15; the
		/// offset is read from the host and written to the list.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {
			int factor = SystemInformation.MouseWheelScrollLines * 5/*PS0002366*/;
			int delta = e.Delta * factor / 120;
			Point scrollPoint = ScrollPosition;
			scrollPoint.Y -= delta;
			_listView.ScrollPosition = scrollPoint;
		}

		/// <summary>
		/// Called from this class's constructor, so an override runs before a subclass's own
		/// constructor body and must not rely on that subclass's fields.
		/// </summary>
		protected virtual DvListView Factory() {
			return new DvListView(this);
		}

		protected DvListView _listView;
	}
}
