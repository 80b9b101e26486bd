/*
 * Describes one project variable: its type, name, prompt, flags, display order, initial and
 * current values, and constraint. Load reads it from a "var" XML element and then repairs missing
 * values; Save writes the same layout back. Reset and ValidateValues keep the current value in
 * step with the initial value. IncrementReferences registers audio, video and symbol file names
 * held in the initial value, whether scalar, list or table, with a media cache under a path built
 * from the variable name.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using DataManager;
using PelteMex.CoreDialogs;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.AseCore.Ast;

namespace ProjectSys {
    public class MpsVariable {
        /// <summary>
        /// Controls which XML shape is accepted for the initial value and how references are
        /// gathered.
        /// </summary>
        public AseValueType Type;
        public string Name, Prompt, Description;
        public MpsVarFlags Flags;
        /// <summary>
        /// Defaults to -1, both in the constructor and when the "order" attribute is missing.
        /// </summary>
        public int OrderIndex;
        /// <summary>
        /// Kept only for variables with a save flag; Load skips it otherwise, and Save omits it.
        /// </summary>
        public AseVariable CurrentValue;
        public AseVariable InitialValue;
        public AseVarConstraint Constraint;

        public const string XmlNode_Root = "var";
        public const string XmlNode_Description = "desc";
        public const string XmlNode_Prompt = "prompt";
        public const string XmlNode_InitialValue = "init";
        public const string XmlNode_CurrentValue = "cur";
        public const string XmlNode_MinValue = "min";
        public const string XmlNode_MaxValue = "max";
        public const string XmlNode_EnumName = "enum";

        public const string XmlAttr_Type = "type";
        public const string XmlAttr_Name = "name";
        public const string XmlAttr_Flags = "flags";
        public const string XmlAttr_OrderIndex = "order";
//=============================================================================
        public MpsVariable() {
            // Flags start at zero, and Description and Prompt stay null until set.
            Type = AseValueType.Object;
            Name = null;
            CurrentValue = null;
            InitialValue = null;
            OrderIndex = -1;
            Constraint = new AseVarConstraint();
        }
//=============================================================================
        public MpsVariable(string name, AseVariable variable, MpsVarFlags flags) : this() {
            Name = name;
            CurrentValue = variable;
            Flags = flags;
        }
//=============================================================================
        public MpsVariable(MpsVariable var) {
            Name = var.Name;
            Type = var.Type;
            Description = var.Description;
            Prompt = var.Prompt;
            Flags = var.Flags;
            OrderIndex = var.OrderIndex;

            Constraint = new AseVarConstraint(var.Constraint);
            if (var.CurrentValue != null) {
                CurrentValue = var.CurrentValue.Clone();
            }
            if (var.InitialValue != null) {
                InitialValue = var.InitialValue.Clone();
            }
        }
//=============================================================================
        public MpsVariable Clone() {
            return new MpsVariable(this);
        }
//=============================================================================
        public bool HasFlag(MpsVarFlags flag) {
            // True if any bit of flag is set, so passing SaveMask matches any one of the save
            // bits.
            return ((flag & Flags) != 0);
        }
//=============================================================================
        public void Reset(bool resetSavedVars) {
            // We can't reset vars that are saved on close...
            if (!resetSavedVars && HasFlag(MpsVarFlags.SaveMask)) {
                return;
            }

            CurrentValue = (InitialValue == null) ? null : InitialValue.Clone();
        }
//=============================================================================
        public void IncrementReferences(MpsMediaCacheManager mngr, string baseRefPath) {
            if (Type == AseValueType.List) {
                AseListVar list = InitialValue as AseListVar;
                // A list whose element type holds no media file name is skipped entirely.
                if (list == null || IsEmbeddableType(list.ValueType) == false) {
                    return;
                }

                for (int i = 0; i < list.Count; i++) {
                    IncrementReferences(mngr, baseRefPath, list.GetElement(i + 1), list.ValueType, i, -1);
                }
            } else if (Type == AseValueType.Table) {
                AseTableVar table = InitialValue as AseTableVar;
                if (table == null) {
                    return;
                }

                int c = 0;
                foreach (AseTableColumn col in table.EnumColumns()) {
                    if (IsEmbeddableType(col.ValueType)) {
                        for (int r = 0; r < table.Count; r++) {
                            IncrementReferences(mngr, baseRefPath, table.GetElement(r + 1, c + 1), col.ValueType, r, c);
                        }
                    }
                    // The column counter advances for every column, including skipped ones, so a
                    // reported column index matches the column's position in the table.
                    c++;
                }
            } else {
                if (InitialValue != null) {
                    // A scalar passes its raw value, and -1 for both row and column selects the
                    // plain variable path.
                    IncrementReferences(mngr, baseRefPath, InitialValue.Value, Type, -1, -1);
                }
            }
        }
//=============================================================================
        private bool IsEmbeddableType(AseValueType type) {
            return (type == AseValueType.Audio || type == AseValueType.Video || type == AseValueType.Symbol);
        }
//=============================================================================
        private void IncrementReferences(MpsMediaCacheManager mngr, string baseRefPath, object value, AseValueType type, int row, int col) {
            string filename = null;

            if (type == AseValueType.Audio) {
                filename = value as string;
            } else if (type == AseValueType.Video) {
                filename = value as string;
            } else if (type == AseValueType.Symbol) {
                filename = value as string;
            } else {
                return;
            }

            // Null, empty or non-string values register nothing.
            if (!String.IsNullOrEmpty(filename) ) {
                if (row >= 0) {
                    if (col >= 0)
                        mngr.AddReference(filename, baseRefPath + "\\V" + Name + "\\X" + col.ToString() + "\\Y" + row.ToString());
                    else
                        mngr.AddReference(filename, baseRefPath + "\\V" + Name + "\\Y" + row.ToString());
                }
                else {
                    mngr.AddReference(filename, baseRefPath + "\\V" + Name);
                }
            }
        }
//=============================================================================
        public void ValidateValues() {
            if (Type == AseValueType.Table || Type == AseValueType.List) {
                if (InitialValue == null) {
                    if (Type == AseValueType.Table) {
                        InitialValue = new AseTableVar();
                    } else if (Type == AseValueType.List) {
                        InitialValue = new AseListVar();
                    }
                }

                if (CurrentValue == null) {
                    // Once the current value is cloned from the initial value, the columns already
                    // match, so the table check is skipped.
                    CurrentValue = InitialValue.Clone();
                    return;
                }

                // Make sure the column definitions match when necessary
                if (Type == AseValueType.Table) {
                    // If there are no columns, we'll clone the ones from initial value.

                    AseTableVar initTable = (AseTableVar)InitialValue;
                    AseTableVar table = (AseTableVar)CurrentValue;

                    // the only time there should be columns in the initial value
                    // and none in the normal value is right after reading an mdf
                    // or SVDF file
                    if (initTable.GetNumColumns() > 0 && table.GetNumColumns() <= 0) {
                        // Gives an empty current table the initial table's columns so that its
                        // cells line up with them.
                        table.CloneColumns(initTable);
                    }
                }
            } else {
                if (HasFlag(MpsVarFlags.SaveMask) && CurrentValue == null) {
                    // If this a saved var and the value doesn't exist, set it to its initial value
                    if (InitialValue != null) {
                        CurrentValue = InitialValue.Clone();
                    }
                }
            }
        }

        #region XML I/O

//=============================================================================
        public bool Load(XPathNavigator node) {
            Type = (AseValueType)TextConverter.Enum(typeof(AseValueType), node.GetAttribute(XmlAttr_Type, string.Empty), AseValueType.Text);
            Name = node.GetAttribute(XmlAttr_Name, string.Empty);
            Flags = (MpsVarFlags)TextConverter.Enum(typeof(MpsVarFlags), node.GetAttribute(XmlAttr_Flags, string.Empty), MpsVarFlags.None);
            OrderIndex = TextConverter.Int(node.GetAttribute(XmlAttr_OrderIndex, string.Empty), -1);

            var nIter = node.SelectChildren(XPathNodeType.Element);
            while (nIter.MoveNext()) {
                var curNode = nIter.Current;

                var name = curNode.Name;
                if (string.Equals(name, XmlNode_Description, StringComparison.OrdinalIgnoreCase)) {
                    Description = XmlHelper.ReadCData(curNode, string.Empty);
                }
                else if (string.Equals(name, XmlNode_Prompt, StringComparison.OrdinalIgnoreCase)) {
                    Prompt = XmlHelper.ReadCData(curNode, string.Empty);
                }
                else if (string.Equals(name, XmlNode_InitialValue, StringComparison.OrdinalIgnoreCase) == true) {
                    // Parsed with the declared Type. For example, a Table variable whose init
                    // holds a list yields null here, and ValidateValues then substitutes an empty
                    // table.
                    InitialValue = LoadValueObj(curNode, Type);
                }
                else if (string.Equals(name, XmlNode_CurrentValue, StringComparison.OrdinalIgnoreCase) == true) {
                    // Only load current values if the flags say so...
                    if (HasFlag(MpsVarFlags.SaveMask)) {
                        // Loaded as Object, so a table, list or single value is accepted
                        // regardless of the declared type.
                        CurrentValue = LoadValueObj(curNode, AseValueType.Object);
                    }
                }
                else if (string.Equals(name, "cnst", StringComparison.OrdinalIgnoreCase) == true) {
                    Constraint.Load(curNode);
                }
            }

            // Runs after all children are read, so missing or mismatched values are repaired from
            // whatever initial value was loaded.
            ValidateValues();
            return true;
        }
//=============================================================================
        public void Save(XmlWriter writer) {
            XmlHelper.WriteStartElement(writer, XmlNode_Root, new string[] {
                XmlAttr_Type, Type.ToString(),
                XmlAttr_Name, Name,
                XmlAttr_Flags, Flags.ToString(),
                XmlAttr_OrderIndex, OrderIndex.ToString()
                });

                XmlHelper.WriteCData(writer, XmlNode_Description, Description);
                XmlHelper.WriteCData(writer, XmlNode_Prompt, Prompt);

                if (InitialValue != null) {
                    writer.WriteStartElement(XmlNode_InitialValue);
                        InitialValue.Save(writer);
                    writer.WriteEndElement();
                }

                if (CurrentValue != null && HasFlag(MpsVarFlags.SaveMask)) {
                    writer.WriteStartElement(XmlNode_CurrentValue);
                        CurrentValue.Save(writer);
                    writer.WriteEndElement();
                }

                if (Constraint != null) {
                    Constraint.Save(writer);
                }
            writer.WriteEndElement();
        }

//=============================================================================
        private AseVariable LoadValueObj(XPathNavigator node, AseValueType type) {
            // Works on a copy of the navigator, so the caller's child iteration in Load is not
            // moved.
            node = node.CreateNavigator();
            // If the element has no child, the navigator stays on the element itself, whose name
            // matches none of the cases, and null is returned.
            node.MoveToFirstChild();

            AseVariable variable = null;
            string name = node.Name;

            if (type == AseValueType.Table || type == AseValueType.Object) {
                if (string.Equals(name, "table", StringComparison.OrdinalIgnoreCase)) {
                    variable = new AseTableVar();
                }
            }

            if (type == AseValueType.List || type == AseValueType.Object) {
                if (string.Equals(name, "list", StringComparison.OrdinalIgnoreCase)) {
                    variable = new AseListVar();
                }
            }

            // A single "var" value is accepted whatever the declared type.
            if (string.Equals(name, XmlNode_Root, StringComparison.OrdinalIgnoreCase)) {
                variable = new AseSingleVar();
            }

            if (variable != null) {
                variable.Load(node);
            }

            return variable;
        }
        #endregion
    }
}
