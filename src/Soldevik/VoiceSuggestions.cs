/*
 * Gives two fallback language suggestions for a given language, each taken from its own fixed
 * table, using the "Default" row when the language is not listed.
 */
using System.Collections.Generic;

namespace Soldevik
{
    class VoiceSuggestions
    {
        /// <summary>
        /// Keys are language display names. Both tables have the same ten keys, "Default" included,
        /// and GetSuggestion1 and GetSuggestion2 rely on that row when a key is missing.
        /// </summary>
        public static Dictionary<string, string> Suggestion1 = new Dictionary<string, string>()
        {
            { "English - US & Canada", "English - UK" },
            { "English - UK", "English - US & Canada" },
            { "German", "English - US & Canada" },
            { "English - Australia", "English - US & Canada" },
            { "Portuguese - Brazil", "Portuguese - Portugal" },
            { "French - France", "English - US & Canada" },
            { "Spanish - Spain", "Spanish - Mexico" },
            { "Spanish - Mexico", "Spanish - Spain" },
            { "English - India", "English - US & Canada" },
            { "Default" , "English - US & Canada" }
        };
        public static Dictionary<string, string> Suggestion2 = new Dictionary<string, string>()
        {
            { "English - US & Canada", "English - Australia" },
            { "English - UK", "English - Australia" },
            { "German", "English - UK" },
            { "English - Australia", "English - UK" },
            { "Portuguese - Brazil", "English - US & Canada" },
            { "French - France", "English - UK" },
            { "Spanish - Spain", "English - US & Canada" },
            { "Spanish - Mexico", "English - US & Canada" },
            { "English - India", "Hindi" },
            { "Default" , "English - UK" }
        };

        /// <summary>
        /// Lookup is exact and case-sensitive: "Hindi" and "english - uk" are not keys, so both
        /// return "English - US &amp; Canada". A null argument makes ContainsKey throw.
        /// </summary>
        public static string GetSuggestion1(string voice)
        {
            if (Suggestion1.ContainsKey(voice))
            {
                return Suggestion1[voice];
            }
            else
            {
                return Suggestion1["Default"];
            }
        }
        /// <summary>
        /// Same fallback rule as GetSuggestion1, applied to the second table, whose Default is
        /// "English - UK".
        /// </summary>
        public static string GetSuggestion2(string voice)
        {
            if(Suggestion2.ContainsKey(voice))
            {
                return Suggestion2[voice];
            }
            else
            {
                return Suggestion2["Default"];
            }
        }
    }
}
