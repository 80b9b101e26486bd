using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using PelteMex.Prediction;

namespace PelteMex.Prediction
{
	/// <summary>
	/// A LexItem is the basic word/lexeme for the system.  It also represents the 
	/// marker items, although they should be referenced through predefined instances
	/// that don't get allocated more than once.  Lexitems are shared just about everywhere
	/// in the system, so they're light weight and optimized for fast operation.
	/// </summary>
	public class LexItem : IComparable<LexItem>, IFormattable
	{
		public const int CapitalShifter = 7;

		public int ID { get; set; }
		public string Text { get; set; }  // literal text
		public string CustomText { get; set; }
		/// <summary>
		/// How many time the item has been used/predicted.  It applies to Accept/Terminator
		/// (the real hit count), unknowns (counts the number of occurances), and the other marker
		/// types (the predicted current reservoir when the marker was choosen).
		/// </summary>
		public int HitCount { get; set; }  // hit count
		public CapitalTypeEnum CapitalType { get; set; }

		/// <summary>2013-12-18: LOA-7034: the child for conditional prediction, contains lexitems back in time.</summary>
		public ListPile ChildPile { get; set; }

		/// <summary>2013-12-18: LOA-7034: the child for conditional prediction, contains lexitems back in time.</summary>
		public ListPile ConditionalPile { get; set; }

		public bool IsMarker
		{
			// > is ok, but this is about as fast and makes sure things behave right.
			get { return (this.ID < (int)MarkerEnum.Limit); }
		}
		public MarkerEnum Marker
		{
			get
			{
				if (this.ID >= (int)MarkerEnum.Limit)
				{
					return MarkerEnum.Limit;
				}
				return (MarkerEnum)this.ID;
			}
		}

		public int Data { get { return 0; } set { } }  // hhkLoader.dll needs this function to do compile.

		/// <summary>Indicates if LexItem is the true predictable terminator, as opposed to a virtual terminator.</summary>
		public bool IsTerminator { get { return (this.ID == (int)MarkerEnum.Terminator); } }
		/// <summary>Indicates if LexItem is a real or pseudo Unknown, that is, it has been converted or is a real occurence in the lexicon.</summary>
		public bool IsUnknown { get { return ((this.ID == (int)MarkerEnum.UnknownWord) || (this.ID == (int)MarkerEnum.UnknownProper)); } }
		/// <summary>Indicates if LexItem is a real or pseudo "Unknown Word", that is, it has been converted or is a real occurence in the lexicon.</summary>
		public bool IsUnknownWord { get { return (this.ID == (int)MarkerEnum.UnknownWord); } }
		/// <summary>Indicates if LexItem is a real or pseudo "Unknown Proper", that is, it has been converted or is a real occurence in the lexicon.</summary>
		public bool IsUnknownProper { get { return (this.ID == (int)MarkerEnum.UnknownProper); } }

		public string LiteralText
		{
			get
			{
				// Rebuilds the display form from the lowercase Text and the capital type; Custom
				// returns CustomText, which the setter only assigns together with the Custom type.
				if (this.CapitalType == CapitalTypeEnum.Acronym)
				{
					return this.Text.ToUpper();
				}
				if (this.CapitalType == CapitalTypeEnum.Proper)
				{
					return String.Format("{0}{1}", Char.ToUpper(this.Text[0]), this.Text.Substring(1));
				}
				if (this.CapitalType == CapitalTypeEnum.Custom)
				{
					return this.CustomText;
				}
				return this.Text;
			}
			set
			{
				// A leading underscore marks a word seen both capitalised and not; the underscore
				// is stripped and LexText puts it back on save.
				if (value[0] == '_')  // Terminator type will never get in here.
				{
					this.Text = value.Substring(1);
					this.CapitalType = CapitalTypeEnum.Dual;
				}
				else if ((value[0] == '!') || (value[0] == '@'))  // marker type.
				{
					this.Text = value;
					this.CapitalType = CapitalTypeEnum.Marker;
				}
				else
				{
					this.Text = value.ToLower();
					// Text is the lowercased value, so a first character equal to the input's
					// means the input started lowercase (or with a non-letter); only the rest can
					// then differ.
					if (this.Text[0] == value[0])  // capital type is normal, proper, or custom, fully lowercase or something in the middle.
					{
						// Compares from index 1 onward; any case difference after the first
						// character makes the word Custom, e.g. "iPhone" keeps CustomText "iPhone"
						// and Text "iphone".
						if ((value.Length > 1) && (String.CompareOrdinal(this.Text, 1, value, 1, 500) != 0))
						{
							this.CapitalType = CapitalTypeEnum.Custom;
							this.CustomText = value;
						}
						else
						{
							this.CapitalType = CapitalTypeEnum.Normal;
						}
					}
					else if ((this.Text.Length > 1) && (String.CompareOrdinal(this.Text.ToUpper(), value) == 0))
					{
						this.CapitalType = CapitalTypeEnum.Acronym;
					}
					else if ((value.Length > 1) && (String.CompareOrdinal(this.Text, 1, value, 1, 500) != 0))
					{
						this.CapitalType = CapitalTypeEnum.Custom;
						this.CustomText = value;
					}
					else
					{
						this.CapitalType = CapitalTypeEnum.Proper;
					}
				}
			}
		}

