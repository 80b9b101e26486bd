/*
 * Holds one prompt entry as a type tag with a text value and an integer value, filled by whichever
 * constructor matches the data supplied.
 */
namespace PelteMex.Core
{
    public class MyPromptItem
    {
        public MyPromptItemType ItemType;
        public string TextValue;
        public int IntValue;

        public MyPromptItem(MyPromptItemType iType, string text, int iVal)
        {
            this.ItemType = iType;
            this.TextValue = text;
            this.IntValue = iVal;
        }

        /// <summary>
        /// The shorter constructors fill the value they are not given with zero or an empty string.
        /// </summary>
        public MyPromptItem(MyPromptItemType iType, string text)
        {
            this.ItemType = iType;
            this.TextValue = text;
            this.IntValue = 0;
        }

        public MyPromptItem(MyPromptItemType iType, int iVal)
        {
            this.ItemType = iType;
            this.TextValue = "";
            this.IntValue = iVal;
        }
	
    }

}
