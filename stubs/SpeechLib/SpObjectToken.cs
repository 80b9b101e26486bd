// Part of the SpeechLib stand-in (see SpVoiceClass.cs): a voice of espeak-ng with the attributes
// a SAPI voice token answers: Name, Language (a hexadecimal culture id), Gender, Age and Vendor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace SpeechLib
{
	public class SpObjectToken
	{
		private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly string _description;

		internal SpObjectToken(ESpeak.Voice voice)
		{
			Identifier = voice.Identifier;
			_attributes["Name"] = voice.Name;
			_attributes["Vendor"] = "eSpeak NG";
			_description = voice.Name + " (" + voice.Language + ")";
			try
			{
				_attributes["Language"] = new CultureInfo(voice.Language).LCID.ToString("X");
			}
			catch (ArgumentException)
			{
			}
			if (voice.Gender == 1)
				_attributes["Gender"] = "Male";
			else if (voice.Gender == 2)
				_attributes["Gender"] = "Female";
			if (voice.Age > 0)
				_attributes["Age"] = voice.Age < 13 ? "Child" : voice.Age < 20 ? "Teen" : voice.Age < 65 ? "Adult" : "Senior";
		}

		/// <summary>
		/// The name espeak-ng knows the voice by.
		/// </summary>
		internal string Identifier { get; private set; }

		/// <summary>
		/// Whether the token has the attribute.
		/// </summary>
		public bool MatchesAttributes(string attribute)
		{
			return _attributes.ContainsKey(attribute);
		}

		public string GetAttribute(string attribute)
		{
			string value;
			return _attributes.TryGetValue(attribute, out value) ? value : null;
		}

		public string GetDescription()
		{
			return _description;
		}
	}

	public interface ISpeechObjectTokens : IEnumerable
	{
		int Count { get; }
	}

	internal class SpObjectTokens : ISpeechObjectTokens
	{
		private readonly List<SpObjectToken> _tokens;

		internal SpObjectTokens(List<SpObjectToken> tokens)
		{
			_tokens = tokens;
		}

		public int Count
		{
			get { return _tokens.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _tokens.GetEnumerator();
		}
	}
}
