/*
 * Enumerations for the word-prediction engine: keyboard languages and layouts, keypress kinds,
 * tagger settings, sort orders, model descriptions, token markers and capitalisation, plus two
 * validation delegates. Most enums give explicit int values, so their order in the file does not
 * set the numbers.
 */
using System;

namespace PelteMex.Prediction
{
    public enum KeyboardLanguageEnum : int
    {
        English = 0,
        German = 1,
        French = 2,
        Spanish = 3,

        // Neutral entry, for partial classes.
        Unknown = 4
    };

    /// <summary>
    /// The layouts line up with KeyboardLanguageEnum: a language value plus 1 gives its Qwerty
    /// layout and plus 5 its Simple one. For example, German 1 gives QwertyGerman 2 and
    /// SimpleGerman 6.
    /// </summary>
    public enum KeyboardTypeEnum : int
    {
        Unknown = 0,

        Qwerty = 1,
        QwertyGerman = 2,
        QwertyFrench = 3,
        QwertySpanish = 4,

        Simple = 5,
        SimpleGerman = 6,
        SimpleFrench = 7,
        SimpleSpanish = 8,
    };

    public enum KeypressTypeEnum : int
    {
        Unknown = 0,
        Unshifted = 1,
        Shifted = 2,
        Lowercase = 3,
        Uppercase = 4,
        LowercaseDouble = 5,
        UppercaseDouble = 6,
        LowercaseTriple = 7,
        UppercaseTriple = 8
    };

    public enum TaggerBiasType : int
	{
		None = 0,
		PWGLinear = 1,
		PWGLazyLinear = 2,
		PWGTrilevel = 3,
		PWGLazyTrilevel = 4,
		Dummy = 5
	};

	public enum TaggerFactorType : int
	{
		None = 0,
		Gate = 1,
		Multiply = 2
	};

    // Prediction sorting method
    public enum BestSortEnum : int
    {
        /// <summary>
        /// Each order is odd and its reverse is the next even number: Probability 1 and
        /// ProbabilityReversed 2, up to WordCount 9 and WordCountReversed 10.
        /// </summary>
        None = 0,
        Probability = 1,
        ProbabilityReversed = 2,
        Alphabetic = 3,
        AlphabeticReversed = 4,
        ID = 5,
        IDReversed = 6,
        Length = 7,
        LengthReversed = 8,
        WordCount = 9,
        WordCountReversed = 10
    }; 
    
    public  enum ModelSourceEnum : int
	{
		Unknown = 0,
		Lexicon = 1,
		File = 2
	}

	public  enum ModelTypeEnum
	{
		Unknown = 0,
		Unigram = 1,
		NGram = 2,
		KGram = 3,
		CGram = 4,
		Recency = 5,
		Trigger = 6,
		Any = 7,
	}

	public  enum ModelElementEnum
	{
		None = 0,
		Character = 1,
		Word = 2,
		Class = 3,
		Sense = 4
	}

	public  enum ModelPurposeEnum
	{
		Unknown = 0
	}

	public enum ModelDropEnum
	{
		None = 0,
		Some = 1
	}

	public  enum MarkerEnum
	{
		Null = 0,
		Terminator = 1,
		Separator = 2,
		Punctuation = 3,
		Genitive = 4,
		Integer = 5,
		Decimal = 6,
		Composite = 7,
		UnknownProper = 8,
		Nonword = 9,
		Newline = 10,
		Opener = 11,
		Closer = 12,
		UnknownWord = 13,
		Limit = 14,
		Word = 15
	}
    
    /// <summary>
    /// Implicit values from Normal at 0. They must stay in this order because IPelteMexPredictBoss
    /// passes capital types as plain ints.
    /// </summary>
    public enum CapitalTypeEnum
    {
        Normal,
        Proper,
        Dual,
        Acronym,
        Custom,
        Marker,
        Unknown
    }

    public enum CapHandlingEnum
    {
        OmitMismatch,
        DemoteMismatch,
        IgnoreMismatch
    }

    /// <summary>
    /// Unknown is 0 here but 6 in CapitalTypeEnum, and Proper is 2 here but 1 there.
    /// </summary>
    public enum CapitalStatusEnum
    {
        Unknown,
        Normal,
        Proper,
        Any
    }
    
    #region --- DELEGATES ---
    
    /// <summary>
    /// Returns a bool and may change biasFactor through ref, so the caller sees any new value after
    /// the call.
    /// </summary>
    public delegate bool ComplexValidationDelegate(LexItem item, ref double biasFactor);
    public delegate bool SimpleValidationDelegate(string word);
    #endregion
}
