/*
 * Keeps a ring buffer of the most recent word sequences and mirrors them in a ListPile, so that
 * recently seen n-grams can be looked up for prediction. Prepare fills in defaults and must run
 * first, because AllocateStorage sizes the ring from HistoryLimit and Depth. The parameterless
 * Update turns the current context into LexItems, optionally creating them in a dedicated lexicon
 * with a guessed capitalisation. It then hands them to Update(items), which filters, stores and
 * indexes the sequence and evicts the oldest one once the ring is full. IsReady becomes true after
 * more than ReadyCount sequences have been stored.
 */
using System;

namespace PelteMex.Prediction
{
	public class Recency
	{	
		public static int FallbackHistoryLimit = 500;
		/// <summary>
		/// Ring slot that the next sequence is written to; once the ring is full it is also the
		/// slot holding the oldest sequence.
		/// </summary>
		protected int							_sequenceIndex;
		/// <summary>
		/// One array per ring slot, each holding up to Depth items followed by a null end marker.
		/// </summary>
		protected LexItem[][]					_itemSequences;
		/// <summary>
		/// Counts every stored sequence and keeps growing past HistoryLimit; only its comparison
		/// with HistoryLimit decides whether eviction happens.
		/// </summary>
		public int						HistoryCount		{ get; set; }
		public int						ReadyCount			{ get; set; }
		public int						HistoryLimit		{ get; set; }
		public bool						UseThreshold		{ get; set; }
		public double					Threshold			{ get; set; }
		public int						Depth				{ get; set; }
		public Lexicon					WordLexicon			{ get; set; }
		public Lexicon					GlobalLexicon		{ get; set; }
		public ListPile					RecencyPile			{ get; set; }
		public bool						IsReady				{ get; set; }
		public bool						UseDedicatedLexicon	{ get; set; }
		public bool						IsActive			{ get; set; }

		public void Prepare()
		{
			IsActive = true;

			// Zero means unset and falls back to FallbackHistoryLimit, so the ring is never empty
			// and GetNextIndex never takes a modulo by zero.
			if (HistoryLimit == 0)
				HistoryLimit = FallbackHistoryLimit;
			// ReadyCount is clamped to the limit, and when unset it becomes half the limit, e.g.
			// 250 for a limit of 500.
			if (ReadyCount > HistoryLimit)
			{
				ReadyCount = HistoryLimit;
			}
			else if (ReadyCount == 0)
			{
				ReadyCount = HistoryLimit/2;
			}
			// Any threshold above 1e-07 switches on the global-frequency filter in Update(items);
			// a UseThreshold already set to true is left on otherwise.
			if (Threshold > 1e-07)
				UseThreshold = true;
			AllocateStorage();
		}

		public void AllocateStorage()
		{
			RecencyPile = new ListPile();

			_itemSequences = new LexItem[HistoryLimit][];
			for (int si=0; si<HistoryLimit; si++)
			{
				// Depth+1 slots leave room for the null that Update(items) writes after a
				// full-length sequence.
				_itemSequences[si] = new LexItem[Depth+1];
				_itemSequences[si][0] = null;
			}
			// The dedicated lexicon gets its own context pointing back at it, and the
			// parameterless Update reads its text entries from that context.
			if (UseDedicatedLexicon)
			{
				WordLexicon = new Lexicon("Recency Lexicon");
				WordLexicon.InitializeMarkers();
				WordLexicon.PredictContext = new Context();
				WordLexicon.PredictContext.WordLexicon = WordLexicon;
			}
		}

		/// <summary> Reset the state of the recency model.  </summary>
		public void Reset()
		{
			// Keeps the allocated ring; with HistoryCount back at zero, old slots are neither
			// evicted nor compared and are simply overwritten.
			_sequenceIndex = 0;
			HistoryCount = 0;
			IsReady = false;
			RecencyPile.Clear();

			if (UseDedicatedLexicon)
			{
				WordLexicon.TotalHitCount = 0;
				WordLexicon.ItemList = null;
				WordLexicon.InitializeMarkers();
			}
		}

		public int GetHitCount(LexItem item)
		{
			if (RecencyPile == null || item == null)
				return 0;
			
			return RecencyPile.GetHitCount(item);
		}

