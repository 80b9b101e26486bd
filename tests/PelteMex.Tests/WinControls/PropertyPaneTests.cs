/*
 * Feeds objects that describe their own properties into DvPropertyPane and works the generated
 * editors as a user would. Swatch lists each property by name and a type number. The pane matches
 * those numbers against registered descriptors, puts described properties in their group with the
 * named editor type, and places the rest in a generic Properties group. Find<T> walks the pane's
 * control tree to reach the editors the pane built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	/// <summary>
	/// The check box editor, clicked as the user would; the pane makes only top-level public
	/// editor types.
	/// </summary>
	public class ClickableBoolEditor : BoolPropertyEditor
	{
		public void UserClick() { OnClick(System.EventArgs.Empty); }
	}

	public class PropertyPaneTests
	{
		public enum Shape { Round, Square }

		/// <summary>
		/// An object as the designer's tools are: it lists its properties by name and type.
		/// </summary>
		public class Swatch : IPropertyPaneEditable
		{
			/// <summary>
			/// Type numbers the pane uses as keys; AddDescripter ties a descriptor to VisibleType.
			/// </summary>
			public const int LabelType = 1, VisibleType = 2, ShapeType = 3;

			public string Label { get; set; }
			public bool Visible { get; set; }
			public Shape Shape { get; set; }

			public string FriendlyObjectName { get { return "Swatch"; } }

			public IEnumerator GetPropertyEnumerator()
			{
				yield return new PropertyPaneProperty("Label", LabelType);
				yield return new PropertyPaneProperty("Visible", VisibleType);
				yield return new PropertyPaneProperty("Shape", ShapeType);
			}
		}

		/// <summary>
		/// Depth-first: a control is yielded before anything inside it, so editors come out grouped
		/// by their containers.
		/// </summary>
		private static IEnumerable<T> Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (T found in Find<T>(child))
					yield return found;
			}
		}

		[Fact]
		public void TypingInAnEditorSetsThePropertyOnEverySelectedObject()
		{
			Swatch a = new Swatch { Label = "cat" }, b = new Swatch { Label = "dog" };
			using (DvPropertyPane pane = new DvPropertyPane { Size = new Size(250, 400) })
			{
				List<PropertyUndoType> changes = new List<PropertyUndoType>();
				pane.PropertyValueChanged += (collection, undo) => changes.Add(undo);
				pane.SelectedObjects = new object[] { a, b };

				GenericTextPropertyEditor label = Find<GenericTextPropertyEditor>(pane).Single();
				// With the selected labels differing, the editor shows empty text; one edit then
				// writes to both objects and raises one change.
				Assert.Equal("", label.Text);   // the two labels differ
				label.Text = "bird";

				Assert.Equal("bird", a.Label);
				Assert.Equal("bird", b.Label);
				Assert.Equal(PropertyUndoType.Normal, Assert.Single(changes));
			}
		}

		[Fact]
		public void DescribedPropertiesGetTheirEditorInTheirGroupAndTheRestGenericOnes()
		{
			Swatch swatch = new Swatch { Shape = Shape.Square };
			using (DvPropertyPane pane = new DvPropertyPane { Size = new Size(250, 400) })
			{
				pane.AddGroup(new PropertyGroupDescriptor(0, "Settings"));
				// Described as group 0, Visible lands in Settings; properties with no descriptor
				// fall into Properties after it.
				pane.AddDescripter(Swatch.VisibleType, new PropertyDescriptor(0, 0, 0, "Shown", typeof(ClickableBoolEditor), -1, 0, PropertyConstraint.None));
				pane.SelectedObjects = new object[] { swatch };

				PropertyGroupBox[] boxes = Find<PropertyGroupBox>(pane).ToArray();
				Assert.Equal(new[] { "Settings", "Properties" }, boxes.Select(box => box.Text));
				// The message shows both boxes' bounds if Settings does not end above Properties.
				Assert.True(boxes[0].Bottom <= boxes[1].Top, boxes[0].Bounds + " " + boxes[1].Bounds);

				ClickableBoolEditor shown = Find<ClickableBoolEditor>(boxes[0]).Single();
				shown.UserClick();
				Assert.True(swatch.Visible);

				GenericEnumPropertyEditor shape = Find<GenericEnumPropertyEditor>(boxes[1]).Single();
				Assert.Equal("Square", shape.Text);
				// Index 0 of the enum editor is Round, the first value of Shape.
				shape.SelectedIndex = 0;
				Assert.Equal(Shape.Round, swatch.Shape);
			}
		}

		[Fact]
		public void SelectingNothingClearsThePane()
		{
			using (DvPropertyPane pane = new DvPropertyPane())
			{
				pane.SelectedObjects = new object[] { new Swatch() };
				pane.SelectedObjects = null;
				Assert.Empty(Find<Control>(pane));
			}
		}
	}
}