		/// <summary>
		/// Round-trips with the LiteralText setter: Dual gains its "_" prefix and Custom keeps its
		/// exact spelling, so SaveToASCII output reloads to the same capital type.
		/// </summary>
		public string LexText
		{
			get
			{
				if (this.CapitalType == CapitalTypeEnum.Dual)
				{
					return "_" + this.Text;
				}
				if (this.CapitalType == CapitalTypeEnum.Custom)
				{
					return this.CustomText;
				}
				return this.LiteralText;
			}
		}

		public LexItem()
		{
		}
		
		public LexItem(string text, int hitCount)
		{
			this.Text = text;
			this.HitCount = hitCount;
		}

		public LexItem(LexItem item)
		{
			this.Text = item.Text;
			this.HitCount = item.HitCount;
			this.CapitalType = item.CapitalType;
			this.ID = item.ID;
			this.CustomText = item.CustomText;
			this.ChildPile = null;
		}

		public int CompareTo(LexItem item)
		{
			if (this == item)
			{
				return 0;
			}
			return String.CompareOrdinal(this.Text, item.Text);
		}

		public bool IsCompatibleWith(string prefix)
		{
			if ((prefix == null) || (prefix.Length == 0))
			{
				return true;
			}
			return (this.Text.StartsWith(prefix));
		}

		public ListPile GetPile(LexItem[] items, int depth)  // the normative model doesn't use this as it only accounts for one level of grams
		{
			if (ChildPile == null)
			{
				return null;
			}
			return ChildPile.GetPile(items, depth);
		}

		public string ToString(string format, IFormatProvider fp)
		{
			return this.ToString();
		}

		public override string ToString()
		{
			return String.Format("{0} {1}", this.LiteralText, this.HitCount);
		}

		public string GetCapitalCorrectedText(string characterContext)
		{
			string test = this.LiteralText;
			if ((characterContext != null) && (characterContext.Length > 0))
			{
				if (test.Length == characterContext.Length)
				{
					test = characterContext;
				}
				else
				{
					// Replaces the prefix the user typed with their own capitalisation, e.g.
					// context "Hel" on "hello" gives "Hello"; the context is assumed no longer
					// than the word.
					test = characterContext + test.Substring(characterContext.Length);
				}
				if (characterContext.Length > 2)   // LOA-5530: Everything is uppercase test.
				{
					// If I'm an acronym, then I shouldn't be forced lowercase.
					// Making someone say CPR twice should make CPR show up for the third CPR, not C.
					// Adding the self test check may lead to inconsistencies with capitalization, such as 
					// saying dEfinition dEfinition dEfINITION should bring up dEFINITION (LOA-5530).
					//
					// Also, a custom capital type should not be forced lowercase (e.g. "iPhone").
					if ((this.CapitalType != CapitalTypeEnum.Acronym) &&
						(this.CapitalType != CapitalTypeEnum.Custom))
					{
						bool self = true;
						// Any lowercase letter in a context of three or more characters cancels
						// the all-uppercase promotion; non-letters do not block it.
						for (int i = 0; i < characterContext.Length; i++)
						{
							if (Char.IsLower(characterContext[i]))
							{
								self = false;
								break;
							}
						}
						if (self == true)
						{
							test = test.ToUpper();
						}
					}
				}
			}
			return test;
		}

		/// <summary>
		/// Merges a newly seen capitalisation into the stored one: Normal and Proper combine into
		/// Dual, and Acronym or Custom are never overwritten by a later form.
		/// </summary>
		public CapitalTypeEnum AdjustCapitalType(CapitalTypeEnum newCapitalType)
		{
			if (newCapitalType == this.CapitalType)  // nothing happens.
			{
				return newCapitalType;
			}
			// An Unknown stored type leaves this item unchanged and just passes the new type back
			// to the caller.
			if (this.CapitalType == CapitalTypeEnum.Unknown)  // newCapitalType no situation.
			{
				return newCapitalType;
			}
			if (newCapitalType == CapitalTypeEnum.Normal)
			{
				if (this.CapitalType == CapitalTypeEnum.Proper)
				{
					this.CapitalType = CapitalTypeEnum.Dual;
				}
			}
			else if (newCapitalType == CapitalTypeEnum.Proper)
			{
				if (this.CapitalType == CapitalTypeEnum.Normal)
				{
					this.CapitalType = CapitalTypeEnum.Dual;
				}
			}
			// should never have to drop from Acronym or Custom.
			else if ((newCapitalType != CapitalTypeEnum.Acronym) &&
				(newCapitalType != CapitalTypeEnum.Custom))
			{
				this.CapitalType = newCapitalType;
			}
			return this.CapitalType;
		}

		public void SaveToASCII(StreamWriter sw, int version)
		{
			// To handle the possibility of custom text starting with "_", we'll pass
			// the lex text instead of the text.
			sw.WriteLine("{0}\t{1}", this.LexText, this.HitCount);
		}

