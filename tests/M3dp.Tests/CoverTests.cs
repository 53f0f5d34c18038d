/*
 * Drives the viewer through the sample's cover screen: chapter thumbnails, the start button,
 * swipes, the scrolling chapter strip, and the prompt that offers to restore the last session.
 * Each test starts its own viewer, mostly over a fresh data folder. DataWithHistory runs a whole
 * first session into such a folder and returns it. Later tests start a second session over that
 * folder, so the settings.xml left behind decides what the restore prompt's Yes and No buttons do.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The cover, its chapter carousel, and restoring the last session (MarketUtil sample).
public class CoverTests
{

	// A first session that reads chapter 2 up to its second page, then quits.
	static string DataWithHistory()
	{
		string data = Viewer.NewDataFolder();
		Viewer.Start(null, data);
		// Answers the restore prompt with No, so this first session starts from the cover.
		Viewer.DismissRestore();
		// The thumbnail opens chapter 2 at frame 20, and the next button then moves to frame 21;
		// these two moves are what the saved history records.
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter2_thumb"));
		Viewer.Click(Viewer.Find(c => c.Style == "search-next-button"));
		return data;
	}

	[Fact]
	public void ThumbnailOpensItsChapterFirstPage()
	{
		MyController controller = Viewer.Start();

		Viewer.Click(Viewer.Find(c => c.Texture == "chapter2_thumb"));

		Assert.Equal(20, Viewer.FrameId(controller));
		Assert.True(Viewer.Shows("Coolant"));
		// The cover background being gone confirms the cover was left, not just drawn over.
		Assert.Null(Viewer.Find(c => c.Texture == "cover_background"));
	}

	[Fact]
	public void StartButtonOpensTheFirstChapter()
	{
		MyController controller = Viewer.Start();

		// The start button is picked out by its kind together with its style.
		Viewer.Click(Viewer.Find(c => c.Kind == "Button" && c.Style == "empty-style"));

		Assert.Equal(10, Viewer.FrameId(controller));
		Assert.True(Viewer.Shows("Diesel engine"));
	}

	[Fact]
	public void SwipeLeftOverTheCoverOpensTheFirstChapter()
	{
		MyController controller = Viewer.Start();
		// Coordinates come from coverTopRect, so both swipes stay over the cover's top area
		// whatever the screen size.
		Rect top = controller.model.display.coverTopRect;

		// A left-to-right swipe must leave the viewer on the cover, frame 1; only the opposite
		// swipe that follows opens chapter 1 at frame 10.
		Viewer.Drag(top.width * 0.3f, top.height / 2, top.width * 0.7f, top.height / 2);
		Assert.Equal(1, Viewer.FrameId(controller));
		Viewer.Drag(top.width * 0.7f, top.height / 2, top.width * 0.3f, top.height / 2);

		Assert.Equal(10, Viewer.FrameId(controller));
		Assert.True(Viewer.Shows("Diesel engine"));
	}

	[Fact]
	public void DraggingTheChapterStripReachesTheChaptersPastItsWidth()
	{
		// Builds a manual with ten chapter items, more than the strip shows at once. Cover item i
		// gets id i + 1 and links to page frame 100 + i, and only the tenth uses chapter2_thumb,
		// so that texture marks the last item. For example, i = 10 gives cover frame 11 showing
		// chapter2_thumb and linked to frame 110.
		string root = Viewer.NewDataFolder(), covers = "", frames = "";
		for (int i = 1; i <= 10; i++) {
			covers += string.Format("<frame id=\"{0}\" pageId=\"{1}\" chapterId=\"{1}\" type=\"CoverItem\"><dataImages><image lang=\"eng\" resource=\"{2}\" position=\"0\"/></dataImages>"
				+ "<connections><connection frame_id=\"{3}\"/></connections></frame>", i + 1, i, i == 10 ? "chapter2_thumb" : "chapter1_thumb", 100 + i);
			frames += string.Format("<frame id=\"{0}\" pageId=\"{1}\" chapterId=\"{1}\" type=\"Normal\"><titles><title lang=\"eng\">Chapter {1}</title></titles></frame>", 100 + i, i);
		}
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), "<m3dp type=\"MarketUtil\"><lang>eng</lang><defaultLanguage>eng</defaultLanguage><cover><frame id=\"1\" type=\"MainCover\"/>"
			+ covers + "</cover><frames>" + frames + "</frames></m3dp>");
		MyController controller = Viewer.Start(root);
		Viewer.DismissRestore();
		Rect strip = controller.model.display.coverRect;
		// The last item starts past the strip's width, so it is not drawn yet.
		Assert.Null(Viewer.Find(c => c.Texture == "chapter2_thumb"));

		// The drag runs from near the right edge to near the left, and ends 30 px above the strip,
		// so scrolling must keep working once the pointer leaves the strip.
		Viewer.Drag(strip.xMax - 50, strip.center.y, strip.x + 100, strip.y - 30);
		ScreenRecord.Control last = Viewer.Find(c => c.Texture == "chapter2_thumb");
		// The scrolled-in thumbnail must lie within the strip, not past its right edge.
		Assert.True(last.Rect.xMax <= strip.xMax);
		Viewer.Click(last);

		// 110 = 100 + 10, the page linked from the tenth cover item.
		Assert.Equal(110, Viewer.FrameId(controller));
	}

	[Fact]
	public void MovingThroughPagesWritesTheHistory()
	{
		string data = DataWithHistory();

		string settings = File.ReadAllText(Path.Combine(data, "settings.xml"));
		Assert.Contains("<str key=\"history\">", settings);
		// The history value holds the frames of the first session in visiting order: cover 1,
		// chapter page 20, then its next page 21.
		Assert.Contains("<value>1:20:21</value>", settings);
	}

	[Fact]
	public void YesRestoresTheFrameSavedLast()
	{
		MyController controller = Viewer.Start(null, DataWithHistory());
		Assert.True(Viewer.Shows("Restore previous session ?"));

		Viewer.Click(Viewer.Button("Yes"));

		// Yes jumps to 21, the last frame saved, rather than to the chapter's first page.
		Assert.Equal(21, Viewer.FrameId(controller));
		Assert.True(Viewer.Shows("Oil filter"));
	}

	[Fact]
	public void NoStaysOnTheCoverAndLaterAlertsDoNotRestore()
	{
		MyController controller = Viewer.Start(null, DataWithHistory());

		Viewer.DismissRestore();
		Assert.Equal(1, Viewer.FrameId(controller));
		Assert.NotNull(Viewer.Find(c => c.Texture == "cover_background"));

		// An unrelated alert is opened and answered after No, to check that its button no longer
		// triggers a restore; one frame lets the alert draw before its button is searched.
		controller.model.alert.display("Another alert", false, "Ok", null);
		Player.Frames(1);
		Viewer.Click(Viewer.Button("Ok"));

		Assert.Equal(1, Viewer.FrameId(controller));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void YesWithoutASavedHistoryStaysOnTheCover(bool settingsWithoutHistory)
	{
		string data = Viewer.NewDataFolder();
		// Covers two cases: no settings file at all, and a settings file with other keys but no
		// history entry.
		if (settingsWithoutHistory) {
			File.WriteAllText(Path.Combine(data, "settings.xml"),
				"<?xml version=\"1.0\"?><Settings><String><str key=\"other\"><value>x</value></str></String><Float><f key=\"scene.zoom_sensibility\"><value>33</value></f></Float></Settings>");
		}
		MyController controller = Viewer.Start(null, data);
		// Console output is captured around the click so that logged errors, not just thrown ones,
		// fail the test. The previous writer is put back in finally, so later tests write to the
		// real console even if the click throws.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			Viewer.Click(Viewer.Button("Yes"));
		}
		finally {
			Console.SetOut(console);
		}

		Assert.Equal(1, Viewer.FrameId(controller));
		Assert.NotNull(Viewer.Find(c => c.Texture == "cover_background"));
		Assert.DoesNotContain("Exception", output.ToString());
		Assert.DoesNotContain("Error", output.ToString());
	}
}
