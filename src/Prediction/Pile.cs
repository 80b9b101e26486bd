/*
 * Serves as the abstract base for counting containers such as nodes and lexicons. It holds a
 * running total hit count and a static lexicon shared by every instance, which PredictBoss sets
 * during initialization. The LoadFake methods read one saved item tree, in one of three layouts,
 * and throw it away. This moves the reader past the tree without building any objects, so each
 * must match the layout that was written exactly or the stream goes out of step.
 */
using System;
using System.IO;

namespace PelteMex.Prediction
	{
	public abstract class Pile
		{
		/// <summary>
		/// The total hit count for the Node or Lexicon.
		/// </summary>
		protected int _totalHitCount;

		/// <summary>
		/// The dominant lexicon.
		/// </summary>
		protected static Lexicon _staticLexicon;

		/// <summary>
		/// The total number of unique Nodes or LexItems.
		/// </summary>
		public virtual int NodeCount { get { return 0; } }
			
		/// <summary>
		/// The total hit count, equal to the sum of all next item hit counts.
		/// </summary>
		//=============================================================
		//  Property TotalHitCount
		//=============================================================
		//=============================================================
		public int TotalHitCount { get { return _totalHitCount; } set { _totalHitCount = value; } }

		/// <summary>
		/// The dominant lexicon.
		/// </summary>
		//=============================================================
		//  Property StaticLexicon
		//=============================================================
		//=============================================================
		public static Lexicon StaticLexicon
			{
			// The value is static, so setting it through any class changes it for all Pile
			// instances.
			get { return _staticLexicon; }
			set { _staticLexicon = value; }
			}

		//-----------------------------------------------------------
		//	Function ToString
		//-----------------------------------------------------------
		//===========================================================
		public override string ToString()
			{
			// NodeCount is virtual, so derived types report their own count. The base version
			// gives 0.
			return string.Format("Nodes: {0}  Total: {1}", NodeCount, TotalHitCount);
			}

		//-----------------------------------------------------------
		//	Function Clear
		//-----------------------------------------------------------
		//===========================================================
		public virtual void Clear()
			{
			// Derived classes that override Clear reset their own contents on top of this total.
			TotalHitCount = 0;
			}

		//-----------------------------------------------------------
		//	Function DecreaseTotalHitCount
		//-----------------------------------------------------------
		//===========================================================
		public int DecreaseTotalHitCount(int delta)
			{
			// Removes at most the current total and returns the amount actually removed. For
			// example, a total of 10 with delta 15 removes 10 and returns 10, leaving 0. A
			// negative delta is not clamped and raises the total.
			if (delta > TotalHitCount) delta = TotalHitCount;
			TotalHitCount -= delta;
			return delta;
			}

		//-----------------------------------------------------------
		//	Function LoadFakeFromImpactBinary
		//-----------------------------------------------------------
		//===========================================================
		public void LoadFakeFromImpactBinary(BinaryReader br)
			{
			// Layout: a UInt16 item count, then for each item two UInt16 values and a marker byte.
			// An 'N' marker means a nested block follows, and it is skipped by recursion.
			int itemCount = br.ReadUInt16();
			for (int i = 0; i < itemCount; i++)
				{
				br.ReadUInt16();
				br.ReadUInt16();
				if (br.ReadByte() == 'N') LoadFakeFromImpactBinary(br);
				}
			}

		//-----------------------------------------------------------
		//	Function LoadFakeFromASCII
		//-----------------------------------------------------------
		//===========================================================
		public void LoadFakeFromASCII(StreamReader sr)
			{
			// Text layout: a line holding the count, then for each item two value lines and a line
			// whose first character 'N' announces a nested block.
			int itemCount = Convert.ToInt32(sr.ReadLine());
			for (int i = 0; i < itemCount; i++)
				{
				sr.ReadLine(); 
				sr.ReadLine();
				if (sr.ReadLine()[0] == 'N') LoadFakeFromASCII(sr);
				}
			}

		//-----------------------------------------------------------
		//	Function LoadFakeFromBinary
		//-----------------------------------------------------------
		//===========================================================
		public void LoadFakeFromBinary(BinaryReader br)
			{
			// Binary layout: an Int32 count, then for each item two Int32 values and a Boolean
			// that is true when a child block follows.
			int itemCount = br.ReadInt32();
			for (int i = 0; i < itemCount; i++)
				{
				br.ReadInt32();
				br.ReadInt32();
				if (br.ReadBoolean()) LoadFakeFromBinary(br);
				}
			}
		}
	}
