/*
 * COM-visible prediction interface with a fixed Guid. It is set up from a path and can request or
 * refill a prediction array for a context. It also manages excluded, user and global words,
 * toggles recency and context, and gets or sets the user lexicon path. Capital types cross it as
 * plain ints taken from CapitalTypeEnum.
 */
using System;
using System.Runtime.InteropServices;

namespace PelteMex.Prediction
{
    /// <summary>
    /// Interface to the the prediction object.
    /// </summary>
    [ComVisible(true), Guid("DC796F71-4828-45b4-B6DB-3B2EFF9CFB0F")]
    public partial interface IPelteMexPredictBoss
    {
        /// <summary>
        /// COM clients bind by the Guid and these DispIds, so numbers 1 to 17 must stay with their
        /// members; a new member needs an unused number.
        /// </summary>
        [DispId(1)]
        void InitializeBasicPrediction(String path);

        [DispId(2)]
        String[] GetPredictionArray(String context);

        [DispId(3)]
        String[] RefillPredictionArray();

        [DispId(4)]
        void RemoveExcludedWords();

        [DispId(5)]
        void AddExcludedWords(String[] excludedWords);

        [DispId(6)]
        void EnableRecency(bool enableRecency);

		[DispId(7)]
		void EnableContext(bool enableContext);

		[DispId(8)]
		bool AddUserWord(String word, int hitCount, int capitalType);

		[DispId(9)]
		void DeleteUserWord(String word);

		[DispId(10)]
		void AdjustUserWordFrequency(String word, int hitCount);

		[DispId(11)]
		void DeleteGlobalWord(String word);

		[DispId(12)]
		int GetUserWordFrequency(String word);

		[DispId(13)]
		int GetUserWordCapitalType(String word);

		[DispId(14)]
		bool AddUserWordWithoutSaving(String word, int hitCount, int capitalType);

		[DispId(15)]
		void SaveUserWords();

		[DispId(16)]
		String UserLexiconPath { get; set; }

		[DispId(17)]
		void DeleteGlobalWords(String[] words);
    }
}
