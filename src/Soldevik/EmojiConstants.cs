using System.Collections.Generic;

namespace Soldevik
{
    /// <summary>
    /// Maps voice style names to an emoji shown with them, falling back to the default entry for
    /// any unknown style.
    /// </summary>
    public static class EmojiConstants
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively, and several styles share one emoji, such
        /// as the three newscast variants.
        /// </summary>
        private static readonly Dictionary<string, string> EMOJI_CONSTANT = new Dictionary<string, string>
        {
            {"Angry", "😠"},
            {"Assistant", "👨‍💼"},
            {"Calm", "😌"},
            {"Casual", "✌"},
            {"Chat", "💬"},
            {"Cheerful", "😊"},
            {"Conversational", "😃"},
            {"Customer Service", "📞"},
            {"Disgruntled", "😒"},
            {"Documentary", "📽️"},
            {"Embarrassed", "😅"},
            {"Empathetic", "🤝"},
            {"Excited", "🤩"},
            {"Fearful", "😨"},
            {"Friendly", "🤗"},
            {"Furious", "😤"},
            {"Gentle", "☀️"},
            {"General", "🙂"},
            {"Generic", "⭐"},
            {"Hopeful", "🤞"},
            {"Inspirational", "💪"},
            {"Luxury", "👑"},
            {"Lyrical", "🎤"},
            {"Narration", "📜"},
            {"Narration-professional", "📜"},
            {"Newscast", "📺"},
            {"Newscast Casual", "📺"},
            {"Newscast Formal", "📺"},
            {"Poetry Reading", "✍️"},
            {"Promo", "📢"},
            {"Sad", "😔"},
            {"Star", "⭐"},
            {"Storytelling", "🎬"},
            {"Serious", "😐"},
            {"Shouting", "🗣️"},
            {"Terrified", "😨"},
            {"Unfriendly", "😏"},
            {"Whispering", "🤫"},
            {"default", "⭐"}
        };

        /// <summary>
        /// Returns the mapped emoji for a known style and the "default" entry otherwise, so an
        /// unknown style still gets a non-empty result. A null style makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetEmoji(string voiceStyle)
        {
            var emoji = string.Empty;
            bool isPresent = EMOJI_CONSTANT.TryGetValue(voiceStyle, out var emj);
            if (isPresent)
            {
                emoji = emj;
            }
            else
            {
                EMOJI_CONSTANT.TryGetValue("default", out emoji);
            }

            return emoji;
        }
    }
}