		public void SaveToBinary(BinaryWriter bw, int version)
		{
			bw.Write(this.Text);
			bw.Write(this.HitCount);
			// CustomText is written only for Custom, so LoadFromBinary must read the same optional
			// string in the same order.
			bw.Write((byte)this.CapitalType);
			if (this.CapitalType == CapitalTypeEnum.Custom)
			{
				bw.Write(this.CustomText);
			}
		}

		/// <summary>
		/// Version 1 files separate text and count with a space, later versions with a tab; a line
		/// with no separator gives index -1 and Substring throws.
		/// </summary>
		public void LoadFromASCII(string line, int version)
		{
			int index;
			if (version == 1)
			{
				index = line.IndexOf(' ');
			}
			else  // version == PredictBoss.engineVersion
			{
				index = line.IndexOf('\t');
			}
			
			// Assigning through LiteralText re-derives the capital type from the saved spelling,
			// including the "_" Dual marker.
			this.LiteralText = line.Substring(0, index);
			this.HitCount = Convert.ToInt32(line.Substring(index+1));

		}

		public void LoadFromBinary(BinaryReader br, int version)
		{
			this.Text = br.ReadString();
			this.HitCount = br.ReadInt32();
			this.CapitalType = (CapitalTypeEnum)br.ReadByte();

			if (this.CapitalType == CapitalTypeEnum.Custom)
			{
				this.CustomText = br.ReadString();
			}
		}
	}

	/// <summary>
	/// A ListNode is a holder for a lexitem and some other information for words that directly follow
	/// a word, or in other words, a one-gram.
	/// </summary>
	public class ListNode : Node, IComparer<ListNode>
	{
		protected ListPile _childPile;
		public ListPile ChildPile { get { return _childPile; } set { _childPile = value; } }
		public override bool IsBottom
		{
			get { return (this.ChildPile == null); }
		}

		public ListNode()
		{
		}

		public ListNode(LexItem item, int hitCount)
			: base(item, hitCount)
		{
			_item = item;
			_hitCount = hitCount;
		}

		public override void Clear()
		{
			base.Clear();
			this.ChildPile = null;
		}

