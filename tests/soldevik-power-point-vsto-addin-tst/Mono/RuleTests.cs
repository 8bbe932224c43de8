/*
 * Checks the character count and the word rules of PronunciationHelper, and that Version compares
 * its parts as numbers.
 */
using System.Collections.Generic;
using Xunit;

namespace Soldevik.Tests
{
    public class RuleTests
    {
        [Fact]
        public void OnlyNonBlankPhrasesCountTowardTheCharacterLimit()
        {
            var phrases = new List<PhraseProperty>
            {
                new PhraseProperty { Text = "Hello world" },
                new PhraseProperty { Text = "   " },
                new PhraseProperty { Text = "[pause weak]", IsPause = true },
                new PhraseProperty { Text = "GIF", Alt = "jif", SayAs = true }
            };
            // Worked: "Hello world" counts 11, the blank phrase 0, the pause its 12 characters
            // "[pause weak]", and "GIF" with alternate "jif" 3 (both are three letters long).
            Assert.Equal(11 + 12 + 3, PronunciationHelper.GetCharacterCount(phrases));
        }

        [Fact]
        public void APronunciationWordHasLettersAndDigitsOnly()
        {
            Assert.True(PronunciationHelper.IsSelectionProperWord("Soldevik2"));
            // Digits are accepted in a word, but an apostrophe is not.
            Assert.False(PronunciationHelper.IsSelectionProperWord("don't"));
            Assert.True(PronunciationHelper.CheckIfWordContainsSpaceInBetween("sol devik"));
            // A space inside the word is detected, while a leading space alone is not.
            Assert.False(PronunciationHelper.CheckIfWordContainsSpaceInBetween(" soldevik"));
        }

        [Fact]
        public void VersionsCompareNumberByNumber()
        {
            Assert.True(new Version("1.10.0.0").CompareTo(new Version("1.9.9.9")) > 0);
            Assert.True(new Version("1.0.0.0").CompareTo(new Version("1.0.0.1")) < 0);
            Assert.Equal(0, new Version("2.1.0.3").CompareTo(new Version("2.1.0.3")));
        }
    }
}
