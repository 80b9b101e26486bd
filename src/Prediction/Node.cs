using System;
using System.IO;

namespace PelteMex.Prediction
{
    public class Node
    {
        protected int _hitCount;
        protected LexItem _item;
        protected static Lexicon _staticLexicon;

        public LexItem Item
        {
            get { return _item; }
            set { _item = value; }
        }
        public int HitCount
        {
            get { return _hitCount; }
            set {_hitCount = value; }
        }
        public static Lexicon StaticLexicon
        {
            get { return _staticLexicon; }
            set { _staticLexicon = value; }
        }
        /// <summary>
        /// Set the item for this node via a reference embodied by the
        /// ID for the item. This only works if you are using a lexicon-
        /// based object.
        /// </summary>
        public int ID
        {
            get
            {
                if (Item == null)
                    return -1;

                return Item.ID;
            }
            set
            {
                // This only works if this object is linked to a lexicon.
                if (StaticLexicon == null)
                    throw new Exception("Can't set node ID without static lexicon");
                // The value is an index into the static lexicon's item list, so it must be within
                // range of that list.
                Item = StaticLexicon.ItemList[value];
            }
        }
        /// <summary>
        /// Check to see if the node is at the bottom of the hiearchy.
        /// </summary>
        public virtual bool IsBottom
        {
            // Plain nodes are leaves; derived node types can override this.
            get { return true; }
        }
        /// <summary>
        /// Node constructor.
        /// </summary>
        public Node()
		{
		}
        /// <summary>
        /// Constructor for a node that has an initial item and hit count.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="hitCount"></param>
		public Node(LexItem item, int hitCount)
		{
			_item = item;
			HitCount = hitCount;
		}
		public override string ToString()
		{
			// Throws if Item is null, as it is after Clear.
			return string.Format("Item: {0} Hit: {1}", Item.Text, HitCount);
		}
        /// <summary>
        /// Method to clear out this node when removing it from the prediction engine.
        /// </summary>
        public virtual void Clear()
        {
            Item = null;
            HitCount = 0;
        }
        /// <summary>
        /// Method to load the node from a stream reader.
        /// </summary>
        /// <param name="sr">Open stream reader to read the results</param>
        public virtual void Load(StreamReader sr)
        {
        }
        /// <summary>
        /// Method to decrease the hit count on this node by a fixed amount.
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
		public int DecreaseHitCount(int delta)
		{
			// Decrease is capped at the current count so it never goes negative; the amount
			// actually removed is returned.
			if (delta > HitCount)
				delta = HitCount;
			HitCount -= delta;
			return delta;
		}
    }
}
