/*
 * Picks the placeholder prompt for a text box in the language of the chosen voice, using the
 * default English prompt for any language not in the table.
 */
using System.Collections.Generic;

namespace Soldevik
{
    internal class LanguagePlaceholderText
    {
        /// <summary>
        /// Chinese and Portuguese keys carry their accent after " - ", matching the combined key
        /// built below; all other keys are plain language names.
        /// </summary>
        private static Dictionary<string, string> PlaceholderText = new Dictionary<string, string>
        {
            { "English", "Enter your text here" },
            { "French", "Saisissez votre texte ici" },
            { "German", "Geben Sie hier Ihren Text ein" },
            { "Spanish", "Escriba aquí su texto" },
            { "Italian", "Inserite il vostro testo qui" },
            { "Portuguese - Brazil", "Digite seu texto aqui" },
            { "Portuguese - Portugal", "Introduza o seu texto aqui" },
            { "Arabic", "أدخل النص هنا" },
            { "Chinese - Simplified", "在此输入你的文字" },
            { "Chinese - Cantonese", "在此處輸入您的文本" },
            { "Chinese - Taiwanese", "在此處輸入您的文字" },
            { "Russian", "Введите свой текст здесь" },
            { "Dutch", "Voer hier uw tekst in" },
            { "Japanese", "ここにテキストを入力" },
            { "Hindi", "आपके शब्द यहां दर्ज करें" },
            { "Indonesian", "Masukkan teks Anda di sini" },
            { "Korean", "여기에 텍스트를 입력하세요." },
            { "Romanian", "Introduceți textul dvs. aici" },
            { "Norwegian", "Skriv inn teksten din her" },
            { "Turkish", "Metninizi buraya girin" },
            { "Danish", "Indtast din tekst her" },
            { "Tamil", "உங்கள் உரையை இங்கே உள்ளிடவும்" },
            { "Finnish", "Kirjoita tekstisi tähän" },
            { "Default", "Enter your text here" },
        };

        /// <summary>
        /// For example, ("Portuguese", "Brazil") looks up "Portuguese - Brazil"; ("Chinese", "")
        /// looks up "Chinese", finds nothing and returns the default prompt.
        /// </summary>
        public static string GetPlaceholderText(string language, string accent)
        {
            var combinedLanguage = GetLanguageKey(language, accent);
            return PlaceholderText.ContainsKey(combinedLanguage) ? PlaceholderText[combinedLanguage] : PlaceholderText["Default"];
        }

        /// <summary>
        /// Only Chinese and Portuguese combine language and accent, as only they have
        /// accent-specific entries; any other language drops its accent, so ("English", "US") maps
        /// to "English". A null language yields a null key, which makes ContainsKey throw.
        /// </summary>
        private static string GetLanguageKey(string language, string accent)
        {
            if (language == "Chinese")
                return CommonCode.ConcatenateLanguageAndAccent(language, accent);
            else if (language == "Portuguese")
                return CommonCode.ConcatenateLanguageAndAccent(language, accent);
            else
                return language;
        }
    }

}
