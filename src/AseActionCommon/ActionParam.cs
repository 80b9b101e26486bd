using System;

namespace PelteMex.AseActionCommon
{
	/// <summary>
	/// Describes one parameter of a script action: the kind of editor it takes, its description
	/// resource key and, for number sliders, the slider's range and labels. On a method or accessor
	/// (rather than on a parameter) it describes the object the action is called on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
	public class ActionParam : Attribute
	{
		public ActionParam()
		{
		}

		public ActionParam(ActionParamType paramType)
		{
			ParamType = paramType;
		}

		public ActionParam(string descriptionKey)
		{
			DescriptionC = descriptionKey;
		}

		public ActionParam(ActionParamType paramType, string descriptionKey)
		{
			ParamType = paramType;
			DescriptionC = descriptionKey;
		}

		public ActionParam(ActionParamType paramType, string name, string descriptionKey)
			: this(paramType, descriptionKey)
		{
			Name = name;
		}

		public ActionParam(string descriptionKey, int lowRange, int hiRange, int increment, string title, string lowLabel, string hiLabel, ActionNumberSliderType sliderType)
			: this(ActionParamType.NumSlider, descriptionKey)
		{
			NumLowRange = lowRange;
			NumHiRange = hiRange;
			NumIncrement = increment;
			NumTitle = title;
			NumLowLabel = lowLabel;
			NumHiLabel = hiLabel;
			NumSliderType = sliderType;
		}

		public ActionParamType ParamType { get; set; }
		public string DescriptionC { get; set; }

		/// <summary>
		/// Parameter name to show instead of the one the code declares; null keeps the declared one.
		/// </summary>
		public string Name { get; set; }

		public int NumLowRange { get; set; }
		public int NumHiRange { get; set; }
		public int NumIncrement { get; set; }
		public string NumTitle { get; set; }
		public string NumLowLabel { get; set; }
		public string NumHiLabel { get; set; }
		public ActionNumberSliderType NumSliderType { get; set; }
	}
}
