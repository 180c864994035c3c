// Stands for DuoVia.FuzzyStrings' DiceCoefficient. A working replacement written from the game's
// calls and the definition of the Dice coefficient over character bigrams.
using System.Collections.Generic;

namespace DuoVia.FuzzyStrings {
    public static class DiceCoefficientExtensions {
        /// <summary>
        /// 2 * common bigrams / (bigrams of input + bigrams of comparedTo), the bigrams counted
        /// with repeats and case-sensitively: 1 for equal strings, 0 when nothing is shared (or when
        /// neither string has two characters).
        /// For example "cheswik" and "cheswick" share 5 of 6 and 7 bigrams: 10 / 13.
        /// </summary>
        public static double DiceCoefficient(this string input, string comparedTo) {
            var inputCounts = new Dictionary<string, int>();
            int inputTotal = 0;
            for (int i = 0; i + 1 < input.Length; i++) {
                string bigram = input.Substring(i, 2);
                inputCounts.TryGetValue(bigram, out int count);
                inputCounts[bigram] = count + 1;
                inputTotal++;
            }

            int comparedTotal = 0;
            int common = 0;
            for (int i = 0; i + 1 < comparedTo.Length; i++) {
                string bigram = comparedTo.Substring(i, 2);
                comparedTotal++;
                if (inputCounts.TryGetValue(bigram, out int count) && count > 0) {
                    inputCounts[bigram] = count - 1;
                    common++;
                }
            }

            if (inputTotal + comparedTotal == 0) {
                return 0;
            }
            return 2.0 * common / (inputTotal + comparedTotal);
        }
    }
}
