/*
 * Tests that the add-in's per-presentation context builds blocks and sub-blocks with generated
 * ids, lists and maps them in project order, and parses slide tags and control names back into
 * ids. A second test checks that a session reads and writes workspace and project ids in a
 * presentation's custom document properties. The Context helper clears the shared static context
 * registry, registers a fresh Globals for one presentation and returns it. Before any ids are
 * made, the id generator's static fields are reset through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace Soldevik.Tests
{
    public class ContextTests
    {
        /// <summary>
        /// A presentation's context as the add-in holds it, with the user's voices loaded.
        /// </summary>
        private static Globals Context(Presentation presentation)
        {
            // Clears contexts registered by earlier tests, which share this static registry, so
            // lookups find only the one added below.
            CurrentContext.Context.Clear();
            // CreateBlock is expected to give each new block the first voice of the first group,
            // as the VoiceId assertion below checks.
            var voice = new Voice { VoiceId = "v-emma", VoiceName = "Emma", Language = "English", VoiceStyles = new List<string> { "Normal" } };
            var globals = new Globals
            {
                ThisPresentation = presentation,
                Project = new ProjectV2 { ProjectId = "prj1", Blocks = new List<BlockV2>() },
                UserVoices = new SimpleUserVoiceResponse { VoiceGroups = new List<VoiceGroup> { new VoiceGroup { Voices = new List<Voice> { voice } } } }
            };
            // The window's UI dispatcher, the test-only one that runs a callback at once.
            var dispatcher = typeof(Globals).GetProperty("Dispatcher");
            // CreateInstance builds whatever type the property declares, so the test never has to
            // name that type.
            dispatcher.SetValue(globals, System.Activator.CreateInstance(dispatcher.PropertyType));
            CurrentContext.Add(presentation, globals);
            return globals;
        }

        [Fact]
        public void NewBlocksUseTheFirstVoiceAndTheMapsFollowTheProjectOrder()
        {
            // As at startup: the generator has made no id yet.
            typeof(NumberGenerator).GetField("counter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            typeof(NumberGenerator).GetField("minTimestamp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0L);
            var globals = Context(Host.NewPresentation("one", "two"));
            foreach (Slide slide in globals.ThisPresentation.Slides)
            {
                var block = CommonCode.CreateBlock(CommonCode.GetBlockID());
                block.SubBlocks.Add(CommonCode.CreateSubBlock(CommonCode.GetSubBlockId(), new List<PhraseProperty> { new PhraseProperty { Text = "notes" } }));
                globals.Project.Blocks.Add(block);
                // The tag pairs the slide's ID with its block's id, and ExtractSlideTags below
                // reads both back.
                slide.Tags.Add("blockId", CommonCode.CreateSlideIdTag(slide.SlideID, block.BlockId));
            }

            var ids = CommonCode.GetListOfBlockIds();
            Assert.Equal(2, ids.Distinct().Count());
            // The control name below joins its parts with underscores, so an id holding one could
            // not be split back apart.
            Assert.All(ids, id => Assert.True(id.StartsWith("BLK") && !id.Contains("_")));
            Assert.Equal("v-emma", globals.Project.Blocks[0].Voice.VoiceId);
            Assert.True(globals.Project.Blocks[0].SubBlocks[0].NeedsRendering);

            var map = CommonCode.GetAllBlockIdSubBlockIdsMap();
            // Keys come back in the order the blocks were added to the project, matching the id
            // list.
            Assert.Equal(ids, map.Keys.ToList());
            var second = globals.Project.Blocks[1];
            Assert.Equal(second.SubBlocks[0].SubBlockId, CommonCode.GetBlockIdSubBlockIdsMap(second.BlockId)[second.BlockId].Single());
            // An unknown block id yields an empty map rather than an error.
            Assert.Empty(CommonCode.GetBlockIdSubBlockIdsMap("BLKnone"));
            // Timestamp and counter alone keep every id apart, before the random letters.
            Assert.Equal(4, map.SelectMany(entry => entry.Value.Prepend(entry.Key)).Select(id => id.Substring(3, 15)).Distinct().Count());

            // In this host the second slide carries ID 257.
            var tag = globals.ThisPresentation.Slides.FindBySlideID(257).Tags["blockId"];
            Assert.Equal(("257", second.BlockId), CommonCode.ExtractSlideTags(tag));
            var name = $"SBL_257_{second.BlockId}_{second.SubBlocks[0].SubBlockId}";
            Assert.Equal(("257", second.BlockId, second.SubBlocks[0].SubBlockId), CommonCode.ExtractSubBlockControlIds(name));

            // A presentation the add-in holds no context for gets none.
            melvebex.Globals.ThisAddIn.Application.Presentations.Add();
            // The newly added presentation is now the active one, and Get returns null for it.
            Assert.Null(CurrentContext.Get());
        }

        [Fact]
        public void ASessionReadsAndWritesTheIdsOfTheActivePresentation()
        {
            var first = Host.NewPresentation();
            new CustomDocumentProps(first).UpdateId("SOLDEVIK_WORKSPACE_ID", "ws-first");
            var session = new SessionManager();
            // The session takes its ids from the active presentation's properties, and a property
            // never written reads as an empty string.
            Assert.Equal("ws-first", session.WorkspaceId);
            Assert.Equal("", session.ProjectId);
            session.SetProjectId("prj-first");
            Assert.Equal("prj-first", new CustomDocumentProps(first).GetId("SOLDEVIK_PROJECT_ID"));

            var second = melvebex.Globals.ThisAddIn.Application.Presentations.Add();
            new CustomDocumentProps(second).UpdateId("SOLDEVIK_PROJECT_ID", "prj-second");
            var other = new SessionManager();
            Assert.Equal("prj-second", other.ProjectId);
            Assert.Equal("", other.WorkspaceId);

            // The first session still acts on the presentation it was created for, even though the
            // second is now active.
            session.DeleteProjectId();
            Assert.Equal("", new CustomDocumentProps(first).GetId("SOLDEVIK_PROJECT_ID"));
            Assert.Equal("prj-second", new CustomDocumentProps(second).GetId("SOLDEVIK_PROJECT_ID"));
        }
    }
}
