/*
 * Represents a lexeme as a token with an ID, a parent parteme, a frequency and an array of senses,
 * and reads and writes it as XML or binary. Lexemes order by ID alone, and LemmaBoss relies on
 * this when it binary-searches its sorted LexemeList in GetLexeme and RemoveLexeme. When
 * Token.LocalSenseBoss is null, loading and copying fill Senses with ID-only Sense objects flagged
 * IsPlaceholder. LemmaBoss.ResolvePlaceholders later swaps these for real senses. No senses is
 * always stored as a null array, never as an empty one, and SenseCount and DefaultSense both check
 * for null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace Charity {
	public class Lexeme : Token, IComparable<Lexeme> {
		/// <summary>
		/// New lexemes start at this value. SaveToXML leaves out the Count attribute when Frequency
		/// equals it, so a loaded lexeme keeps the constructor's value.
		/// </summary>
		public const int DefaultFrequency = 1;

		public Parteme ParentParteme { get; set; }
		public Sense[] Senses { get; set; }
		public int Frequency { get; set; }

		// ************************************** Construction ****************************************

		public Lexeme(int id)
			: base() {
			ID = id;
			Frequency = DefaultFrequency;
		}

		// ************************************** Properties ****************************************

		public int SenseCount {
			get { return (Senses == null) ? 0 : Senses.Length; }
		}

		public Sense DefaultSense {
			// The first sense is the default. RemoveLexeme in LemmaBoss and the frequency comparer
			// below both use it.
			get { return ((Senses == null) || (Senses.Length == 0)) ? null : Senses[0]; }
		}

		public string Lemma {
			// When there is no parent parteme, the fixed text "xxx" is returned instead of null.
			get { return (ParentParteme == null) ? "xxx" : ParentParteme.SafetyLabel; }
		}

		// ************************************** IComparable ****************************************

		public int CompareTo(Lexeme lexeme) {
			// Only the ID is compared. Two distinct lexemes with the same ID compare equal, and
			// BinarySearch may then return either one. A null argument throws.
			if (ID < lexeme.ID) return -1;
			if (ID > lexeme.ID) return 1;

			// id's are equal -- this shoudn't happen -- ids should be unique
			return 0;
		}

		// ************************************** Meaning ****************************************
		public Lexeme MakeCopy() {
			// The copy keeps the same ID, but its parent and senses are new objects that carry
			// only IDs, not links to the live ones.
			Lexeme lexeme = new Lexeme(ID);
			lexeme.CopyFromLexeme(this, true);
			return lexeme;
		}

		public void CopyFromLexeme(Lexeme sourceLexeme, bool copySenses) {
			Lexeme targetLexeme = this;

			targetLexeme.CopyFromToken(sourceLexeme);

			targetLexeme.Frequency = sourceLexeme.Frequency;

			// The source must have a ParentParteme; the copy's parent is a new Parteme holding
			// only that ID.
			targetLexeme.ParentParteme = new Parteme(sourceLexeme.ParentParteme.ID);

			if ((sourceLexeme.SenseCount == 0) || (!copySenses)) {
				targetLexeme.Senses = null;
				return;
			}

			targetLexeme.Senses = new Sense[sourceLexeme.Senses.Length];
			for (int index = 0; index < sourceLexeme.Senses.Length; index++) {
				targetLexeme.Senses[index] = new Sense(sourceLexeme.Senses[index].ID);
				targetLexeme.Senses[index].IsPlaceholder = true;
			}
		}

		/// <summary>
		/// The array is rebuilt without the sense, and becomes null when emptied. With
		/// ensureReciprocity, this lexeme is also dropped from the sense's Lexemes array in the
		/// same way.
		/// </summary>
		public void RemoveSense(Sense sense, bool ensureReciprocity) {
			if ((Senses != null) && (Senses.Length > 0)) {
				List<Sense> senseList = new List<Sense>(Senses);
				senseList.Remove(sense);
				if (senseList.Count == 0)
					Senses = null;
				else
					Senses = senseList.ToArray();
			}

			if (ensureReciprocity && sense.LexemeCount > 0) {
				List<Lexeme> lexemeList = new List<Lexeme>(sense.Lexemes);
				lexemeList.Remove(this);
				if (lexemeList.Count == 0)
					sense.Lexemes = null;
				else
					sense.Lexemes = lexemeList.ToArray();
			}
		}

		/// <summary>
		/// Matching is by ID, not by reference, so a placeholder sense is replaced in place by the
		/// real Sense that has the same ID. Only the first match is replaced.
		/// </summary>
		public bool ReplaceSenseByID(Sense targetSense) {
			if (SenseCount == 0)
				return false;

			for (int index = 0; index < Senses.Length; index++) {
				if (Senses[index].ID == targetSense.ID) {
					Senses[index] = targetSense;
					return true;
				}
			}

			return false;
		}

		public bool HasSense(Sense targetSense) {
			if (SenseCount == 0)
				return false;

			foreach (Sense sense in Senses) {
				if (sense == targetSense)
					return true;
			}

			return false;
		}

		/// <summary>
		/// If asked, the back link is added first. Replacing by ID then prevents two entries with
		/// the same sense ID. Otherwise the array grows by one: with two senses, a three-slot array
		/// is filled and the new sense goes at index 2.
		/// </summary>
		public void AddSense(Sense sense, bool ensureReciprocity) {
			if (sense == null)
				return;

			if (ensureReciprocity && (!sense.HasLexeme(this))) {
				sense.AddLexeme(this, false);
			}

			if (ReplaceSenseByID(sense))
				return;

			if (Senses == null) {
				Senses = new Sense[1];
			}
			else {
				Sense[] newSenseArray = Senses;
				Senses = new Sense[newSenseArray.Length + 1];
				Array.Copy(newSenseArray, Senses, newSenseArray.Length);
			}

			Senses[Senses.Length - 1] = sense;
		}

		// ************************************** Lexeme Load/Save XML ******************************************

		public void SaveToXML(XmlWriter xw) {
			xw.WriteStartElement("Lexeme");
			SaveCommonToXML(xw);

			if (Frequency != DefaultFrequency)
				xw.WriteAttributeString("Count", Frequency.ToString());

			// One sense is written as a "Sense" attribute. Several are joined into a "Senses"
			// attribute, for example IDs 4, 9 and 12 become "4,9,12".
			if (SenseCount == 1) {
				xw.WriteAttributeString("Sense", Senses[0].ID.ToString());
			}
			else if (SenseCount > 0) {
				string allSenses = Senses[0].ID.ToString();

				for (int senseIndex = 1; senseIndex < Senses.Length; senseIndex++) {
					allSenses = string.Format("{0},{1}", allSenses, Senses[senseIndex].ID);
				}

				xw.WriteAttributeString("Senses", allSenses.ToString());
			}

			if (TagCount > 0) {
				xw.WriteStartElement("Tags");
				TagBoss.SaveTagsToXML(xw, Tags);
				xw.WriteEndElement();
			}

			xw.WriteEndElement();
		}

		public static Lexeme LoadFromXML(XmlTextReader xr) {
			Lexeme lexeme = new Lexeme(0);
			// This is read before moving to the attributes, because IsEmptyElement is false on
			// attribute nodes. An empty element skips the child loop below.
			bool isEmpty = xr.IsEmptyElement;

			try {
				List<Sense> senseList = new List<Sense>();

				// get the rest of the values that are attributes
				while (xr.MoveToNextAttribute()) {
					string attributeName = xr.Name;

					switch (attributeName) {
						case "ID":
							lexeme.ID = Convert.ToInt32(xr.Value);
							break;

						case "Label":
							lexeme.SafetyLabel = xr.Value;
							break;

						case "Flags":
							// Flags from the attribute are OR-ed into those already set, not
							// assigned.
							lexeme.Flags |= (TokenFlagsEnum)Convert.ToUInt32(xr.Value);
							break;

						case "Count":
							lexeme.Frequency = Convert.ToInt32(xr.Value);
							break;

						case "Sense": {
              // Sense IDs with no matching sense are skipped. Without a sense store a placeholder is kept.
              Sense sense;
              if (Token.LocalSenseBoss == null) {
                sense = new Sense(Convert.ToInt32(xr.Value));
                sense.IsPlaceholder = true;
              } else
                sense = Token.LocalSenseBoss.GetSense(Convert.ToInt32(xr.Value));
              if (sense != null)
                senseList.Add(sense);
            } break;

						case "Senses": // 1.5
							string[] senseIDArray = xr.Value.Split(new char[] { ',' });
							for (int senseIndex = 0; senseIndex < senseIDArray.Length; senseIndex++) {
								string senseID = senseIDArray[senseIndex];
                Sense sense;
                if (Token.LocalSenseBoss == null) {
                  sense = new Sense(Convert.ToInt32(senseID));
                  sense.IsPlaceholder = true;
                } else
                  sense = Token.LocalSenseBoss.GetSense(Convert.ToInt32(senseID));
                if (sense != null)
                  senseList.Add(sense);
              }
							break;
					}
				}

				bool isDone = isEmpty;
				// The first EndElement met ends the loop. Any child reader, such as
				// LoadTagsFromXML, must therefore leave the reader past its own end tag.
				while (!isDone && xr.Read()) {
					switch (xr.NodeType) {
						case XmlNodeType.Element:
							string elementName = xr.Name;
							switch (elementName) {
								case "Tags":
									lexeme.Tags = TagBoss.Instance.LoadTagsFromXML(xr, TagTypeEnum.Generic);
									break;

                case "Sense":
                  // A child Sense element supplies its ID as an attribute. When a sense store is
                  // present, IDs it does not know are skipped.
                  while (xr.MoveToNextAttribute()) {
                    string attributeName = xr.Name;
                    switch (attributeName) {
                      case "ID":
                        if (Token.LocalSenseBoss == null) {
                          Sense sense = new Sense(Convert.ToInt32(xr.Value));
                          sense.IsPlaceholder = true;
                          senseList.Add(sense);
                        } else {
                          Sense sense = Token.LocalSenseBoss.GetSense(Convert.ToInt32(xr.Value));
                          if (sense != null) {  //1.6 somehow it is possible to have lexemes that point to null senses
                            senseList.Add(sense);
                          }
                        }
                        break;
                    }
                  }
                  break;
							}
							break;

						case XmlNodeType.EndElement:
							isDone = true;
							break;
					}
				}

				if (senseList.Count > 0) {
					lexeme.Senses = senseList.ToArray();
				}
			}
			catch {
				// Any failure while parsing shows the lexeme ID and the XML line, then rethrows as
				// a plain Exception without the original error.
				MessageBox.Show(string.Format("Lexeme: {0}\r\nXML Line: {1}", lexeme.ID, xr.LineNumber));
				throw new Exception();
			}

			return lexeme;
		}

		// ************************************** Binary Load/Save ****************************************

		public void SaveToBinary(BinaryWriter bw, int version) {
			SaveCommonToBinary(bw, version);

			bw.Write(Frequency);

			// The count is written as Int16, and LoadFromBinary reads it back with ReadInt16. The
			// sense IDs and then the tags follow, in that order.
			bw.Write((Int16)SenseCount);
			if (SenseCount > 0) {
				foreach (Sense sense in Senses) {
					bw.Write(sense.ID);
				}
			}

			TagBoss.SaveTagsToBinary(bw, version, Tags);
		}

		public void LoadFromBinary(BinaryReader br, int version) {
			LoadCommonFromBinary(br, version);

			// Fields are read in the same order that SaveToBinary writes them.
			Frequency = br.ReadInt32();

			int senseCount = br.ReadInt16();
			if (senseCount > 0) {
				Senses = new Sense[senseCount];

				for (int senseIndex = 0; senseIndex < senseCount; senseIndex++) {
					int senseID = br.ReadInt32();

					if (Token.LocalSenseBoss == null) {
            Senses[senseIndex] = new Sense(senseID);
						Senses[senseIndex].IsPlaceholder = true;
					} else {
						// Here an unknown ID leaves a null entry in Senses, which is removed after
						// the loop, as the XML path skips it.
						Senses[senseIndex] = Token.LocalSenseBoss.GetSense(senseID);
					}
				}

				// Null entries left by unknown IDs are removed. If none remain, Senses is set back
				// to null.
				Senses = Array.FindAll(Senses, sense => sense != null);
				if (Senses.Length == 0)
					Senses = null;
			}

			Tags = TagBoss.Instance.LoadTagsFromBinary(br, version);
		}

		// ************************************** ToString ****************************************

		public override String ToString() {
			if (String.IsNullOrEmpty(SafetyLabel) && (ParentParteme != null)) {
				// The ID is zero-padded to five digits; ID 42 with label "run" gives "00042  run".
				// The parent's label is used when the lexeme has none.
				return String.Format("{0:00000}  {1}", ID, ParentParteme.SafetyLabel);
			} else {
				return String.Format("{0:00000}  {1}", ID, SafetyLabel);
			}
		}

		/// <summary>
		/// Sorts higher frequency first, then by default symbol ID, then default sense ID, then
		/// lexeme ID. Entries with a missing sense or symbol go after those that have one. Equal
		/// keys return 0.
		/// </summary>
		public static int CompareByFrequencyThenSymbolIDThenSenseID(Lexeme lexeme1, Lexeme lexeme2) {
			// Higher frequency sorts first, so a lexeme with frequency 5 comes before one with 3
			// (the result is -1).
			if (lexeme1.Frequency > lexeme2.Frequency) return -1;
			if (lexeme1.Frequency < lexeme2.Frequency) return 1;

			Sense sense1 = lexeme1.DefaultSense;
			Sense sense2 = lexeme2.DefaultSense;

			if (sense1 == null) {
				// A lexeme without a default sense sorts after one that has it. When both lack
				// one, the comparison falls through to the lexeme IDs.
				if (sense2 != null) return 1;
			} else {
				if (sense2 == null) return -1;

				Symbol symbol1 = sense1.DefaultSymbol;
				Symbol symbol2 = sense2.DefaultSymbol;

				if (symbol1 == null) {
					if (symbol2 != null) return 1;
				} else {
					if (symbol2 == null) return -1;

					if (symbol1.ID < symbol2.ID) return -1;
					if (symbol1.ID > symbol2.ID) return 1;
				}

				if (sense1.ID < sense2.ID) return -1;
				// Symbols are equal or both missing here, so the sense ID decides next.
				if (sense1.ID > sense2.ID) return 1;
			}

			if (lexeme1.ID < lexeme2.ID) return -1;
			if (lexeme1.ID > lexeme2.ID) return 1;
			return 0;
		}
	}
}