		/// <summary>
		/// Orders nodes by ID so a ListNode can serve as its own comparer for List.BinarySearch;
		/// node lists must stay sorted by ID for lookups to work.
		/// </summary>
		public int Compare(ListNode node1, ListNode node2)  // NOT thread safe
		{
			if (node1.ID < node2.ID)
			{
				return -1;
			}
			if (node1.ID > node2.ID)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// The ListPile is a container for ListNodes and it does all the lookup stuff.
	/// It's designed so nothing does lookup directly to the list, and so that 
	/// list operations (add, delete, use) are as standardized as possible.
	/// </summary>
	public class ListPile : Pile
	{
		protected List<ListNode> _nodeList;
		public List<ListNode> NodeList { get { return _nodeList; } set { _nodeList = value; } }
		public override int NodeCount 
		{ 
			get 
			{ 
				if (this.NodeList == null)
				{
					return 0;
				}
				return this.NodeList.Count; 
			} 
		}

		/// <summary>
		/// The ByteCount = 8 when NodeCount == 0; Otherwise, 16 + NodeCount * (4 * nodeStuff).
		/// </summary>
		public int ByteCount
		{
			get
			{
				if (this.NodeList.Count > 0)
				{
					// 16 bytes of pile header plus 12 bytes per node, e.g. 10 nodes give 136; with
					// no nodes only 8 bytes are counted. NodeList must not be null here.
					return 16 + this.NodeList.Count * 12;
				}
				return 8;  // double int for ByteCount, ID, HitCount in every ListNode. 
			}
		}

		public override void Clear()
		{
			base.Clear();
			this.NodeList = null;
		}

		public IEnumerator<Node> GetEnumerator()
		{
			foreach (Node n in this.NodeList)
				yield return n;
		}

		/// <summary>
		/// GetPile will detect how far the items array is filled, so we don't need
		/// to specify the depth indirectly.  Should return self if items is null.
		/// </summary>
		public ListPile GetPile(LexItem[] items)
		{
			return this.GetPile(items, 0);
		}

		/// <summary>
		/// GetPile should return null if you can't get to the last pile specified by
		/// the prefix.  The only"good" time to return self is if the items array is null.
		/// </summary>
		public ListPile GetPile(LexItem[] items, int depth)
		{
			ListNode nextNode;
			ListPile pile = this;

			// A null or already-consumed items array means the path is empty, so this pile itself
			// is the answer.
			if ((items == null) || (items.Length <= depth))
			{
				return pile;
			}

			for (int i = depth; i < items.Length; i++)
			{
				if (items[i] == null)
				{
					return pile;  // we filled all the items we can.
				}
				nextNode = pile.GetNode(items[i]);
				if ((nextNode == null) || (nextNode.ChildPile == null))
				{
					return null;  // the user has gone off the correct path.
				}
				else
				{
					pile = nextNode.ChildPile;
				}
			}
			return pile;
		}

		public bool HasNode(LexItem item)
		{
			if (item == null)  // uncertain this is needed anymore.
			{
				return false;
			}
			return (this.GetNode(item) != null);
		}

		public ListNode GetNode(LexItem item)
		{
			// even the smallest list seems to work better with a binary search in the current tests.
			if (this.NodeList.Count > 25)
			{
				ListNode target = new ListNode(item, 1);
				int index = NodeList.BinarySearch(target, target);
				if (index < 0)
				{
					return null;
				}
				return NodeList[index];
			}
			else
			{
				foreach (ListNode node in this.NodeList)
				{
					if (node.ID == item.ID)
					{
						return node;
					}
					else if (node.ID > item.ID)
					{
						return null;
					}
				}
			}
			return null;
		}

		public ListNode GetNodeAt(int nodeIndex)
		{
			if ((nodeIndex < 0) || (nodeIndex >= this.NodeCount))
			{
				return null;
			}
			return this.NodeList[nodeIndex];
		}

		/// <summary>
		/// GetMinNodeIndex ALWAYS returns a proper node index that is useful in setting the
		/// start and end of a range for iteration purposes... to use this for specific item
		/// location, see GetNodeIndex.
		/// </summary>
		public int GetMinNodeIndex(LexItem item)
		{
			int nodeIndex = this.GetNodeIndex(item);
			if (nodeIndex < 0)
			{
				// Turns the BinarySearch complement back into the insertion point, e.g. -3 becomes
				// 2, so the result can start an iteration range.
				return ((nodeIndex * -1) - 1);
			}
			return nodeIndex;
		}

		/// <summary>
		/// GetNodeIndex returns the actual node index if it exists in the node list, or its negative complement if it does not.
		/// In the latter case, the index is safe for idirect use as the "Start" index for an iterator (just get the negative
		/// complement - 1).
		/// </summary>
		public int GetNodeIndex(LexItem item)
		{
			// A pile without a list reports index 0 as if the item were present, so callers that
			// index NodeList must not reach here with a null list.
			if (this.NodeList == null)  // should be rare, if ever, but protects us.
			{
				return 0;
			}
			// kick the binary search to linear search for smallish node counts.
			if (this.NodeList.Count > 25)
			{
				ListNode target = new ListNode(item, 1);
				return NodeList.BinarySearch(target, target);
			}
			else
			{
				for (int i = 0; i < this.NodeList.Count; i++)
				{
					if (this.NodeList[i].ID == item.ID)
					{
						return i;
					}
					else if (this.NodeList[i].ID > item.ID)
					{
						return ((-1 * i) - 1);
					}
				}
			}
			// Not found past the end gives the complement of Count, so the insertion point is
			// appended at the end.
			return -1 * (this.NodeList.Count + 1);
		}

		public int GetNodeCount(bool useRecursion)
		{
			int numNode = 0;

			foreach (ListNode node in this.NodeList)
			{
				numNode++;
				if (useRecursion && (node.ChildPile != null))
				{
					numNode += node.ChildPile.GetNodeCount(useRecursion);
				}
			}
			return numNode;
		}
		
		public int GetHitCount()
		{
			int hitCount = 0;
			foreach (ListNode node in this.NodeList)
			{
				hitCount += node.HitCount;
			}
			return hitCount;
		}

		/// <summary>
		/// Returns the literal number of time the item has occurs in the pile 
		/// (may be represented in a compound "node").
		/// </summary>
		public int GetHitCount(LexItem item)
		{
			ListNode node = this.GetNode(item);
			if (node != null)
			{
				return node.HitCount;
			}
			return 0;
		}

		public ListNode InsertNode(LexItem item, int hitCount)
		{
			// The total is raised before the insert and grows by hitCount whether the item is new
			// or already present, keeping TotalHitCount equal to the sum of node counts.
			this.TotalHitCount += hitCount;
			ListNode node;
			if (this.NodeList == null)
			{
				this.NodeList = new List<ListNode>(1);
				node = new ListNode(item, hitCount);
				this.NodeList.Add(node);
				return node;
			}
			int index = this.GetNodeIndex(item);
			if (index >= 0)
			{
				node = this.NodeList[index];
				node.HitCount += hitCount;
				return node;
			}
			node = new ListNode(item, hitCount);
			// Inserting at the complement of the search result keeps NodeList sorted by ID, which
			// GetNode and GetNodeIndex rely on.
			this.NodeList.Insert((index * -1) - 1, node);
			return node;
		}

		/// <summary>
		/// Returns true if InsertNodes was "successful" at this particular MarkovModel level.  Should
		/// return true if there is no direct problem at this pile level.  Returning false should tell
		/// the pile that generates this pile to remove the ListNode associated with the pile it called
		/// InsertNodes on, as the graph just isn't supported down that path (resulting totalHitCounts
		/// would be bad).  Returning false should NOT occur due to a child node already having match
		/// hits be larger than the hits being added.  This should be viewed more as a top-level
		/// insert sanity check (we have ordered the data, so we there should be no situation
		/// where this breaks).
		/// </summary>
		public bool InsertNodes(LexItem[] items, int hitCount, int depth)
		{
			if ((items == null) || (depth >= items.Length) || (items[depth] == null))
			{
				return false;  // no node can be inserted at depth 0 if items.Length == 0.
			}

			ListNode node = this.InsertNode(items[depth], hitCount);
			if (node == null)
			{
				return false;
			}
			// Recursion continues only while the next item exists, so a null entry ends the
			// inserted path early.
			if ((items.Length > (depth + 1)) && (items[depth + 1] != null))
			{
				ListPile pile = node.ChildPile;
				if (pile == null)
				{
					pile = new ListPile();
					node.ChildPile = pile;
				}
				return pile.InsertNodes(items, hitCount, depth + 1);
			}
			return true;  // we legitimately inserted node.
		}

		public ListPile DeleteNodes(LexItem[] items, int hitCount, int depth)
		{
			if ((items == null) || (items.Length == depth) || (items[depth] == null))
			{
				return this;  // this would be a disaster.
			}
			int nodeIndex = this.GetNodeIndex(items[depth]);
			if (nodeIndex < 0)
			{
				return this;
			}
			ListNode node = this.NodeList[nodeIndex];
			// The pile total drops by what the node actually lost, which DecreaseHitCount returns
			// and which may be less than hitCount.
			this.DecreaseTotalHitCount(node.DecreaseHitCount(hitCount));
			if (node.HitCount == 0)  // time to remove the thing.
			{
				this.NodeList.RemoveAt(nodeIndex);
				if (this.NodeCount == 0)
				{
					// Returning null tells the parent to drop its reference; it replaces
					// node.ChildPile with this value.
					return null;  // signal to remove the node that owns this pile, if there is one.
				}
				return this;
			}
			else if (node.ChildPile != null)  // gotta go deeper.
			{
				node.ChildPile = node.ChildPile.DeleteNodes(items, hitCount, depth + 1);
				return this;
			}
			return this;
		}

		public int GenerateSimpleList(Best best, bool getMatchHitCount, double biasFactor, bool useAddition)
		{
			double candidacy;
			foreach (ListNode node in this.NodeList)
			{
				candidacy = biasFactor * this.GetProbability(node);
				if (useAddition == true)
				{
					best.InsertItemAdditively(node.Item, candidacy);
				}
				else
				{
					if ((best != null) && (best.IsViable(candidacy)))
					{
						best.InsertItem(node.Item, candidacy);
					}
				}
			}
			// The simple list ignores validation, so raw, literal and adjusted counts are all the
			// same.
			best.RawItemCount = this.NodeCount;
			best.LiteralMatchItemCount = best.RawItemCount;
			best.AdjustedMatchItemCount = best.RawItemCount;
			best.RawHitCount = this.TotalHitCount;
			best.LiteralMatchHitCount = best.RawHitCount;
			best.AdjustedMatchHitCount = best.RawHitCount;
			if (getMatchHitCount == true)
			{
				return this.TotalHitCount;
			}
			return this.NodeCount;
		}

		public int GetHitCount(int minID, int maxID, Validator validator, bool getMatchHitCount)
		{
			return this.GenerateList(null, minID, maxID, validator, getMatchHitCount, CapitalStatusEnum.Any);
		}

		/// <summary>
		/// GenerateList is a confusing thing, at times, but in general it just goes through all the
		/// nodes in the pile and performs the traditional word prediction/ranking thing normally done
		/// at the top lexicon level.  However, it exposes some additional functionality by allowing you
		/// to control the maximum number of hits in any particular range and to restrict the hits being
		/// viewed by an external validator.  There are numerous situations where GenerateList can be
		/// called with a "null" BestOfList, but the replay is always the same - do EVERYTHING that
		/// has to occur to the certainty until the match hit count.
		/// </summary>
		public int GenerateList(Best best, int minID, int maxID, Validator validator, bool getMatchHitCount, CapitalStatusEnum capStatus)
		{
			double validity = 1.0;

			if ((validator != null) && (validator.IsPileValid(this) == false))
			{
				return 0;
			}

			bool useMin = true;
			if (minID < 0)
			{
				useMin = false;
			}
			bool useMax = true;
			if (maxID < 0)
			{
				useMax = false;
			}
			// LOA-7804: 2014-1-17: Corrected bias and things seem fine.
			if ((validator != null) && (validator.PassesEverything() == true))
			{
				validator = null;
			}

			// litHit adds the previous node's adjusted count (nodeAdjust from the last valid
			// node), not the current node's hits.
			int litItem = 0;  // hit count of literal matches, included those eliminated directly (deadbeats).
			int litHit = 0;
			int nodeItem = 0;  // hit count avoiding those eliminated directly.
			int nodeHit = 0;
			int nodeAdjust = 0;
			double adjust = 0;
			bool postValidation = true;

			if ((best != null) && (validator != null) && (validator.AllowPostValidation == true))
			{
				// LOA-7830: 2014-01-28: elaborate on this a bit to avoid post-validation massively slowing us down.
				int numNodes = this.NodeCount;
				// Estimates how many nodes fall inside the ID range, e.g. range 1000 of 10000
				// words with 500 nodes gives 50; above the threshold, validation waits until a
				// node is already viable.
				if ((best.LocalLexicon != null) && (best.LocalLexicon.WordCount > 0) &&
					(minID > 0) && (maxID > 0))
				{
					numNodes = (int)((((maxID - minID) / (double)best.LocalLexicon.WordCount) * this.NodeCount) + 0.5);
				}
				if (numNodes > validator.PostValidationThreshold)
				{
					postValidation = false;
				}
			}

			foreach (ListNode node in this.NodeList)
			{
				if (useMin && (node.ID < minID))
				{
					continue;  // this probably never comes up right now.
				}
				else if (useMax && (node.ID >= maxID))
				{
					break;
				}
				else if (node.Item.HitCount == 0)  // terminators should only occur once in the structure.
				{
					continue;  // avoid virtuals and empty forwarding stuff.
				}

				litItem++;
				litHit += nodeAdjust;

				if ((postValidation == false) || (validator == null) || (validator.IsValid(node.Item, ref validity) == true))
				{
					nodeAdjust = node.HitCount;
					if ((capStatus != CapitalStatusEnum.Any) && (PredictBoss.CapHandling != CapHandlingEnum.IgnoreMismatch))
					{
						nodeAdjust = Lexicon.GetCapCorrectedHitCount(capStatus, node.Item, nodeAdjust);						
					}

					// Partial validity scales the hits but never below 1, e.g. validity 0.3 on 4
					// hits gives 1.2, so 1; 0.5 on 9 gives 4.5, rounded to 5.
					if (validity < 1.0)
					{
						adjust = validity * nodeAdjust;
						if (adjust < 1.5)
						{
							nodeAdjust = 1;
						}
						else
						{  // validity * 4 ==> (int)3.9999 + 0.5 = 4.39 -> 4.
							nodeAdjust = (int)(adjust + 0.5);
						}
					}
					else
					{
						adjust = nodeAdjust;
					}

					nodeItem++;
					nodeHit += nodeAdjust;

					if ((best != null) && (best.IsViable(adjust) == true))
					{
						// LOA-7830: post validation stuff.
						if ((postValidation == false) && (validator != null))
						{
							if (validator.IsValid(node.Item, ref validity) == false)
							{
								nodeItem--;
								nodeHit -= nodeAdjust;
								continue;  // skip this hit with cAll in mind.
							}
							else if (validity < 1.0)
							{
								nodeHit -= nodeAdjust;
								adjust = validity * nodeAdjust;
								if (adjust < 1.5)
								{
									nodeAdjust = 1;
								}
								else
								{  // validity * 4 ==> (int)3.9999 + 0.5 = 4.39 -> 4.
									nodeAdjust = (int)(adjust + 0.5);
								}
								nodeHit += nodeAdjust;	
							}
						}

						best.InsertItem(node.Item, adjust);
					}
				}
			}
						
			// capHandling magic required in cases where we eliminated all candidates.
			if ((capStatus != CapitalStatusEnum.Any) && (nodeItem > 0) && (nodeHit == 0))
			{
				nodeHit = 1;
			}

			if (best != null)
			{
				// Best received raw hit counts, so dividing by nodeHit turns them into
				// probabilities over the valid hits only.
				if (nodeHit > 1)
				{
					// after validation and capCorrection, we may need to recompute certainties (scale them down).
					best.CorrectProbabilities(1.0 / nodeHit);
				}
				best.RawItemCount = this.NodeCount;
				best.LiteralMatchItemCount = litItem;
				best.AdjustedMatchItemCount = nodeItem;
				best.RawHitCount = this.TotalHitCount;
				best.LiteralMatchHitCount = litHit;
				best.AdjustedMatchHitCount = nodeHit;
			}
			if (getMatchHitCount == true)
			{
				return nodeHit;
			}
			return nodeItem;
		}
		public double GetProbability(ListNode node)
		{
			if (node == null)
			{
				return 0.0;
			}
			// TotalHitCount of zero gives NaN or infinity here; callers are expected to avoid
			// empty piles.
			return (node.HitCount / (double)this.TotalHitCount);
		}

		public double GetProbability(LexItem item, int minID, int maxID, Validator validator, ref int rangeHitCount)
		{
			double validity = 1.0;

			if ((validator != null) && (validator.IsPileValid(this) == false))
			{
				return 0.0;
			}

			if ((minID < 0) && (maxID < 0))
			{
				rangeHitCount = this.TotalHitCount;
			}
			else
			{
				// A restricted ID range uses the validated hit total within that range as the
				// denominator, e.g. item 3 hits of 12 in range with validity 0.5 gives 0.125.
				rangeHitCount = this.GetHitCount(minID, maxID, validator, true);
			}
			if (rangeHitCount == 0)
			{
				return 0.0;
			}

			if ((minID >= 0) && (maxID >= 0))
			{
				if ((item.ID < minID) || (item.ID >= maxID))
				{
					return 0.0;
				}
			}

			if ((validator != null) && (validator.IsValid(item, ref validity) == false))
			{
				return 0.0;
			}

			int hitCount = this.GetHitCount(item);
			if (hitCount == 0)
			{
				return 0.0;
			}

			return (validity * hitCount / rangeHitCount);
		}

		public void RescaleCount(double factor)
		{
			this.TotalHitCount = 0;
			foreach (ListNode node in this.NodeList)
			{
				// Counts truncate toward zero but stay at least 1, e.g. factor 0.3 on 2 gives 0,
				// raised to 1; the total is rebuilt from the new counts.
				node.HitCount = (int)(factor * node.HitCount);
				if (node.HitCount == 0)  // learning always pushes every item above zero for testing.
					node.HitCount = 1;
				this.TotalHitCount += node.HitCount;
			}
		}

		public ListPile ConvertDeadbeatsToUnknowns(LexItem unknownWordItem, LexItem unknownProperItem)
		{
			ListNode unknownWordNode = null;
			ListNode unknownProperNode = null;
			// Children are converted first, so grams below are already folded before this level's
			// deadbeats are moved.
			foreach (ListNode node in this.NodeList)
			{
				if (node.ChildPile != null)
				{
					node.ChildPile = node.ChildPile.ConvertDeadbeatsToUnknowns(unknownWordItem, unknownProperItem);
				}
				if (node.Item.IsUnknownWord)
				{
					unknownWordNode = node;
				}
				else if (node.Item.IsUnknownProper)
				{
					unknownProperNode = node;
				}
			}

			int deadbeats = 0;
			List <ListNode> convertedNodes = new List<ListNode>();
			foreach (ListNode node in this.NodeList)
			{
				// don't convert single word sentences ("unknown that") to unknowns, as that just results
				// in bad learning situations.  Because it has a child, it can't be a single word sentence.
				if (node.Item.HitCount == 0)
				{
					if (node.ChildPile == null)
					{
						this.TotalHitCount -= node.HitCount;
						node.HitCount = 0;
						deadbeats++;
					}
					else
					{
						convertedNodes.Add(node);
					}
				}
			}

			// If there are no deadbeats, or they are all grams, so nothing to do (and convertedNodes is empty).
			if (convertedNodes.Count > 0)
			{
				foreach (ListNode node in convertedNodes)
				{
					ListNode unknownNode = null;
					// Proper words go to the proper-unknown node when one is supplied; everything
					// else goes to the unknown-word node, created with zero hits on first need.
					if ((node.Item.CapitalType == CapitalTypeEnum.Proper) && (unknownProperItem != null))
					{
						if (unknownProperNode == null)
						{
							unknownProperNode = this.InsertNode(unknownProperItem, 0);	
						}
						unknownNode = unknownProperNode;
					}
					else
					{
						if (unknownWordNode == null)
						{
							unknownWordNode = this.InsertNode(unknownWordItem, 0);
						}
						unknownNode = unknownWordNode;
					}

					if (node.ChildPile != null)
					{
						if (unknownNode.ChildPile == null)
						{
							unknownNode.ChildPile = node.ChildPile.GetCopy();
						}
						else
						{
							unknownNode.ChildPile.MergeNewPile(node.ChildPile);
						}
					}
					// Moving the hits between nodes of the same pile leaves TotalHitCount
					// unchanged; the zeroed source node stays in the list.
					unknownNode.HitCount += node.HitCount;
					node.HitCount = 0;
				}
			}

			// Returning null signals the owner to remove its node only when every node was a
			// childless deadbeat.
			if (deadbeats == this.NodeCount)  // AKA, this.TotalHitCount == 0
			{
				return null;  // signal to remove the owning node.
			}
			return this;
		}

		public void MergeNewPile(ListPile newPile)
		{
			if (newPile == null)
			{
				return;
			}
			foreach (ListNode node in newPile.NodeList)
			{
				ListNode mergedNode = this.InsertNode(node.Item, node.HitCount);
				if (node.ChildPile != null)
				{
					if (mergedNode.ChildPile == null)
					{
						mergedNode.ChildPile = node.ChildPile.GetCopy();
					}
					else
					{
						mergedNode.ChildPile.MergeNewPile(node.ChildPile);
					}
				}
			}
		}

		/// <summary>
		/// Shallow copy: the new list holds the same ListNode instances, so later changes to those
		/// nodes show through both piles.
		/// </summary>
		public ListPile GetCopy()
		{
			ListPile pile = new ListPile();
			pile.TotalHitCount = this.TotalHitCount;
			pile.NodeList = new List<ListNode>(this.NodeCount);
			foreach (ListNode node in this.NodeList)
			{
				pile.NodeList.Add(node);
			}
			return pile;
		}

		public int ZeroOutDeadbeats()
		{
			int numDeadbeats = 0;
			foreach (ListNode node in this.NodeList)
			{
				if (node.Item.HitCount == 0)
				{
					this.TotalHitCount -= node.HitCount;
					node.HitCount = 0;
					numDeadbeats++;
				}
				if (node.ChildPile != null)
				{
					numDeadbeats += node.ChildPile.ZeroOutDeadbeats();
				}
			}
			return numDeadbeats;
		}

		public ListPile PruneDeadbeats()
		{
			int[] thresholds = new int[1];
			thresholds[0] = 1;
			return this.Prune(thresholds, 0);
		}

		public ListPile Prune(int[] hitThresholds, int depth)
		{
			int numPrunes = 0;
			int hitTest;
			// Depths beyond the threshold array reuse its last entry, e.g. thresholds {5, 2} prune
			// depth 3 below 2.
			if (depth >= hitThresholds.Length)
			{
				hitTest = hitThresholds[hitThresholds.Length - 1];
			}
			else
			{
				hitTest = hitThresholds[depth];
			}
			foreach (ListNode node in this.NodeList)
			{
				if (node.HitCount < hitTest)  // zero IS less than 1.
				{
					this.TotalHitCount -= node.HitCount;
					node.HitCount = 0;
					node.ChildPile = null;
					numPrunes++;
				}
				else if (node.ChildPile != null)
				{
					node.ChildPile = node.ChildPile.Prune(hitThresholds, depth + 1);
				}
			}
			if (numPrunes == 0)
			{
				return this;
			}
			// All nodes pruned returns null so the parent drops this pile; otherwise the zeroed
			// nodes are removed after the loop, as removing inside foreach would throw.
			if (numPrunes == this.NodeList.Count)
			{
				return null;
			}
			this.NodeList.RemoveAll(RemoveHitlessNodes);
			return this;
		}

		public static bool RemoveHitlessNodes(ListNode node)
		{
			if (node.HitCount == 0)
			{
				return true;
			}
			return false;
		}


		public void SaveToASCII(StreamWriter sw, int depth, int depthLimit)
		{
			sw.WriteLine(this.NodeCount);
			foreach (ListNode node in this.NodeList)
			{
				sw.WriteLine(node.ID);
				sw.WriteLine(node.HitCount);
				// Children deeper than depthLimit are written as "X", so the saved tree is cut off
				// at that depth.
				if ((node.ChildPile == null) || (depth >= depthLimit))
				{
					sw.WriteLine("X");
				}
				else
				{
					sw.WriteLine("N");
					node.ChildPile.SaveToASCII(sw, depth + 1, depthLimit);
				}
			}
		}

		public void LoadFromASCII(StreamReader sr, int depth, int depthLimit)
		{
			string line = sr.ReadLine();
			ListNode node;
			int numLines = Convert.ToInt32(line);
			if (numLines == 0)
			{
				return;
			}
			this.NodeList = new List<ListNode>(numLines);
			for (int i = 0; i < numLines; i++)
			{
				node = new ListNode();
				line = sr.ReadLine();
				node.ID = Convert.ToInt32(line);
				line = sr.ReadLine();
				node.HitCount = Convert.ToInt32(line);
				this.NodeList.Add(node);
				// TotalHitCount is rebuilt from the loaded counts rather than stored; node Items
				// are not set here and must be linked by ID later.
				this.TotalHitCount += node.HitCount;
				line = sr.ReadLine();
				if (line[0] == 'N')
				{
					if (depth < depthLimit)
					{
						node.ChildPile = new ListPile();
						node.ChildPile.LoadFromASCII(sr, depth + 1, depthLimit);
					}
					else
					{
						// A child present in the file beyond depthLimit still has to be read past
						// so the stream stays aligned for the next node.
						this.LoadFakeFromASCII(sr);
					}
				}
			}
		}

		public void SaveToBinary(BinaryWriter bw, int depth, int depthLimit)
		{
			bw.Write(this.NodeCount);
			foreach (ListNode node in this.NodeList)
			{
				bw.Write(node.ID);
				bw.Write(node.HitCount);
				if ((node.ChildPile == null) || (depth >= depthLimit))
				{
					bw.Write(false);
				}
				else
				{
					bw.Write(true);
					node.ChildPile.SaveToBinary(bw, depth + 1, depthLimit);
				}
			}
		}

		public void LoadFromBinary(BinaryReader br, int depth, int depthLimit)
		{
			ListNode node;
			int numLines = br.ReadInt32();
			if (numLines == 0)
			{
				return;
			}
			this.NodeList = new List<ListNode>(numLines);
			for (int i = 0; i < numLines; i++)
			{
				node = new ListNode();
				node.ID = br.ReadInt32();
				node.HitCount = br.ReadInt32();
				this.NodeList.Add(node);
				this.TotalHitCount += node.HitCount;
				if (br.ReadBoolean() == true)  // has child pile.
				{
					if (depth < depthLimit)
					{
						node.ChildPile = new ListPile();
						node.ChildPile.LoadFromBinary(br, depth + 1, depthLimit);
					}
					else
					{
						this.LoadFakeFromBinary(br);
					}
				}
			}
		}

		public void LoadFromImpactBinary(BinaryReader br, int depth, int depthLimit)
		{
            // This format uses 16-bit counts, IDs and hits, and a single 'N' byte for a child,
            // unlike the 32-bit layout of LoadFromBinary.
            int numLines = br.ReadUInt16();
			if (numLines == 0)
			{
				return;
			}
			this.NodeList = new List<ListNode>(numLines);
			for (int i = 0; i < numLines; i++)
			{
				ListNode node = new ListNode();
				// The node is added before its fields are read; a read that fails midway leaves a
				// partly filled node in the list.
				this.NodeList.Add(node);
                node.ID = br.ReadUInt16();
                node.HitCount = br.ReadUInt16();
				this.TotalHitCount += node.HitCount;
				if (br.ReadByte() == 'N')  // has child pile.
				{
					if (depth < depthLimit)
					{
						node.ChildPile = new ListPile();
						node.ChildPile.LoadFromImpactBinary(br, depth + 1, depthLimit);
					}
					else
					{
						this.LoadFakeFromImpactBinary(br);
					}
				}
			}
		}

	}  // end of "class ListPile".
}
