/*
 * Enumerations for LCL web service queries, choosing the lookup key, and for the asset kinds
 * audio, video and symbol.
 */
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.Core;
using PelteMex.AseCore.Base;
using PelteMex.AtlasCore.EvneliaMasterSrv;
using PelteMex.AseAtom;


namespace PelteMex.AtlasCore.AppManager
{
	public enum LCL_WebServiceQueryType
	{
		ActivityId,
		LCLID,
		ContentSetOnly
	}

	public enum LCL_AssetType
	{
		Audio,
		Video,
		Symbol
	}
}