		/// <summary> Update recency model.  </summary>
		public void Update()
		{
			// The context is always read through WordLexicon, so WordLexicon must be set even when
			// no dedicated lexicon is used.
			Context context = WordLexicon.PredictContext;

			if (UseDedicatedLexicon)
			{
				string[] textEntries = context.GetEntries(Depth);
				if (textEntries == null)
					return;

				LexItem[]	items = new LexItem[Depth];
				
				for (int itemIndex=0; itemIndex<textEntries.Length; itemIndex++)
				{
					string		originalText	= textEntries[itemIndex];
					string		lowerText		= originalText.ToLower();
					LexItem		item			= WordLexicon.GetItemFromEntry(lowerText);

					if (item == WordLexicon.UnknownWordItem)
					{
						item = new LexItem(lowerText, 0);
						WordLexicon.InsertItem(item, false);

						// An entry of two or more characters that ToUpper leaves unchanged, such
						// as "NASA", is marked as an acronym.
						if (originalText.Length > 1 && string.CompareOrdinal(originalText.ToUpper(), originalText) == 0)
						{
							item.CapitalType = CapitalTypeEnum.Acronym;
						}
						else if (itemIndex > 0 && items[itemIndex-1].IsTerminator)
						{
							// After a terminator a leading capital may only reflect the sentence
							// start, so the case is copied from the global lexicon when it knows
							// the word, and otherwise stays Unknown.
							item.CapitalType = CapitalTypeEnum.Unknown;
							if (GlobalLexicon != null)
							{
								LexItem globalItem = GlobalLexicon.GetItemFromEntry(lowerText);
								if (globalItem != null)
								{
									item.CapitalType = globalItem.CapitalType;
									if (item.CapitalType == CapitalTypeEnum.Custom)
										item.CustomText = globalItem.CustomText;
								}
							}
						}
						else
						{
							// Away from a sentence start, a lowercase first character means Normal
							// and anything else means Proper.
							if (Char.ToLower(originalText[0]) == originalText[0])
								item.CapitalType = CapitalTypeEnum.Normal;
							else
								item.CapitalType = CapitalTypeEnum.Proper;
						}
					}
					else
					{
						// Known words only adjust their capital type; right after a terminator a
						// non-acronym gives no case evidence, so nothing is adjusted.
						if (originalText.Length > 1 && string.CompareOrdinal(originalText.ToUpper(), originalText) == 0)
							item.AdjustCapitalType(CapitalTypeEnum.Acronym);
						else if (itemIndex == 0 || !items[itemIndex-1].IsTerminator)
						{
							if (Char.ToLower(originalText[0]) == originalText[0])
								item.AdjustCapitalType(CapitalTypeEnum.Normal);
							else
								item.AdjustCapitalType(CapitalTypeEnum.Proper);
						}
					}
					items[itemIndex] = item;
				}
				context.EstablishWordContext();
				Update(items);
				if (context.LiteralCharacterContext.Length > 0)
					Lexicon.GetWordMarker(context.LiteralCharacterContext);
			}
			else
			{
				// Without a dedicated lexicon the context already yields LexItems, so they are
				// passed on unchanged.
				LexItem[] items = context.GetItems(ModelElementEnum.Word, Depth);
				Update(items);
			}
		}

