using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AtlasCore.AppManager.DataStore;
using PelteMex.Core;
using PelteMex.AseCore.Base;
using PelteMex.AtlasCore.EvneliaMasterSrv;
using PelteMex.AseAtom;


namespace PelteMex.AtlasCore.AppManager
{
	/// <summary>
	/// Selects which identifier the web service query uses.
	/// </summary>
	public enum LCL_WebServiceQueryType
	{
		ActivityId,
		LCLID,
		ContentSetOnly
	}

	/// <summary>
	/// Returns false if the asset could not be fetched; bytes and extension are outputs.
	/// </summary>
	internal delegate bool GetAssetBytes(AseContext context, LCL_AssetType assetType, int assetId, out byte[] bytes, out string fileExtension);

	public enum LCL_AssetType
	{
		Audio,
		Video,
		Symbol
	}
}
