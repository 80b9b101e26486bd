/*
 * Keeps named variables and enums in dictionaries keyed without regard to case, and serves the
 * variables through IAseVariableStore. Bulk setting and adding save the whole store to XML stream
 * VAR_STREAM_INDEX and rebuild this record's media references. SetVariable, SetInitialValue and
 * RemoveVariable only change memory until something saves. OnLoad reads that stream back through
 * LoadData, and the binary record data carries only a version byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using PelteMex.AseCore.Ast;

namespace ProjectSys
{
    public class MpsVariableStore : MpsRecord, IAseVariableStore, IEnumerable<MpsVariable>
    {
        public const string XmlNode_Root = "varstore";
        const byte _currentVersion = 1;

        public const int VAR_STREAM_INDEX = 0;

        private Dictionary<string, MpsVariable> _variables;
        private Dictionary<string, AseEnum> _enums;

        public int Count { get { return _variables.Count; } }

        public Dictionary<string, AseEnum> Enums
        {
            get { return _enums; }
        }

        public override int ObjectTypeID { get { return 1033; } }

        public MpsVariableStore()
            : base("Shared Variables")
        {
            _variables = new Dictionary<string, MpsVariable>(StringComparer.OrdinalIgnoreCase);
            _enums = new Dictionary<string, AseEnum>(StringComparer.OrdinalIgnoreCase);
        }

        #region Public functions for working with variables. 

        /// <summary>
        /// Replaces every variable with those in the list, validating each one; names that differ
        /// only in case keep the last entry. A null list returns false and changes nothing. The
        /// result of the save is not reflected in the return value.
        /// </summary>
        public bool SetVariables(List<MpsVariable> varList)
        {
            if (varList == null)
                return false;

            _variables = new Dictionary<string, MpsVariable>(varList.Count, StringComparer.OrdinalIgnoreCase);
            foreach (MpsVariable variable in varList)
            {
                variable.ValidateValues();
                _variables[variable.Name] = variable;
            }

            SaveDataAndRereference();
            return true;
        }

        /// <summary>
        /// Changes only an existing variable and revalidates it; an unknown name returns false.
        /// Nothing is saved.
        /// </summary>
        public bool SetInitialValue(string varName, AseVariable var)
        {
            MpsVariable mpsVariable;
            if (_variables.TryGetValue(varName, out mpsVariable))
            {
                mpsVariable.InitialValue = var;
                mpsVariable.ValidateValues();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds or replaces by name, ignoring case, then saves and rebuilds references; only a null
        /// argument returns false.
        /// </summary>
        public bool AddVariable(MpsVariable mpsVariable)
        {
            if (mpsVariable == null)
                return false;

            if (_variables == null)
                _variables = new Dictionary<string, MpsVariable>(1, StringComparer.OrdinalIgnoreCase);

            _variables[mpsVariable.Name] = mpsVariable;

            SaveDataAndRereference();
            return true;
        }

        #endregion

        #region IAseVariableStore implementation

        /// <summary>
        /// Returns a new AseVarRef over the current value on each call, or null when the name is
        /// unknown; HasVariable relies on that null.
        /// </summary>
        public AseVarRef GetVariable(string varName)
        {
            MpsVariable mpsVariable;
            if (!_variables.TryGetValue(varName, out mpsVariable))
                return null;

            return new AseVarRef(this, varName, mpsVariable.CurrentValue);
        }

        public IEnumerable<AseVarRef> GetVariablesEnumerator()
        {
            foreach (var keyVal in _variables)
                yield return new AseVarRef(this, keyVal.Value.Name, keyVal.Value.CurrentValue);
        }

        /// <summary>
        /// An existing read-only variable is left unchanged without any signal, and an unknown name
        /// creates a variable with no flags. Returns this store so calls can be chained; nothing is
        /// saved.
        /// </summary>
        public IAseVariableStore SetVariable(string varName, AseVariable var)
        {
            MpsVariable mpsVariable;
            if (_variables.TryGetValue(varName, out mpsVariable))
            {
                if( !mpsVariable.HasFlag(MpsVarFlags.ReadOnly) )
                    mpsVariable.CurrentValue = var;
            }
            else
                _variables[varName] = new MpsVariable( varName, var, MpsVarFlags.None );
            return this;
        }

        #endregion

        public void RemoveVariable(string name)
        {
            if (_variables.ContainsKey(name))
                _variables.Remove(name);
        }

        public bool HasVariable(string name)
        {
            return GetVariable(name) != null;
        }

        /// <summary>
        /// True when at least one variable has a current value and reports the SaveMask flags
        /// through HasFlag.
        /// </summary>
        public bool HasPersistentVariables()
        {
            foreach (var keyVal in _variables)
                if (keyVal.Value.CurrentValue != null && keyVal.Value.HasFlag(MpsVarFlags.SaveMask))
                    return true;

            return false;
        }

        /// <summary>
        /// When nothing is persistent, skips writing and still reports success. Otherwise it writes
        /// the whole store, all variables and enums, not only the persistent ones.
        /// </summary>
        public bool SavePersistentVariables()
        {
            if (!HasPersistentVariables())
                return true;
            return SaveXmlStream(VAR_STREAM_INDEX, new XmlSave(SaveData));
        }

        public void ResetVariables(bool resetSavedVars)
        {
            foreach (var keyVal in _variables)
                keyVal.Value.Reset(resetSavedVars);
        }

        /// <summary>
        /// Restores values from the user data set stored under this record's RecordID. Variables
        /// found there get a clone of the saved value, and the rest are reset. With no set for this
        /// record every variable is reset; with null user data nothing changes.
        /// </summary>
        public void ResetVariables( MpsUserDataStore userData, bool resetSavedVars )
        {
            if (userData == null)
                return;

            MpsUserVariableSet varSet = userData[RecordID];
            if (varSet == null)
            {
                ResetVariables(resetSavedVars);
                return;
            }

            foreach (var keyVal in _variables)
            {
                MpsUserVariable userVarEntry;
                if (varSet.TryGetValue(keyVal.Value.Name, out userVarEntry))
                    keyVal.Value.CurrentValue = userVarEntry.Variable.Clone();
                else
                    keyVal.Value.Reset(resetSavedVars);
            }
        }

        #region IEnumerable<MpsVariable> members

        public IEnumerator<MpsVariable> GetEnumerator()
        {
            foreach (var keyVal in _variables)
                yield return keyVal.Value;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        bool LoadData()
        {
            return LoadXmlStream(VAR_STREAM_INDEX, new XmlLoad(LoadData));
        }

        /// <summary>
        /// Clears the variables but not the enums, so enums from an earlier load stay unless they
        /// are replaced by name. Elements other than 'var' and 'enum', and entries whose Load
        /// fails, are skipped. The method returns true in every case.
        /// </summary>
        public bool LoadData(XPathNavigator node)
        {
            _variables.Clear();

            XPathNodeIterator elIter = node.SelectChildren(XPathNodeType.Element);
            while (elIter.MoveNext())
            {
                XPathNavigator elNav = elIter.Current;
                
                string name = elNav.Name;
                if (string.Equals(name, "var", StringComparison.OrdinalIgnoreCase))
                {
                    MpsVariable mpsVariable = new MpsVariable();
                    if (mpsVariable.Load(elNav))
                    {
                        // Overwrites existing values on conflicts (not very likely because same name but different type)
                        try
                        {
                            _variables[mpsVariable.Name] = mpsVariable;
                        }
                        catch { } // Some data may be bad from legacy issues, so no warning is raised
                    }
                }
                else if (string.Equals(name, "enum", StringComparison.OrdinalIgnoreCase))
                {
                    AseEnum aseEnum = new AseEnum();
                    if (aseEnum.Load(elNav))
                    {
                        try
                        {
                            _enums[aseEnum.Name] = aseEnum;
                        }
                        catch { } // Some data may be bad from legacy issues, so no warning is raised
                    }
                }
            }

            return true;
        }

        public bool SaveData()
        {
            return SaveXmlStream(VAR_STREAM_INDEX, new XmlSave(SaveData));
        }

        /// <summary>
        /// Writes the variables and enums of this store to the XmlWriter.
        /// </summary>
        public bool SaveData(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNode_Root);

            foreach (var keyVal in _variables)
                keyVal.Value.Save(writer);

            foreach (var keyVal in _enums)
                keyVal.Value.Save(writer);

            writer.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Saves before touching references; if the save fails it returns false and leaves the
        /// references as they were.
        /// </summary>
        public bool SaveDataAndRereference()
        {
            if (!SaveXmlStream(VAR_STREAM_INDEX, new XmlSave(SaveData)))
                return false;

            ResetReferences();

            return true;
        }

        /// <summary>
        /// Runs only when the data manager is an MpsManager with a media manager. The branch under
        /// this record's path is removed before each variable adds its references again, and the
        /// commit comes last, so references from removed variables do not linger.
        /// </summary>
        public void ResetReferences()
        {
            MpsManager mngr = DataManager as MpsManager;
            if (mngr == null)
                return;
            MpsMediaCacheManager mediaMngr = mngr.MediaManager;
            if (mediaMngr == null)
                return;

            string refPath = GetRefPath();

            mediaMngr.RemoveReferenceBranch(refPath);

            IncrementReferences(mediaMngr, refPath);

            mediaMngr.CommitReferences();
        }

        void IncrementReferences(MpsMediaCacheManager mngr, string refPath)
        {
            foreach (var keyVal in _variables)
                 keyVal.Value.IncrementReferences(mngr, refPath);
         }

        internal override void OnLoad()
        {
            LoadData();
        }

        /// <summary>
        /// Copies only from another MpsVariableStore, and only after the base copy succeeds.
        /// Variables are cloned into a new dictionary when the source has any. A source without
        /// variables leaves this store's own variables in place, and enums are not copied.
        /// </summary>
        public override bool CopyOrClone(DataManager.DataRecord srcRecord, bool bCopy)
        {
            MpsVariableStore srcStore = srcRecord as MpsVariableStore;
            if (srcStore == null)
                return false;
            if (!(base.CopyOrClone(srcRecord, bCopy)))
                return false;

            if (srcStore._variables != null && srcStore._variables.Count > 0)
            {
                _variables = new Dictionary<string, MpsVariable>(srcStore._variables.Count, StringComparer.OrdinalIgnoreCase);
                foreach (var keyVal in srcStore._variables)
                    _variables.Add(keyVal.Key, keyVal.Value.Clone());
            }

            return true;
        }

        /// <summary>
        /// Reads the version byte that WriteData writes after the base data; its value is not
        /// checked.
        /// </summary>
        public override bool ReadData(BinaryReader reader)
        {
            if (!(base.ReadData(reader)))
                return false;

            byte version = reader.ReadByte();
            // no implementation for any other versions other than 1.

            return true;
        }

        /// <summary>
        /// Writes the version after the base data, in the order ReadData expects.
        /// </summary>
        public override bool WriteData(BinaryWriter writer)
        {
            if (!(base.WriteData(writer)))
                return false;

            writer.Write(_currentVersion);

            return true;
        }
    }
}