		/// <summary> Update the recency queue with the given items.  </summary>
		public void Update(LexItem[] items)
		{
			if (items == null || items.Length == 0) return;

			// Frequent words are not stored: with Threshold 0.001 and a global total of 1,000,000
			// hits, a sequence whose first word has more than 1,000 hits is dropped.
			if (UseThreshold && GlobalLexicon != null)
			{
				LexItem globalItem = GlobalLexicon.GetItem(items[0].Text);
				if (globalItem != null && (Threshold * GlobalLexicon.TotalHitCount < globalItem.HitCount))
					return;
			}
			// Cuts the sequence at the first terminator by overwriting it with null in the
			// caller's array; a sequence that starts with a terminator is not stored at all.
			for (int itemIndex=0; itemIndex<Depth && items[itemIndex] != null; itemIndex++)
			{
				if (items[itemIndex].IsTerminator)
				{
					if (itemIndex == 0) return;	// first item terminates sequence, ignore
					items[itemIndex] = null;	// trim sequence at terminator
					break;
				}
			}
			// Skips a sequence whose first and last items match the previously stored one, so
			// repeated updates for the same context count once.
			if (HistoryCount > 0 && items[0] == _itemSequences[GetPreviousIndex()][0] && GetTerminalItem(items) == GetTerminalItem(_itemSequences[GetPreviousIndex()]))
				return;			// one shot block for repeated last items string

			// When full, the slot about to be overwritten holds the oldest sequence: its nodes
			// leave the pile and its first item gives back the hit it gained when stored, floored
			// at zero.
			if (HistoryCount >= HistoryLimit)
			{
				RecencyPile.DeleteNodes(_itemSequences[_sequenceIndex], 1, 0);

				if (UseDedicatedLexicon)		// adjust hit counts
				{
					LexItem item = _itemSequences[_sequenceIndex][0];
					item.HitCount--;
					if (item.HitCount <= 0)
						item.HitCount = 0;
				}
			}

			int i;
			// Copies at most Depth items and stops at the first null; the null written after them
			// hides any leftover items from an older, longer sequence in the same slot.
			for (i=0; i < items.Length && i < Depth && items[i] != null; i++)
			{
                _itemSequences[_sequenceIndex][i] = items[i];
            }
			_itemSequences[_sequenceIndex][i] = null;

			// Only the first item's hit count follows recency, matching the decrement made on
			// eviction.
			if (UseDedicatedLexicon)			// adjust hit counts
				items[0].HitCount++;

			_sequenceIndex = GetNextIndex();
			HistoryCount++;
			// With ReadyCount 250, the 251st stored sequence makes the model ready.
			IsReady = HistoryCount > ReadyCount;	// check if we are ready (enough data for meaningful recency predictions)
			RecencyPile.InsertNodes(items, 1, 0);
		}

		/// <summary> Check if pile node items are in order of item ID. This is for debugging.  </summary>
		public bool CheckPileIntegrity(ListPile pile)
		{
			// Walks the pile and all child piles recursively; a null or empty pile passes. Each
			// node ID must index WordLexicon.ItemList to the node's own item, and sibling IDs must
			// strictly ascend; the first violation is printed and returns false.
			if (pile == null || pile.NodeCount == 0)
				return true;
			
			ListNode previous = null;
			
			foreach (ListNode node in pile.NodeList)
			{
				if (node.ID >= WordLexicon.ItemCount)
				{
					System.Console.WriteLine("Node ID out of range");
					return false;
				}
				if (WordLexicon.ItemList[node.ID] != node.Item)
				{
					System.Console.WriteLine("Node item mismatch");
					return false;
				}
				if (previous != null && previous.Item.ID >= node.Item.ID)
				{
					System.Console.WriteLine("Not sorted numerically");
					return false;
				}
				if (!CheckPileIntegrity(node.ChildPile))
					return false;
				previous = node;
			}
			return true;
		}

		/// <summary> Get the terminal item in the given sequence of items.  </summary>
		private LexItem GetTerminalItem(LexItem[] items)
		{
			// Returns the item just before the first null, e.g. [a, b, null, c] gives b; a
			// sequence with no null gives its last element.
			if (items == null || items.Length == 0 || items[0] == null)
				return null;				// empty sequence
				
			for (int itemIndex = 1; itemIndex < items.Length; itemIndex++)
			{
				if (items[itemIndex] == null)
					return items[itemIndex-1];
			}
			return items[items.Length-1];		// no null items - return last item
		}

		/// <summary> Get previous entry index relative to the current entry. </summary>
		private int GetPreviousIndex()
		{
			return GetPreviousIndex(_sequenceIndex);
		}
		private int GetPreviousIndex(int index)
		{
			int prevIndex = index-1;
			
			// Wraps from slot 0 to the last slot, e.g. to 499 when HistoryLimit is 500.
			if (prevIndex < 0)
			{
				prevIndex = HistoryLimit-1;
			}
			return prevIndex;
		}

		/// <summary> Get next entry index relative to the current entry. </summary>
		private int GetNextIndex()
		{
			return GetNextIndex(_sequenceIndex);
		}
		private int GetNextIndex(int index)
		{
			// Wraps the last slot back to 0, e.g. 499 becomes 0 for a limit of 500.
			return (index+1) % HistoryLimit;
		}
	}
}
