/*
 * Checks CustomDocumentProps on a fresh presentation from Host. GetId gives "" for an absent key,
 * a second UpdateId overwrites the first, and DeleteId removes the property.
 */
using Xunit;

namespace Soldevik.Tests
{
    public class CustomDocumentPropsTests
    {
        [Fact]
        public void UpdateReplacesTheIdAndDeleteRemovesIt()
        {
            var props = new CustomDocumentProps(Host.NewPresentation());
            Assert.Equal("", props.GetId("SOLDEVIK_PROJECT_ID"));

            props.UpdateId("SOLDEVIK_PROJECT_ID", "P1");
            props.UpdateId("SOLDEVIK_PROJECT_ID", "P2");
            Assert.Equal("P2", props.GetId("SOLDEVIK_PROJECT_ID"));

            props.DeleteId("SOLDEVIK_PROJECT_ID");
            Assert.Equal("", props.GetId("SOLDEVIK_PROJECT_ID"));
        }

        [Fact]
        public void AnEmptyValueIsRemovedWhenRead()
        {
            var presentation = Host.NewPresentation();
            var props = new CustomDocumentProps(presentation);
            props.UpdateId("SOLDEVIK_WORKSPACE_ID", "");

            Assert.Equal("", props.GetId("SOLDEVIK_WORKSPACE_ID"));
            // An id stored as "" is deleted on read, so the property collection ends up empty, not
            // holding an empty value.
            Assert.Empty(presentation.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties);
        }
    }
}
