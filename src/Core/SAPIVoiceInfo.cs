using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using SpeechLib;

namespace PelteMex.Core
{
	public enum VoiceGender
	{
		NotSet,
		Male,
		Female
	}

	public enum VoiceAge
	{
		NotSet,
		Child,
		Teen,
		Adult,
		Senior
	}

	/// <summary>
	/// Read-only snapshot of one SAPI voice token, taken once at construction; later changes to the
	/// token are not reflected.
	/// </summary>
	internal sealed class SAPIVoiceInfo
    {
		SpObjectToken _SAPItoken;

		public SAPIVoiceInfo(SpObjectToken token)
		{
			// IsEnabled is always true here; nothing in this class reads the enabled state from
			// the configuration.
			_SAPItoken = token;
			_cultureInfos = new List<CultureInfo>();
			_isEnabled = true;

			// The Language attribute holds semicolon-separated hexadecimal locale IDs; entries
			// that fail to parse or that CultureInfo rejects are skipped rather than failing the
			// whole voice.
			if (token.MatchesAttributes("Language"))
			{
				string[] languages = token.GetAttribute("Language").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string language in languages)
				{
					int culture;
					if (int.TryParse(language, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out culture))
					{
						try
						{
							_cultureInfos.Add(new CultureInfo(culture));
						}
						catch
						{
						}
					}
				}
			}

			// A voice with no usable language still reports one culture, so Cultures is never
			// empty and callers can read the first entry without checking.
			if (_cultureInfos.Count == 0)
			{
				_cultureInfos.Add(System.Globalization.CultureInfo.InvariantCulture);
			}

			// Unrecognised or absent Gender and age attributes both leave NotSet; the comparisons
			// ignore case.
			_gender = VoiceGender.NotSet;
			if (token.MatchesAttributes("Gender"))
			{
				string gender = token.GetAttribute("Gender");
				if (string.Equals(gender, "female", StringComparison.OrdinalIgnoreCase))
				{
					_gender = VoiceGender.Female;
				}
				else if (string.Equals(gender, "male", StringComparison.OrdinalIgnoreCase))
				{
					_gender = VoiceGender.Male;
				}
				else
				{
					_gender = VoiceGender.NotSet;
				}
			}

			_age = VoiceAge.NotSet;
			if (token.MatchesAttributes("age"))
			{
				string age = token.GetAttribute("age");

				if (string.Equals(age, "Child", StringComparison.OrdinalIgnoreCase))
				{
					_age = VoiceAge.Child;
				}
				else if (string.Equals(age, "Teen", StringComparison.OrdinalIgnoreCase))
				{
					_age = VoiceAge.Teen;
				}
				else if (string.Equals(age, "Adult", StringComparison.OrdinalIgnoreCase))
				{
					_age = VoiceAge.Adult;
				}
				else if (string.Equals(age, "Senior", StringComparison.OrdinalIgnoreCase))
				{
					_age = VoiceAge.Senior;
				}
				else
				{
					_age = VoiceAge.NotSet;
				}
			}

			// Name falls back to the token description when the voice declares no name attribute.
			if (token.MatchesAttributes("name"))
			{
				_name = token.GetAttribute("name");
			}
			else
			{
				_name = token.GetDescription();
			}

			if (token.MatchesAttributes("vendor"))
			{
				_vendor = token.GetAttribute("vendor");
			}
			else
			{
				_vendor = "unknown";
			}
			_description = token.GetDescription();
		}

        public SpObjectToken SAPItoken
        {
            get { return _SAPItoken; }
        }

        /// <summary>
        /// When true, the voice is enabled in the SAPI configuration; otherwise the voice is disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
        }

        /// <summary>Gets the name of the voice.</summary>
        /// <returns>String whose content is voice name.</returns>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>Gets a cultures supported by the installed voice.</summary>
        /// <returns>Culture information representing the voice's supported language and possible regional information.</returns>
        public ReadOnlyCollection<CultureInfo> Cultures
        {
            get
            {
                return _cultureInfos.AsReadOnly();
            }
        }

        /// <summary>Gets a value indicating whether a specified language is supported by the installed voice.</summary>
        /// <param name="cultureInfo">Culture information of a prospective language to test.</param>
        /// <returns>true if the specified language and perhaps optionally the regional information, if any, are supported by the installed voice.</returns>
        public bool IsCultureSupported(CultureInfo cultureInfo)
        {
            // Exact culture match only: a voice listing a regional culture does not match its
            // neutral parent.
            return _cultureInfos.Contains(cultureInfo);
        }

        /// <summary>Gets free text that describes the installed voice.</summary>
        /// <returns>String whose content is the description of the voice's token.</returns>
        public string Description
        {
            get
            {
                return _description;
            }
        }
        /// <summary>Gets the vendor of the voice.</summary>
        /// <returns>String whose content is the voice's vendor attribute, or "unknown" if no such attribute is defined.</returns>
        public string Vendor
        {
            get
            {
                return _vendor;
            }
        }

        /// <summary>Gets the gender of the installed voice.</summary>
        /// <returns>A VoiceGender value that represents the gender of the voice.</returns>
        public VoiceGender Gender
        {
            get
            {
                return _gender;
            }
        }

        /// <summary>Gets the age value that identifies the category of age into which the gender-neutral voice fits.</summary>
        /// <returns>A VoiceAge value that represents the age category of the voice.</returns>
        public VoiceAge Age
        {
            get
            {
                return _age;
            }
        }

        private string _vendor;
		private string _name;
		private string _description;
		private bool _isEnabled;
		private List<CultureInfo> _cultureInfos;
		private VoiceGender _gender;
		private VoiceAge _age;
	}
}
