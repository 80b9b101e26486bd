/*
 * Makes the data manager create the two recording record types for their object type IDs, and
 * passes every other ID to the base factory.
 */
using DataManager;

namespace PelteMex.LWData
{
	public class RecordingManager : DataManager.DataManager
	{
		private const int RecordingObjectType = 2030;
		private const int RecordingClusterObjectType = 2031;

		#region Virtual method implementations

		protected override DataRecord CreateRecord(int objectType)
		{
			if (objectType == RecordingObjectType)
				return new RecordingDataRecord();

			if (objectType == RecordingClusterObjectType)
				return new RecordingClusterDataRecord();

			return base.CreateRecord(objectType);
		}

		#endregion
	}
}
