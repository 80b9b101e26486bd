/*
 * A drop-down panel that stacks selectable text buttons in one column and can be animated open or
 * closed. AddButton appends a child button, and CalcRects lays every child out as a row of
 * ButtonSize height and records the total height in ContentSize. DropDownButtonList forwards its
 * AnimateDown and AnimationOrigin to this panel, and the animation moves AnimatableValue between 0
 * and the ContentSize height. While the panel is modal, choosing a button or pressing outside it
 * ends the modal state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.Atom
{
	public class ButtonPanel : AtomOpen, IAnimatable
	{
		private ThemeSubClass _themeSubClass;
		private Size _buttonSize;
		private Size _contentSize;

		/// <summary>
		/// Visible band used only while AnimateDown is set; AnimatableValue updates it through
		/// Clip, and both clipping overrides pass it to SetClientSpace.
		/// </summary>
		private Rectangle _ClipRect;
		/// <summary>
		/// The drop-down this panel belongs to; the screen model gets the owner's entry instead of
		/// the panel's own.
		/// </summary>
		private DropDown _owner;

		public Size ButtonSize
		{
			get { return _buttonSize; }
			set
			{
				// Re-running the layout here gives existing buttons the new row height straight
				// away.
				_buttonSize = value;
				CalcRects();
			}
		}

		public Size ContentSize => _contentSize;

	    public bool AnimateDown { get; set; }

	    public int AnimationOrigin { get; set; }

	    public ButtonPanel(MainWindow mainWindow, DropDown owner) : base(mainWindow)
		{
			_owner = owner;
			_themeSubClass = Theme.Classes[Theme.Class.Edit].GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0));
		}

		public void AddButton(string title, Button.OnButtonSelectHandler onClick, object tag)
		{
			// The panel becomes selectable once it holds at least one button.
			Capabilities = Capability.Selectable;

			TextFormatting format = GetTextFormattingStyle();

			// Created with an empty rectangle because CalcRects assigns the real bounds below.
			Button button = new Button(MainWindow, new Rectangle(), (PelteMex.LWData.SymbolReference)null, title, SmartSymLayout.LabelOnlyCenter, format);
			button.Capabilities = Capability.Selectable;
			button.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);
			button.OnButtonSelect += btn_OnButtonSelect;
			button.OnButtonSelect += onClick;
			button.SuppressUsage = true;
			button.Tag = tag;

			AddChild(button);
			CalcRects();
		}

		public void Clear()
		{
			// Recomputing afterwards leaves ContentSize holding only the frame height, since no
			// rows remain.
			RemoveChildren(true);
			CalcRects();
		}

		public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
		{
			// With no owner the panel adds nothing to the screen model.
			if (_owner != null)
			{
				_owner.AddSelfToScreenModel(modelList, flags, isRootAtom);
			}
		}

		protected override void OnDraw(AtomDC dc)
		{
			_themeSubClass.Draw(dc, LocalRect);
		}

		public override Rectangle ClientRect => _themeSubClass.GetRect(ThemeRect.Client, LocalRect, null);

	    public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);

			// Only size changes trigger a new layout, because row width follows ClientRect width.
			if ((type & AtomTransformType.Size) != 0)
			{
				CalcRects();
			}
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			// While modal, a press outside LocalRect closes the panel and is not passed on to the
			// children.
			if (Modal)
			{
				if (!LocalRect.Contains(e.Location))
				{
					ModalEnd();
					return;
				}
			}

			base.OnMouseDown(e);
		}

		protected override bool SetClipping(AtomDC dc)
		{
			// During a downward animation drawing is limited to _ClipRect, so only the revealed
			// band shows.
			if (AnimateDown)
			{
				return dc.SetClientSpace(_localMatrix, _ClipRect);
			}

			return base.SetClipping(dc);
		}

		protected override bool SetChildClipping(AtomDC dc)
		{
			if (AnimateDown)
			{
				return dc.SetClientSpace(_localClientMatrix, _ClipRect);
			}

			return base.SetChildClipping(dc);
		}

		public override Rectangle OcclusionRect
		{
			get
			{
				// While animating down, the panel reports a zero-size occlusion rectangle at its
				// position.
				if (AnimateDown)
				{
					return new Rectangle(Position.X, Position.Y, 0, 0);
				}
				else
				{
					return base.OcclusionRect;
				}
			}
		}

		private void btn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			ModalEnd();
		}

		/// <summary>
		/// Example: client width 200, ButtonSize height 50, three children give rows at Y 0, 50 and
		/// 100, each 200×50; the total 150 plus the frame (BoundingBox height minus ClientRect
		/// height, say 10) makes ContentSize height 160, while its width comes from
		/// ButtonSize.Width.
		/// </summary>
		private void CalcRects()
		{
			int totalHeight = 0;
			Rectangle r = new Rectangle(0, 0, ClientRect.Width, _buttonSize.Height);
			if (Children != null)
			{
				foreach (Atom child in Children)
				{
					child.BoundingBox = r;
					r.Y += _buttonSize.Height;
					totalHeight += _buttonSize.Height;
				}
			}

			totalHeight += BoundingBox.Height - ClientRect.Height;

			_contentSize = new Size(ButtonSize.Width, totalHeight);
		}

		private void Clip(Rectangle clipRect)
		{
			_ClipRect = clipRect;
		}

		#region IAnimatable

		public Point AnimatableValue
		{
			get { return new Point(0, Size.Height); }
			set
			{
				// The panel keeps its full content height and slides so the clip shows value.Y
				// pixels starting at AnimationOrigin. Example: content 160, value 40 gives Y =
				// origin − 120 and a clip band from local Y 120 with height 40. Otherwise the
				// bottom stays at AnimationOrigin and the height grows to value.Y.
				if (AnimateDown)
				{
					Size = new Size(Size.Width, _contentSize.Height);
					Position = new Point(Position.X, AnimationOrigin - (_contentSize.Height - value.Y));
					Clip(new Rectangle(0, _contentSize.Height - value.Y, Size.Width, value.Y));
				}
				else
				{
					Position = new Point(Position.X, AnimationOrigin - value.Y);
					Size = new Size(Size.Width, value.Y);
				}

				// The whole window is invalidated because the panel moves as well as resizes.
				MainWindow.Invalidate();
			}
		}

		public Point AnimatableMinValue => new Point(0, 0);

	    public Point AnimatableMaxValue => new Point(0, _contentSize.Height);

	    public void AnimatableDone(AnimResult result, object tag)
		{
		}
		#endregion IAnimatable
	}
}
