using System;

namespace PelteMex.Prediction
{
   /// <summary>
   /// Lexicon entry that splits its total hit count by how the word was capitalised, so the most
   /// likely capitalisation can be chosen.
   /// </summary>
   public class ExtendedLexItem : LexItem
   {
      public int
         NormalHitCount 
            { get; set; }

      public int
         ProperHitCount 
            { get; set; }

      public int
         AcronymHitCount 
            { get; set; }

      public int
         CustomHitCount 
            { get; set; }

      public int
         UnknownHitCount
            { 
               get {
                  // Computed from the total: hits not assigned to any category. The setter
                  // discards the value.
                  return (HitCount - NormalHitCount - ProperHitCount - AcronymHitCount - CustomHitCount);
               }
               set {}
            }

      // ********************************************************************
      public ExtendedLexItem (string text, int hitCount) :
         base(text, hitCount)
      {
      }

      // ********************************************************************
      public void UpdateComponentCounts (string lowerWord, string word, MarkerEnum lastMarker)
      {
         // lowerWord is expected to be the lowercase form of word. An exact match counts as normal
         // use.
         if (String.CompareOrdinal(lowerWord, word) == 0) {
            NormalHitCount++;
            return;
         }

         // A word matching the first custom spelling recorded is counted as custom before the
         // other tests run.
         if (CustomText != null && String.CompareOrdinal(word, CustomText) == 0) {
            CustomHitCount++;
            return;
         }

         // Matching first characters here means the first letter is not a letter with case, since
         // lowerWord is lowercase.
         if (lowerWord[0] == word[0]) {
            // Uppercase first letter
            if (word.Length == 1) {
               NormalHitCount++;  // Uppercase first letter and this is a "word" containing a single letter
               return;
            }

            // Compares from index 1 onward; a count of 500 reaches past the end of any word and so
            // compares the whole remainder.
            if (String.CompareOrdinal(lowerWord, 1, word, 1, 500) != 0) {
               // Only the first letter is capitalized, but the remainder is jacked up - This is a custom capitalization
               CustomHitCount++;
               // Only the first custom spelling seen is kept; later variants are counted but not
               // stored.
               if (CustomText == null) {
                  CustomText = word;
               }
            }
            else {
               NormalHitCount++;  // Uppercase first letter and remainder of the letters are the same as the original - simple uppercase
            }

            return;
         }

         // first letter is uppercase
         if (lowerWord.Length > 1 && String.CompareOrdinal(lowerWord.ToUpper(), word) == 0) {
            AcronymHitCount++;    // First letter uppercase and the rest of the word is the letters capitalized - this is an acronym
            return;
         }

         // A capitalised word right after a terminator may only be capitalised for the start of a
         // sentence, so it adds to no category and is left in UnknownHitCount.
         if (lastMarker != MarkerEnum.Terminator) {
            // Simple Proper (First letter uppercase): there is a previous, non-terminating, token
            if (word.Length == 1) {
               ProperHitCount++;  // Proper and this is a "word" containing a single letter
               return;
            }

            if (String.CompareOrdinal(lowerWord, 1, word, 1, 500) == 0) {
               // Only the first letter is capitalized, and the remainder is the same as the original word - strict capitalize only the first letter
               ProperHitCount++;
            }
            else {
               // Only the first letter is capitalized, but the remainder is jacked up - This is a custom capitalization
               CustomHitCount++;
               if (CustomText == null) {
                  CustomText = word;
               }

            }

            return;
         }
      }

      // ********************************************************************
      public CapitalTypeEnum GetLikelyCapitalType()
      {
         // When only one category has hits, that category wins outright.
         if (NormalHitCount > 0 && ProperHitCount == 0 && AcronymHitCount == 0 && CustomHitCount == 0) {
            return (CapitalTypeEnum.Normal);
         }

         if (NormalHitCount == 0 && ProperHitCount > 0 && AcronymHitCount == 0 && CustomHitCount == 0) {
            return (CapitalTypeEnum.Proper);
         }

         if (NormalHitCount == 0 && ProperHitCount == 0 && AcronymHitCount > 0 && CustomHitCount == 0) {
            return (CapitalTypeEnum.Acronym);
         }

         if (NormalHitCount == 0 && ProperHitCount == 0 && AcronymHitCount == 0 && CustomHitCount > 0) {
            return (CapitalTypeEnum.Custom);
         }

         // With no classified hits at all, normal lowercase is the default.
         if (NormalHitCount == 0 && ProperHitCount == 0 && AcronymHitCount == 0 && CustomHitCount == 0) {
            return (CapitalTypeEnum.Normal);
         }

         int totalHits = NormalHitCount + ProperHitCount + AcronymHitCount + CustomHitCount;
         double normalPercentage = NormalHitCount / (double)totalHits;
         double properPercentage = ProperHitCount / (double)totalHits;
         double acronymPercentage = AcronymHitCount / (double)totalHits;
         double customPercentage = CustomHitCount / (double)totalHits;

         // If there are only a few cases, and they're not custom, just make it a dual
         if (AcronymHitCount == 0 && CustomHitCount == 0) {
            // Fewer than 4 hits split between normal and proper is too little evidence, so the
            // word is treated as taking either form.
            if (ProperHitCount + NormalHitCount < 4) {
               return (CapitalTypeEnum.Dual);
            }

            // 4 hits or more and we can make some assumptions
            if (properPercentage >= 0.8) {
               return (CapitalTypeEnum.Proper);
            }
            else if (properPercentage <= 0.2) {
               return (CapitalTypeEnum.Normal);
            }

            return (CapitalTypeEnum.Dual);
         }

         // Here we apparently have mixed cases

         if (normalPercentage > 0.75) {
            return (CapitalTypeEnum.Normal);
         }
         else if (properPercentage > 0.75) {
            return (CapitalTypeEnum.Proper);
         }
         else if (acronymPercentage > 0.75) {
            return (CapitalTypeEnum.Acronym);
         }
         else if (customPercentage > 0.50) {
            return (CapitalTypeEnum.Custom);
         }
         else if (properPercentage >= 0.8) {
            return (CapitalTypeEnum.Proper);
         }
         else if (properPercentage <= 0.2) {
            return (CapitalTypeEnum.Normal);
         }
         else if (properPercentage >= .25 && normalPercentage >= .25) {
            return (CapitalTypeEnum.Dual);
         }
         else {
            return (CapitalTypeEnum.Normal);     // should never get here, but just to be safe.
         }
      }
   }
}
