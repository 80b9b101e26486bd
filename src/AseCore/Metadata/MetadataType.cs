using System;

namespace PelteMex.AseCore.Metadata
{
	/// <summary>
	/// The kind of value a code editor slot takes, compared by number with ActionParamType (so
	/// Variable has the same value); None is a slot with no parameter description.
	/// </summary>
	public enum MetadataType
	{
		None		= -1,
		Variable	= 1
	}
}
