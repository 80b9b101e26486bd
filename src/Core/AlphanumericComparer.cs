using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PelteMex.Core
{
	//
	// This is an implementation of the IComparer interface.
	// It compares between strings representing numbers. It gets into play when sorting name fields
	// which may contain numbers. We don't want the sorting to be an lexiographical sorting.
	// Then, numbers interpreted as strings will produce - "1,2,11,111,21" instead of "1,2,11,21,111".
	//
	// This class actually compares the parts of the strings.
	// When it gets an number it compares it numerically and not lexiographically.
	//
	// Usage:
	// Sort a string array.
	// AlphanumericComparer comparer = new AlphanumericComparer ();
	// string[] stringValues = {"xyz 100", "Item 1231", "Item 21", "Item 2"};
	// Array.Sort (stringValues, comparer);
	// The resulting array will be
	// { "Item 2", "Item 21", "Item 1231", "xyz 100"}
	//


	public class AlphanumericComparer : IComparer, IComparer<string>
	{
		public AlphanumericComparer ()
		{
		}

		/// <summary>
		/// Splits both strings into runs of all digits or all non-digits and compares them run by
		/// run. Digit runs compare as numbers and other runs with string CompareTo. For example
		/// "Item 21" against "Item 2" ties on "Item " and then 21 &gt; 2, giving 1.
		/// </summary>
		public int Compare(string firstString, string secondString)
		{
			char firstChar, secondChar;
			int firstNumber, secondNumber;

			int firstCharPos = 0,
                 secondCharPos = 0,
                 lineOffset = 0;

			if (firstString == null || secondString == null)
			{
				// A null on either side compares equal to anything, including a non-null string.
				return 0;
			}

			// The nested StringBuilder will store the strings describing the numbers or 
			// the strings representing the other letters. 
			StringBuilder firstStringBuilder = new StringBuilder (firstString.Length);
			StringBuilder secondStringBuilder = new StringBuilder (secondString.Length);

			// begin a while loop operating on each string
			// until we exceed either string's length.
			// at the end of each pass, we will be comparing
			// only the "New Sections" of the string - set
			// off by the earlier sections having numbers.
			while (firstCharPos < firstString.Length || secondCharPos < secondString.Length) 
			{
				// If we're done with either string, we'll
				// short circuit and return.
				if (firstCharPos >= firstString.Length) 
				{
					return -1;
				}

				if (secondCharPos >= secondString.Length) 
				{
					return 1;
				}

				// Extract the letters at the current spots.
				firstChar = firstString[firstCharPos];
				secondChar = secondString[secondCharPos];

				// The builders are reused for every run; setting Length to 0 empties them without
				// reallocating.
				firstStringBuilder.Length = 0;
				secondStringBuilder.Length = 0;

				// First extract the entries from the first string,
				// checking to see that the number of continuing characters
				// from the first hasn't extended beyond the first string's length
				while (firstCharPos < firstString.Length && (firstStringBuilder.Length == 0 || IsInRun (firstChar, firstStringBuilder[0]))) 
				{
					firstStringBuilder.Append (firstChar);
					firstCharPos++;
					if (firstCharPos < firstString.Length) 
					{
						firstChar = firstString[firstCharPos];
					}
				}

				// extract the entries from the second string,
				// checking to see that the number of continuing characters
				// from the second hasn't extended beyond the second string's length
				while(secondCharPos < secondString.Length && (secondStringBuilder.Length == 0 || IsInRun (secondChar, secondStringBuilder[0]))) 
				{
					secondStringBuilder.Append (secondChar);
					secondCharPos++;
					if (secondCharPos < secondString.Length) 
					{
						secondChar = secondString[secondCharPos];
					}
				}

				lineOffset = 0;

				// Check if we-re not dealing with numbers
				if ((Char.IsDigit  (firstStringBuilder[0]) == false) || (Char.IsDigit (secondStringBuilder[0]) == false)) 
				{
					// Do normal comparison
					lineOffset = firstStringBuilder.ToString().CompareTo(secondStringBuilder.ToString());
				}
				else 
				{
					// Compare the digit runs by significant length first, then digit by digit.
					string firstDigits = firstStringBuilder.ToString().TrimStart('0');
					string secondDigits = secondStringBuilder.ToString().TrimStart('0');
					firstNumber = firstDigits.Length;
					secondNumber = secondDigits.Length;
					if (firstNumber == secondNumber)
					{
						firstNumber = String.CompareOrdinal (firstDigits, secondDigits);
						secondNumber = 0;
					}

					// Do the numerical comparison.
					if (firstNumber < secondNumber) 
					{
						lineOffset = -1;
					}
					if (firstNumber > secondNumber) 
					{
						lineOffset = 1;
					}
				}

				// If we're still on the same plane, we'll continue.  Else we will exit with the final results.
				if (lineOffset != 0) 
				{
					return lineOffset;
				}
			}

			// Reached only when every run tied, so this is 0. Two empty strings also end here.
			return lineOffset;
		}

		/// <summary>
		/// Objects that are not strings become null through "as", and so compare equal to
		/// everything.
		/// </summary>
		public int Compare(object x, object y)
		{
			string sx = x as string;
			string sy = y as string;
			return Compare(sx, sy);
		}

		// Checks if two characters can belong to the same run.
		// This is a general method and may not work in all kind of cultures.
		private static bool IsInRun (char firstChar, char secondChar)
		{
			bool firstIsDigit = Char.IsDigit (firstChar);
			bool secondIsDigit = Char.IsDigit (secondChar);

			// The '.' is a special case since if we have "1.2", we don't want it 
			// to interpret it as "12", since we want '1' and '2' in separate comparisons. 
			if (firstChar == '.') 
			{
				return false;
			}

			if (firstIsDigit && !secondIsDigit) 
			{
				return false;
			}
			if (!firstIsDigit & secondIsDigit) 
			{
				return false;
			}

			return true;
		}
	}
} // namespace PelteMex.Core
