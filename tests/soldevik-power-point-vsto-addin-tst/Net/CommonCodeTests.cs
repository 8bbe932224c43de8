/*
 * FeatureFlagTests give SetFeatureFlags a workspace and a server Date header and read the flags it
 * sets on Globals. A trial runs only while the workspace is disabled and the server time is before
 * the trial's end, and a missing header ends it. SlideAudioTests add audio to a slide found by its
 * id, where a second add for the same sub-block replaces that sub-block's shape. UnlinkSlideData
 * then clears the slide and shape tags.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace Soldevik.Tests
{
    public class FeatureFlagTests
    {
        private static PptWorkspace Workspace(bool enabled, DateTime trialEnd, string plan = "Pro Monthly")
        {
            // The trial end is taken as UTC and sent as Unix milliseconds, as the service field
            // holds it.
            return new PptWorkspace
            {
                Data = new WorkspaceWithoutMembersDetails
                {
                    Enabled = enabled,
                    PricingPlanDisplayName = plan,
                    TrialEndingAtMillis = new DateTimeOffset(trialEnd, TimeSpan.Zero).ToUnixTimeMilliseconds()
                }
            };
        }

        [Fact]
        public void AnEnabledWorkspaceHasNoTrial()
        {
            var globals = new Globals();
            CommonCode.SetFeatureFlags(globals, Workspace(true, new DateTime(2030, 1, 1), "Enterprise Yearly"), "Mon, 14 Dec 2026 10:00:00 GMT");
            Assert.True(globals.PowerPointEnabled);
            // The enterprise flag follows the plan name "Enterprise Yearly"; the default "Pro
            // Monthly" gives false further down.
            Assert.True(globals.EnterpriseWorkspace);
            // An enabled workspace shows no trial, even with a trial end still in the future.
            Assert.False(globals.IsFreeTrialOngoing);
        }

        [Fact]
        public void ADisabledWorkspaceIsInTrialUntilTheServerClockPassesItsEnd()
        {
            var globals = new Globals();
            CommonCode.SetFeatureFlags(globals, Workspace(false, new DateTime(2026, 12, 20)), "Mon, 14 Dec 2026 10:00:00 GMT");
            Assert.False(globals.PowerPointEnabled);
            Assert.False(globals.EnterpriseWorkspace);
            Assert.True(globals.IsFreeTrialOngoing);
            // The end date 2026-12-20 is shown as "20 Dec 2026".
            Assert.Equal("20 Dec 2026", globals.TrailEndDate);

            // The same Globals is reused: an end before the server's date turns the flag off, so
            // an earlier true is overwritten, not kept.
            CommonCode.SetFeatureFlags(globals, Workspace(false, new DateTime(2026, 12, 1)), "Mon, 14 Dec 2026 10:00:00 GMT");
            Assert.False(globals.IsFreeTrialOngoing);
        }

        [Fact]
        public void WithoutADateHeaderTheTrialCountsAsOver()
        {
            var globals = new Globals();
            // With no Date header the trial counts as over, even with an end date in 2099.
            CommonCode.SetFeatureFlags(globals, Workspace(false, new DateTime(2099, 12, 1)), null);
            Assert.False(globals.IsFreeTrialOngoing);
        }
    }

    public class SlideAudioTests
    {
        [Fact]
        public void AddingAudioAgainReplacesTheSubBlocksShapeAndUnlinkRemovesTheTags()
        {
            var presentation = Host.NewPresentation("first notes", "second notes");
            var slide = presentation.Slides.FindBySlideID(257);
            // The block tag built here reads back as ("257", "BLK1") through ExtractSlideTags
            // further down.
            slide.Tags.Add("blockId", CommonCode.CreateSlideIdTag(257, "BLK1"));
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            CommonCode.AddAudioToSlide(file, "257", "SBL1");
            File.WriteAllBytes(file, new byte[] { 4, 5 });
            // The second add for SBL1, with the new bytes, replaces its shape, and SBL2 then adds
            // a second shape, so two media shapes remain.
            CommonCode.AddAudioToSlide(file, "257", "SBL1");
            CommonCode.AddAudioToSlide(file, "257", "SBL2");

            var media = slide.Shapes.Cast<Shape>().Where(s => s.MediaData != null).ToList();
            Assert.Equal(2, media.Count);
            Assert.Equal(new byte[] { 4, 5 }, media[0].MediaData);
            Assert.Equal("SBL1", media[0].Tags["SBL"]);
            // The added audio is set to play on entry to the slide.
            Assert.Equal(Microsoft.Office.Core.MsoTriState.msoTrue, media[0].AnimationSettings.PlaySettings.PlayOnEntry);
            Assert.Equal(("257", "BLK1"), CommonCode.ExtractSlideTags(slide.Tags["blockId"]));

            // UnlinkSlideData takes no arguments, yet it clears the blockId tag of this slide and
            // the SBL tag of every shape to "".
            CommonCode.UnlinkSlideData();
            Assert.Equal("", slide.Tags["blockId"]);
            Assert.All(slide.Shapes.Cast<Shape>(), s => Assert.Equal("", s.Tags["SBL"]));
        }
    }
}
