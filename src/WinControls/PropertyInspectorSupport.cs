using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    #region Interface: IGenericPropertyEditor

    /// <summary>
    /// Supports a two-pass layout: first each editor reports its size and label width, then all are
    /// sized with the widest label so the labels line up.
    /// </summary>
    public interface IGenericPropertyEditor
    {
        Size GetControlSize( int availableWidth, out int labelWidth );
        void SetControlSize( int maxLabelWidth, int availableWidth );
    }

    #endregion

    #region Interface: IPropertyPaneEditor

    public delegate void PropertyEditorValueChangedEvent( IPropertyPaneEditor editor, int subEditorId,
        object value, PropertyEditorChangeFlag changeFlags );
    
    /// <summary>
    /// Flags combine; Normal (0) means none is set.
    /// </summary>
    [ Flags ]
    public enum PropertyEditorChangeFlag
    {
        Normal              = 0x00000000,
        /// <summary>
        /// ValueAlreadySet marks a change that the editor has already written.
        /// </summary>
        ValueAlreadySet     = 0x00000001,
        NoUndo              = 0x00000002,
        /// <summary>
        /// Incremental goes with PropertyUndoType.Incremental.
        /// </summary>
        Incremental         = 0x00000004,
        Invalidate          = 0x00000008,
        InvalidateEditors   = 0x00000010,
        /// <summary>
        /// The pane lays its editors out again, as the editor's size changed.
        /// </summary>
        ResizeControl       = 0x00000020,
        /// <summary>
        /// The pane leaves the other editors' shown values as they are.
        /// </summary>
        RefreshNotNeeded    = 0x00000040,
        Commit              = 0x00000080,
        Instance            = 0x00000100,
        DataUpdatedSentenceColorWorkAround = 0x00000200,

        // Names the editors use for the flags above.
        None                = Normal,
        Refresh             = InvalidateEditors,
        Transient           = Incremental
    }

    /// <summary>
    /// An editor is expected to send the PropertyValueChanged event FOR EVERY
    /// FIELD that is specified in the CProperties object, when in attach mode.
    /// 
    /// The only exception is if no field changes, which is a valid case. Editors
    /// may want to try and determine the 'changed' status before firing the event,
    /// to prevent undo stacks from getting filled with useless actions. This can
    /// be done by calling pCollection.CacheValue with a known original value. After
    /// the change event, the new value should be supplied in the value object.
    /// </summary>
    public interface IPropertyPaneEditor : IDisposable
    {
        event PropertyEditorValueChangedEvent PropertyValueChanged;
        
        /// <summary>
        /// Returns the control that edits the given collection under the given display name.
        /// </summary>
        Control Attach( PropertyCollection propertyCollection, string displayName );
        void RefreshValue( PropertyCollection propertyCollection );
        Size SetControlSize( int availableWidth );
    }

    #endregion

    #region Interface: IPropertyPaneEditable

    public interface IPropertyPaneEditable
    {
        string FriendlyObjectName { get; }
        IEnumerator GetPropertyEnumerator();
    }

    #endregion

    #region Undo Support

    public enum PropertyUndoType
    {
        None,
        Normal,
        Incremental
    }

    public delegate void PropertyValueChangedEvent( PropertyCollection propertyCollection, 
        PropertyUndoType undoType);


    #endregion

    #region Property Constraints

    /// <summary>
    /// Flags combine; None (0) means no constraint.
    /// </summary>
    [ Flags ]
    public enum PropertyConstraint
    {
        None            = 0x00000000,
        SingleInstance  = 0x00000001,
        SingleType      = 0x00000002
    }


    #endregion
}
