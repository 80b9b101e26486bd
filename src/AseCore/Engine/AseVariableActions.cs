using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Variable functions every script can use.
	/// </summary>
	[ActionAttr(null, null, null, ActionCategory.Variable)]
	public static class AseVariableActions
	{
		/// <summary>
		/// Runs a macro named by a value, handing it the values that follow.
		/// </summary>
		[ActionAttr(null, "CallMacro_DescriptionKey", ActionCategory.Programming)]
		public static object CallMacro(AseContext context, [ActionParam(ActionParamType.MacroName, "CallMacro_name_desc")] string name,
			[ActionParam("CallMacro_values_desc")] params object[] values)
		{
			return context.CallMacro(name, values);
		}
	}
}
