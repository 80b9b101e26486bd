/*
 * Extends the data manager's record factory: object types 2032 and 2033 create lemma records, and
 * every other type is left to the base.
 */
using Charity;
using DataManager;

namespace PelteMex.LWData
{
    public class DefinitionManager : DataManager.DataManager
    {
        protected override DataRecord CreateRecord(int objectType)
        {
            if (objectType == 2032)
                return new LemmaDataRecord();
            if (objectType == 2033)
                return new LemmaClusterDataRecord();
            return base.CreateRecord(objectType);
        }
    }
}
