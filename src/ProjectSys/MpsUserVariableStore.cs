/*
 * Groups user variables in two levels: name-and-value pairs collected into sets keyed by variable
 * name, and sets collected into a store keyed by record ID. Both collections offer lookup and
 * enumeration only; neither class here adds entries.
 */
using System;
using System.Collections.Generic;
using PelteMex.AseCore.Ast;

namespace ProjectSys
{
    public class MpsUserVariable 
    {
        public string Name;
        public AseVariable Variable;

        public MpsUserVariable(string name, AseVariable variable)
        {
            Name = name;
            Variable = variable;
        }
    }
//=============================================================================
    public class MpsUserVariableSet : IEnumerable<MpsUserVariable>
    {
        private Dictionary<string, MpsUserVariable> _variables;
        public MpsUserVariable this[string varName]
        {
            // Throws KeyNotFoundException for an unknown name; TryGetValue is the non-throwing
            // form.
            get { return _variables[varName]; }
        }

        public MpsUserVariableSet()
        {
            // Names are matched ignoring case, so "Score" and "SCORE" refer to the same entry.
            _variables = new Dictionary<string, MpsUserVariable>(StringComparer.OrdinalIgnoreCase);

        }

        public  bool TryGetValue(string varName, out MpsUserVariable sharedVariable)
        {
            return _variables.TryGetValue(varName, out sharedVariable);
        }

        #region IEnumerable<MpsUserVariable> Members

        public IEnumerator<MpsUserVariable> GetEnumerator()
        {
            // Yields the variables in dictionary order, which is not tied to insertion or name
            // order.
            foreach (KeyValuePair<string, MpsUserVariable> pair in _variables)
            {
                yield return pair.Value;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
//=============================================================================
    public class MpsUserDataStore : IEnumerable<MpsUserVariableSet>
    {
        private Dictionary<int, MpsUserVariableSet> _variableSets;
        public MpsUserVariableSet this[int recordID]
        {
            get 
            {
                MpsUserVariableSet userVariables;
                // Unlike the name-keyed set, an unknown record ID returns null instead of
                // throwing.
                if (_variableSets.TryGetValue(recordID, out userVariables))
                {
                    return userVariables;
                }
                return null;
            }
        }
        public MpsUserDataStore()
        {
            _variableSets = new Dictionary<int, MpsUserVariableSet>();
        }
        #region IEnumerable<MpsUserVariable> Members

        public IEnumerator<MpsUserVariableSet> GetEnumerator()
        {
            foreach (KeyValuePair<int, MpsUserVariableSet> pair in _variableSets)
            {
                yield return pair.Value;
            }
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
