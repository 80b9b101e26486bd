/*
 * Counts occurrences of strings and keeps a deduplicated list of example strings for each one.
 * AddText keeps a dictionary of counters up to date, creating an entry on first sight and
 * incrementing it afterwards. CompareByText and CompareByCount act as sort comparisons, and
 * GetString and ToString format a counter as an aligned report line.
 */
using System;
using System.Collections.Generic;

namespace PelteMex.Prediction
	{
	public class StringCounter
		{
		public string Text { get; set; }
		public int Count { get; set; }
		public List<string> ExampleList { get; set; }
		/// <summary>
		/// Reads as 0 until the first example creates the list.
		/// </summary>
		public int ExampleCount { get { if (ExampleList != null) return ExampleList.Count; return 0; } }

		//-----------------------------------------------------------------------
		//	Constructor StringCounter          
		//-----------------------------------------------------------------------
		//=======================================================================
		public StringCounter(string text, int count)
			{
			Text = text;
			Count = count;
			}

		//-----------------------------------------------------------------------
		//	Function AddExample                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public void AddExample(string example)
			{
			// The list is created on first use. Each new example is compared against every stored
			// one, so duplicates are ignored and the first-seen order is kept.
			if (ExampleList == null) ExampleList = new List<string>();

			foreach (string text in ExampleList) if (String.Compare(example, text) == 0) return;
			ExampleList.Add(example);
			}

		//-----------------------------------------------------------------------
		//	Function CompareByText                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public static int CompareByText(StringCounter counter1, StringCounter counter2)
			{
			return String.Compare(counter1.Text, counter2.Text);
			}

		//-----------------------------------------------------------------------
		//	Function CompareByCount                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public static int CompareByCount(StringCounter counter1, StringCounter counter2)
			{
			// Sorts higher counts first and breaks ties alphabetically by text. For example,
			// ("b",5), ("a",5) and ("c",9) sort as c, a, b.
			if (counter1.Count > counter2.Count) return -1;
			if (counter1.Count < counter2.Count) return 1;
			return String.Compare(counter1.Text, counter2.Text);
			}

		//-----------------------------------------------------------------------
		//	Function GetString                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public string GetString(int maxLength, int maxCount)
			{
			// Text is padded to one more than maxLength. Count is right-aligned to one more than
			// the digit count of maxCount, so maxCount 1234 gives width 5.
			string text = Text.PadRight(maxLength + 1);
			string countString = Count.ToString().PadLeft(maxCount.ToString().Length + 1);
			if (ExampleCount > 0)
				{
				string examples = ExampleList[0];
				for (int i = 1; i < ExampleList.Count; i++) examples = String.Format("{0}, {1}", examples, ExampleList[i]);
				// After the comma-joined examples comes the numeric character code of Text's first
				// character.
				return String.Format("{0} {1}  ({2}) {3}", text, countString, examples, (int)Text[0]);
				}
			else return String.Format("{0} {1}", text, countString);
			}

		//-----------------------------------------------------------------------
		//	Function ToString                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public override string ToString()
			{
			if (ExampleCount > 0)
				{
				string examples = ExampleList[0];
				for (int i = 1; i < ExampleList.Count; i++) examples = String.Format("{0}, {1}", examples, ExampleList[i]);
				// Uses fixed widths here: text padded to 8 and count right-aligned in 5.
				return String.Format("{0} {1,5}  ({2})", Text.PadRight(8), Count, examples);
				}
			else return String.Format("{0} {1,5}", Text.PadRight(8), Count);
			}

		//-----------------------------------------------------------------------
		//	Function AddText                     
		//-----------------------------------------------------------------------
		//=======================================================================
		public static StringCounter AddText(Dictionary<string, StringCounter> counterDictionary, string text)
			{
			// A known text has its count incremented. An unknown one gets a new counter starting
			// at 1. The counter is returned either way so that the caller can add examples to it.
			if (counterDictionary.TryGetValue(text, out var counter))
				{
				counter.Count++;
				return counter;
				}
			else
				{
				counter = new StringCounter(text, 1);
				counterDictionary[text] = counter;
				return counter;
				}
			}
		}
	}
