using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace Charity
{
	#region Inflection

	/// <summary>
	/// The entire point of a rule is to convert from a source
	/// POS to a target POS. 
	/// 
	/// Supports composite inflection and can provide one on demand
	/// using child rules.
	/// </summary>
	public class Inflection
	{
		#region Public Fields

		public List<Affix> AffixList { get; set; }

		public string SourcePOS { get; set; }
		public string TargetPOS { get; set; }
		public string MorphedWord { get; set; }

		//Note that this is in deinflected order
		public string OriginalWord { get; set; }

		/// <summary>
		/// Is the inflection going from its original POS towards
		/// wordclass that the inflection is designed to be applied to?
		/// </summary>
		public bool IsReversible { get; set; }

		/// <summary>
		/// Is the inflection applicable to the original target POS?
		/// </summary>
		public bool IsInflection { get; set; }

		/// <summary>
		/// The language whose inflections we can access
		/// </summary>
		public Inflector LocalInflector { get; set; }

		public List<Inflection> InflectionList { get; set; }

		/// <summary>
		/// Composite means at least one child rule; such an inflection is applied by chaining its
		/// children, and its own AffixList is ignored.
		/// </summary>
		public bool IsComposite
		{
			get
			{
				if (this.InflectionList == null)
				{
					return false;
				}
				else if (this.InflectionList.Count == 0)
				{
					return false;
				}
				return true;
			}
		}
		
		#endregion

		#region ReadOnly Public Properties

		/// <summary>
		/// The POS of the word we are inflecting from,
		/// ie: the root word.
		/// </summary>
		public string RootPOS
		{
			get
			{
				// For a non-inflection rule the direction flips: the root is the target POS and
				// the inflected form is the source POS.
				if (!IsInflection)
				{
					return TargetPOS;
				}
				else
				{
					return SourcePOS;
				}
			}
		}

		/// <summary>
		/// The POS of the resulting word that we are inflecting
		/// to, ie: the aggregate word
		/// </summary>
		public string InflectedPOS
		{
			get
			{
				if (!IsInflection)
				{
					return SourcePOS;
				}
				else
				{
					return TargetPOS;
				}
			}
		}

		#endregion

		#region Constructors

		public Inflection(string sourcePos, string targetPOS)
		{
			this.AffixList = new List<Affix>();

			this.SourcePOS = sourcePos;
			this.TargetPOS = targetPOS;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Only the object itself is new; AffixList and InflectionList are shared with the
		/// original, so editing either list affects both.
		/// </summary>
		public Inflection MakeShallowCopy()
		{
			Inflection copy = this;

			return new Inflection(copy.SourcePOS, copy.TargetPOS)
				{
					OriginalWord = copy.OriginalWord,
					MorphedWord = copy.MorphedWord,
					AffixList = copy.AffixList,
					IsInflection = copy.IsInflection,
					IsReversible = copy.IsReversible,
					LocalInflector = copy.LocalInflector,
					InflectionList = copy.InflectionList
				};
		}

		public void AddAffix(Affix affix)
		{
			this.AffixList.Add(affix);
			// Each affix records the last inflection it was added to, so adding one affix to two
			// inflections leaves it pointing at the second.
			affix.LocalInflection = this;
		}

		public override string ToString()
		{
			return String.Format("{0} > {1} ({2})",
				this.SourcePOS,
				this.TargetPOS,
				this.AffixList.Count);
		}

		public void AddInflection(Inflection inflection)
		{
			if (this.InflectionList == null)
			{
				this.InflectionList = new List<Inflection>();
			}
			this.InflectionList.Add(inflection);
		}

		#endregion
	}
	#endregion

	#region Inflector
	public class Inflector
	{
		#region Delegates

		public delegate bool InflectionVerifier(Inflection inflection);
		public delegate string IrregularChecker(string inflectedWord, Inflection inflection);

		#endregion

		public List<Inflection> InflectionList { get; set; }
		public string ISOLanguageName { get; set; }

		public bool IsEnglish
		{
			get
			{
				// ISOLanguageName must be non-null; any name starting with "en" counts, such as
				// region variants.
				if (!ISOLanguageName.StartsWith("en"))
				{
					return false;
				}
				return true;
			}
		}

		public Inflector(string isoLanguageName)
		{
			ISOLanguageName = isoLanguageName;
			InflectionList = new List<Inflection>();
		}

		public Inflection GetInflection(string rootPOS, string affixPOS)
		{
			Inflection inflection;

			// A direct or reversible rule is preferred; a two-step composite is built only when
			// neither exists.
			inflection = FindInflection(rootPOS, affixPOS, true);
			if (inflection == null)
			{
				return GetCompositeInflection(rootPOS, affixPOS);
			}

			return inflection;
		}

		public Inflection GetCompositeInflection(string rootPOS, string affixPOS)
		{
			Inflection compositeInfl1 = null;
			Inflection compositeInfl2 = null;
			string link = null;

			// The first rule whose source, or reversible target, equals rootPOS and that links on
			// to affixPOS wins, so InflectionList order decides the route. For example, with NN>X
			// and X>NNSV, asking NN>NNSV yields the composite [NN>X, X>NNSV].
			foreach (Inflection infl in this.InflectionList)
			{
				if (infl.SourcePOS == rootPOS)
				{
					link = infl.TargetPOS;
				}
				else if (infl.IsReversible && infl.TargetPOS == rootPOS)
				{
					link = infl.SourcePOS;
				}
				else
				{
					continue;
				}

				Inflection infl2 = FindInflection(link, affixPOS, true);
				if (infl2 != null)
				{
					compositeInfl1 = infl;
					compositeInfl2 = infl2;
					break;
				}
			}

			if (compositeInfl1 == null || compositeInfl2 == null)
			{
				return null;
			}

			// The composite is returned but not added to InflectionList; callers that want it kept
			// must add it themselves.
			Inflection compositeRule = new Inflection(rootPOS, affixPOS) { LocalInflector = this };
			compositeRule.AddInflection(compositeInfl1);
			compositeRule.AddInflection(compositeInfl2);
			return compositeRule;
		}

		public string InflectRoot(string root, string rootPOS, string affixPOS)
		{
			Inflection inflection = GetInflection(rootPOS, affixPOS);
			if (inflection == null)
			{
				return null;
			}
			return InflectRoot(root, inflection);
		}

		public string InflectRoot(string root, Inflection inflection)
		{
			string inflectedWord = null;

			if (inflection.IsComposite)
			{
				// Each child transforms the previous child's output; the first null aborts the
				// chain with null.
				string secondaryWord = InflectRoot(root, inflection.InflectionList[0]);
				for (int i = 1; i < inflection.InflectionList.Count; ++i)
				{
					if (secondaryWord == null)
					{
						return null;
					}
					secondaryWord = InflectRoot(secondaryWord, inflection.InflectionList[i]);
				}
				return secondaryWord;
			}

			// Affixes are tried in list order and the first that yields a word wins, so file order
			// sets precedence.
			foreach (Affix affix in inflection.AffixList)
			{
				if (inflection.IsInflection)
				{
					inflectedWord = affix.ApplyTransform(root, true);
				}
				else
				{
					inflectedWord = affix.ApplyReverseTransform(root, true);
				}
				if (inflectedWord != null)
				{
					return inflectedWord;
				}
			}
			return null;
		}

		public List<Inflection> GetMatchingInflectionList(string rawWord,
			InflectionVerifier verifyInflection, IrregularChecker checkForIrregular)
		{
			// This matters later
			bool removeDuplicates = true;
			/// NOTE: Duplicates inflections will mean that many identically 
			///       spelled words results with a VERY large list of suggestions.
			///       Also, multi-syllable inflections will mean that many full root forms
			///       to be added AGAIN.
			if (verifyInflection != null)
			{
				// With a verifier, the first verified affix ends the search for that rule, so
				// duplicates are not filtered.
				removeDuplicates = false;
			}

			List<Inflection> list = new List<Inflection>();

			foreach (Inflection rule in InflectionList)
			{
				//only deal with root->inflection morph allow root->root
				if (rule.IsInflection || rule.IsReversible)
				{
					continue;
				}

				/// NOTE: Keep in mind that non-reverse morphes do not have inflections
				///       to register with the word map.
				///       Non reverse morphes define the inflection as the rule itself.
				///       For example, for English, attribution article: apple => an apple (Qqi)
				///       is a non reverse morph because we never want to deconstruct
				///       "an bread" into "bread".
				///       
				///       For composite rules, you never want to make a multi-syllable composite
				///       and make it non-reverse because it implicitly contains multiple roots
				///       with no confidence as to which to choose.

				// These affect each other.
				string baseWord = rawWord;
				string result = null;

				Inflection inflection = rule;

				// Composite morphes aren't "reversible" as in having a valid dictionary 
				// entry to morph TO a new POS. However, if we trim off the leading
				// inflections to morph to a new POS first, we can simply simulate a 
				// base rule
				if (rule.IsComposite)
				{
					// Every child except the last is undone by generating root forms, feeding each
					// result into the next step; a step with no matching affix drops the whole
					// composite rule.
					for (int i = 0; i < rule.InflectionList.Count - 1; ++i)
					{
						Inflection baseRule = rule.InflectionList[i];
						result = null;

						//it may have multiple replacement plans to get back to a POS to get
						// back to a proven word
						foreach (Affix affix in baseRule.AffixList)
						{
							baseRule.MorphedWord = affix.GenerateRootForm(baseWord);
							if (baseRule.MorphedWord != null)
							{
								result = baseRule.MorphedWord;
								break;
							}
						}

						if (result == null)
						{
							break;
						}
						baseWord = result;
					}

					// Now that we have this far, lets check to see we are valid composite
					if (result == null)
					{
						continue;
					}

					// Otherwise, we'll incorporate this into our morphing proccess
					// by setting the rule to the last one and matching against the
					// POS of the last rule in the inflection input words.
					inflection = rule.InflectionList[rule.InflectionList.Count - 1];

					// Now check if the baseword is irregular
					if (rule.IsComposite && checkForIrregular != null)
					{
						// In multi-syllable languages, this affects irregular composite inflections such as...
						// ie: be->was
						//		   be->will be
						//       be->am
						string irregular = checkForIrregular(baseWord, inflection);
						if (irregular != null)
						{
							/// NOTE: Check for inflections of all types such as:
							///       be->am
							rule.MorphedWord = irregular;
							rule.OriginalWord = baseWord;

							// Verify the inflection now
							if (verifyInflection != null)
							{
								if (verifyInflection(rule))
								{
									list.Add(rule);
									// A verified rule is added once and the search moves on
									// to the next rule.
									continue;
								}
							}
							else
							{ 
								// There will be no further processing so just add it to the
								// list now and move on to the next rule.
							  list.Add(rule);
							  continue;
							}
						}
						/* Otherwise continue to follow up the normal affix handling */
					}
					/* Otherwise continue to follow up the normal affix handling */
				}

				foreach (Affix affix in inflection.AffixList)
				{
					if (rule.IsInflection)
					{
						// The direction follows the outer rule, not the child, so a composite's
						// last step uses the composite's own IsInflection.
						inflection.MorphedWord = affix.GenerateInflectedForm(baseWord);
					}
					else
					{
						inflection.MorphedWord = affix.GenerateRootForm(baseWord);
					}

					if (inflection.MorphedWord != null)
					{
						inflection.OriginalWord = rawWord;
						// The same rule object is mutated for each affix and match, so entries
						// added without copying share state with later matches.
						rule.MorphedWord = inflection.MorphedWord;
						rule.OriginalWord = rawWord;

						if (verifyInflection == null)
						{
							// If there are no further filters, we can just blindly accept
							// the morphing proccess.
							if (removeDuplicates)
							{
								bool addInflection = true;
								foreach (Inflection inflection2 in list)
								{
									if (String.CompareOrdinal(inflection2.MorphedWord, rule.MorphedWord) == 0 &&
										String.CompareOrdinal(inflection2.TargetPOS, rule.TargetPOS) == 0)
									{
										addInflection = false;
									}
								}
								if (addInflection)
								{
									// A copy is stored because the rule is overwritten by later
									// affixes and later raw words; duplicates are judged by
									// morphed word and target POS together.
									list.Add(rule.MakeShallowCopy());
								}
							}
							else
							{
								list.Add(rule);
								break;
							}
						}
						else
						{
							// Otherwise, we need to verify the inflection works with
							// more rules, such as checking for word matches in the
							// dictionary
							if (verifyInflection(inflection))
							{
								list.Add(rule);
								break;
							}
						}
					}
				}
			}

			return list;
		}

		#region Loading & Saving

		public void LoadAffixes(string affixPath)
		{
			if (!File.Exists(affixPath))
			{
				return;
			}

			Inflection currentInfl = null;

			string tagline;
			char[] splitTag = { '\t' };
			StreamReader inTag = File.OpenText(affixPath);

			while ((tagline = inTag.ReadLine()) != null)
			{
				// Blank lines, NUL, CR, LF and '#' lines are skipped; '@' at the start of a line
				// ends the file.
				if (tagline.Length == 0 || tagline[0] == 0 ||
							tagline[0] == '\n' || tagline[0] == '\r' || tagline[0] == '#')
				{
					// invalid line = blank, cr/lf, # comment
					continue;
				}

				if (tagline[0] == '@')
				{
					break;
				}

				string[] fields = tagline.Split(splitTag, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length < 2)
				{
					continue;
				}

				if (fields[0] == "NEW")
				{
					// A NEW line needs at least five tab-separated fields, while the general guard
					// checks only two, so a shorter NEW line throws.
					currentInfl = this.CreateInflection(fields[1], fields[2]);
					currentInfl.IsInflection = fields[3].Contains("YES");
					currentInfl.IsReversible = fields[4].Contains("YES");
					continue;
				}

				if (currentInfl == null)
				{
					continue;
				}

				Affix affix;
				// The first character of the first field marks the affix: '-' means no syllable
				// constraint, and otherwise a '1' or '2' prefix sets TargetSyllableCount. Both
				// affix fields lose their leading marker character.
				if (fields[0][0] == '-')
				{
					affix = new Affix(fields[0].Substring(1), fields[1].Substring(1));
				}
				else
				{
					affix = new Affix(fields[0].Substring(2), fields[1].Substring(1));
					if (fields[0][0] == '1')
					{
						affix.TargetSyllableCount = 1;
					}
					else if (fields[0][0] == '2')
					{
						affix.TargetSyllableCount = 2;
					}
				}
				currentInfl.AddAffix(affix);
			}

			inTag.Close();
			if (this.IsEnglish)
			{
				// "-s"for a NN is NNSV because the "V" sets up a new POS to be applied
				currentInfl = this.GetCompositeInflection("NN", "NNSV");
				currentInfl.IsInflection = true;
				currentInfl.IsReversible = false;
				this.InflectionList.Add(currentInfl);

				currentInfl = this.GetCompositeInflection("NNSV", "NN");
				currentInfl.IsInflection = false;
				currentInfl.IsReversible = false;
				this.InflectionList.Add(currentInfl);
			}
		}
		#endregion

		#region Finding and Creating

		public Inflection CreateInflection(string sourcePOS, string targetPOS)
		{
			Inflection inflection = new Inflection(sourcePOS, targetPOS);
			inflection.LocalInflector = this;
			this.InflectionList.Add(inflection);
			return inflection;
		}

		public Inflection FindOrCreateInflection(string sourcePOS, string targetPOS)
		{
			Inflection inflection;

			inflection = this.FindLiteralInflection(sourcePOS, targetPOS);
			if (inflection != null)
			{
				return inflection;
			}
			return this.CreateInflection(sourcePOS, targetPOS);
		}

		public Inflection FindLiteralInflection(string sourcePOS, string targetPOS)
		{
			return FindInflection(sourcePOS, targetPOS, false);
		}

		public Inflection FindInflection(string sourcePOS, string targetPOS, bool allowReversible)
		{
			foreach (Inflection infl in this.InflectionList)
			{
				// Exact matches are searched across the whole list before any reversed match, so a
				// literal rule always beats a reversible one.
				if (infl.SourcePOS == sourcePOS && infl.TargetPOS == targetPOS)
				{
					return infl;
				}
			}

			// With reverse inflections, PO1 <-> PO2
			// Searching PO2 will find the PO1 inflection
			if (!allowReversible)
			{
				return null;
			}
			foreach (Inflection infl in this.InflectionList)
			{
				if (!infl.IsReversible)
				{
					continue;
				}
				if (infl.SourcePOS == targetPOS && infl.TargetPOS == sourcePOS)
				{
					return infl;
				}
			}

			return null;
		}
		#endregion
	}

	#endregion

	#region Irregular
	/// <summary>
	/// An Irregular inflection is defined as two words and how they
	/// are related to one another.
	/// ie: read->reading
	/// </summary>
	public class Irregular
	{
		#region Public Fields
		public string InflectionType { get; set; }
		public string InflectedWord { get; set; }

		#endregion

		#region ReadOnly Public Fields
		public bool IsDisallowed
		{
			get
			{
				// "@" or "NONE" as the word marks the form as disallowed.
				if (this.InflectedWord == "@" || this.InflectedWord == "NONE")
				{
					return true;
				}
				return false;
			}
		}

		public bool IsVariant
		{
			get
			{
				if (this.InflectionType == "XX")
				{
					return true;
				}
				return false;
			}
		}

		#endregion

		#region Constructors

		public Irregular(string inflectionType, string inflectedWord)
		{
			this.InflectionType = inflectionType;
			this.InflectedWord = inflectedWord;
		}

		#endregion

		#region Public Methods

		public Irregular MakeCopy()
		{
			return new Irregular(InflectionType, InflectedWord);
		}

		#endregion

		#region Saving and Loading
		public void SaveToXML(XmlWriter xw)
		{
			xw.WriteStartElement("Irregular");
			xw.WriteAttributeString("Type", InflectionType);
			xw.WriteAttributeString("Word", InflectedWord);
			xw.WriteEndElement();
		}

		public static Irregular LoadFromXML(XmlTextReader xr)
		{
			Irregular irregular = new Irregular(null, null);
			try
			{
				List<Sense> backRefs = new List<Sense>();

				while (xr.MoveToNextAttribute())
				{
					switch (xr.Name)
					{
						case "Type":
							irregular.InflectionType = xr.Value;
							break;
						case "Word":
							irregular.InflectedWord = xr.Value;
							break;
					}
				}
			}
			catch
			{
				// Print the line number
				String.Format("Irregular: {0}\r\nXML Line: {1}",
						irregular.InflectedWord, xr.LineNumber);
				// The formatted message is thrown away, so the exception carries neither the word
				// nor the XML line.
				throw new Exception();
			}

			return irregular;
		}

		public void SaveToBinary(BinaryWriter bw, int version)
		{
			bw.Write(this.InflectionType);
			// A null word is written as an empty string, and LoadFromBinary turns an empty string
			// back into null, so null and empty do not survive as different values. InflectionType
			// gets no such handling.
			bw.Write(this.InflectedWord == null ? "" : this.InflectedWord);
		}

		public void LoadFromBinary(BinaryReader br, int version)
		{
			InflectionType = br.ReadString();
			InflectedWord = br.ReadString();
			if (InflectedWord.Length == 0)
			{
				InflectedWord = null;
			}
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
			return String.Format("{0} {1}",
				String.IsNullOrEmpty(InflectedWord) ? "<None>" : InflectedWord,
				String.IsNullOrEmpty(InflectionType) ? "<None>" : InflectionType);
		}
		#endregion
	}
	#endregion
}
