/*
 * These tests cover reading text pages in the data column: layout, paging with buttons and swipes,
 * scrolling, font scaling and a custom manual with a Return frame. Start dismisses the restore
 * alert shown at start, and StartOnChapter2 then opens chapter 2 from its cover thumbnail. Body
 * lines are told apart from titles and buttons by having no style.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using HTMLEngine;
using UnityEngine;
using Xunit;

// Reading a page and paging through a chapter in the data column (MarketUtil sample).
public class ReadingTests
{
	static MyController Start(string resources = null)
	{
		MyController controller = Viewer.Start(resources);
		Viewer.DismissRestore();
		return controller;
	}

	// Starts on chapter 2, the text pages 20, 21 and 22.
	static MyController StartOnChapter2()
	{
		MyController controller = Start();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter2_thumb"));
		return controller;
	}

	// The lines of the page text, drawn by HtmlBehaviour with no style.
	static ScreenRecord.Control[] TextLabels()
	{
		// Titles and the section label carry a style, so they are excluded.
		return Viewer.Screen.Where(c => c.Kind == "Label" && string.IsNullOrEmpty(c.Style) && !string.IsNullOrEmpty(c.Text)).ToArray();
	}

	static string[] TextLines()
	{
		return TextLabels().Select(c => c.Text).ToArray();
	}

	[Fact]
	public void TextPageShowsTitleTextPageLabelAndNavigation()
	{
		MyController controller = StartOnChapter2();
		Rect column = controller.model.display.dataMiddleRect;

		Assert.NotNull(Viewer.Find(c => c.Text == "Coolant" && c.Style == "market-content-title"));
		ScreenRecord.Control line = Viewer.Find(c => c.Text == "Check the coolant level every week,");
		Assert.NotNull(line);
		// The first line must start inside dataMiddleRect and end before its right edge.
		Assert.True(column.Contains(new Vector2(line.Rect.x, line.Rect.y)) && line.Rect.xMax <= column.xMax);
		ScreenRecord.Control label = Viewer.Find(c => c.Style == "section-colored-label");
		Assert.Equal("2.1", label.Text);
		// A texture is drawn under the section label at exactly the same rect.
		Assert.NotNull(Viewer.Find(c => c.Kind == "Texture" && c.Rect == label.Rect));
		Assert.NotNull(Viewer.Styled("search-back-button"));
		Assert.NotNull(Viewer.Styled("search-next-button"));
		Assert.NotNull(Viewer.Styled("market-shortcut-cover"));
	}

	[Fact]
	public void TitleShowsDoubleUnderscoreAsANewLine()
	{
		Start();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter1_thumb"));

		// The manual's title holds a double underscore where the shown title breaks the line.
		Assert.NotNull(Viewer.Find(c => c.Text == "Diesel engine\nOverview" && c.Style == "market-content-title"));
	}

	[Fact]
	public void NextPreviousAndHomePageThroughTheChapter()
	{
		MyController controller = StartOnChapter2();

		Viewer.Click(Viewer.Styled("search-next-button"));
		Assert.Equal(21, Viewer.FrameId(controller));
		Assert.Equal("2.2", Viewer.Find(c => c.Style == "section-colored-label").Text);
		Assert.Contains("Replace the oil filter every 250", TextLines());

		Viewer.Click(Viewer.Styled("search-back-button"));
		Assert.Equal(20, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Styled("market-shortcut-cover"));
		Assert.Equal(1, Viewer.FrameId(controller));
		Assert.NotNull(Viewer.Find(c => c.Texture == "cover_background"));
	}

	[Fact]
	public void HorizontalSwipeOverTheTextPagesOnlyWhenWiderThanAThird()
	{
		MyController controller = StartOnChapter2();
		Rect column = controller.model.display.dataMiddleRect;
		float y = column.center.y, third = controller.model.display.dataRect.width / 3;

		// A drag spanning exactly a third of dataRect's width is not wider than a third, so the
		// page stays. A rightward drag spanning two thirds goes to page 21, and the leftward one
		// goes back to 20.
		Viewer.Drag(column.center.x - third / 2, y, column.center.x + third / 2, y);
		Assert.Equal(20, Viewer.FrameId(controller));

		Viewer.Drag(column.center.x - third, y, column.center.x + third, y);
		Assert.Equal(21, Viewer.FrameId(controller));

		Viewer.Drag(column.center.x + third, y, column.center.x - third, y);
		Assert.Equal(20, Viewer.FrameId(controller));
	}

	[Fact]
	public void NextToAReturnFrameLandsOnItsConnection()
	{
		string root = Viewer.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		// A minimal manual: cover item 2 connects to frame 5, whose connection is Return frame 6,
		// which connects to frame 7. Next from frame 5 must land on 7.
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"),
			"<m3dp type=\"MarketUtil\"><lang>eng</lang><defaultLanguage>eng</defaultLanguage><cover>"
			+ "<frame id=\"1\" type=\"MainCover\"/>"
			+ "<frame id=\"2\" pageId=\"1\" chapterId=\"1\" type=\"CoverItem\"><connections><connection frame_id=\"5\"/></connections></frame>"
			+ "</cover><frames>"
			+ "<frame id=\"5\" pageId=\"1\" chapterId=\"1\" type=\"Normal\"><titles><title lang=\"eng\">First</title></titles><connections><connection frame_id=\"6\"/></connections></frame>"
			+ "<frame id=\"6\" pageId=\"2\" chapterId=\"1\" type=\"Return\"><connections><connection frame_id=\"7\"/></connections></frame>"
			+ "<frame id=\"7\" pageId=\"3\" chapterId=\"1\" type=\"Normal\"><titles><title lang=\"eng\">Third</title></titles></frame>"
			+ "</frames></m3dp>");
		MyController controller = Start(root);
		// The cover item is drawn as a button with the empty-style style.
		Viewer.Click(Viewer.Find(c => c.Kind == "Button" && c.Style == "empty-style"));
		Assert.Equal(5, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Styled("search-next-button"));

		Assert.Equal(7, Viewer.FrameId(controller));
		Assert.NotNull(Viewer.Find(c => c.Text == "Third" && c.Style == "market-content-title"));
	}

	[Fact]
	public void VerticalDragScrollsTheTextAndMovesTheIndicator()
	{
		MyController controller = StartOnChapter2();
		Rect column = controller.model.display.dataMiddleRect;
		Assert.Equal("Check the coolant level every week,", TextLines()[0]);
		float indicator = Viewer.Find(c => c.Style == "market-nav-progress-right").Rect.y;

		// A 16-unit downward drag scrolls the text without changing page and moves the right
		// progress indicator down.
		Viewer.Drag(column.center.x, column.center.y, column.center.x, column.center.y + 16);

		Assert.Equal(20, Viewer.FrameId(controller));
		Assert.NotEqual("Check the coolant level every week,", TextLines().FirstOrDefault());
		Assert.True(Viewer.Find(c => c.Style == "market-nav-progress-right").Rect.y > indicator);
	}

	[Fact]
	public void ALongTextStaysInsideItsColumnAndScrolls()
	{
		// Replaces the coolant paragraph with 40 one-line paragraphs, more than the column shows.
		// Only the first lines appear, and every label ends above the column's bottom.
		string lines = string.Concat(Enumerable.Range(1, 40).Select(i => "<p>Line" + i + "</p>"));
		MyController controller = Viewer.Start(Viewer.EditedManual("<p>Check the <b>coolant</b> level every week, engine cold.</p>", lines));
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter2_thumb"));
		Rect column = controller.model.display.dataMiddleRect;
		Assert.Equal("Line1", TextLines()[0]);
		Assert.DoesNotContain("Line40", TextLines());
		Assert.All(TextLabels(), l => Assert.True(l.Rect.yMax <= column.yMax));

		// A 100-unit drag reaches Line40, with every line still clipped inside the column.
		Viewer.Drag(column.center.x, column.center.y, column.center.x, column.center.y + 100);

		Assert.Contains("Line40", TextLines());
		Assert.All(TextLabels(), l => Assert.True(l.Rect.y >= column.y && l.Rect.yMax <= column.yMax));
	}

	[Fact]
	public void ScrollWheelOverTheTextScalesTheFontWithinItsSizes()
	{
		MyController controller = StartOnChapter2();
		Rect column = controller.model.display.dataMiddleRect;
		// Wheel command over the column's centre; each call appends its own delta.
		string scroll = string.Format(CultureInfo.InvariantCulture, "scroll {0} {1} ", column.center.x, column.center.y);
		float lineHeight = TextLabels()[0].Rect.height;

		Viewer.Run(scroll + "1");
		// One positive step sets DefaultFontScale to 3, and the lines grow taller. Larger steps
		// clamp the scale to DefaultAvailableSizes - 1 at the top and 0 at the bottom.
		Assert.Equal(3, HtEngine.DefaultFontScale);
		Assert.True(TextLabels()[0].Rect.height > lineHeight);

		Viewer.Run(scroll + "5");
		Assert.Equal(HtEngine.DefaultAvailableSizes - 1, HtEngine.DefaultFontScale);
		Viewer.Run(scroll + "-10");
		Assert.Equal(0, HtEngine.DefaultFontScale);
	}

	// No object of the scene carries MyTextBoxRenderer: the component is tried on an object of its own.
	[Fact]
	public void TextBoxRendererScalesTheTextToTheResizedScreen()
	{
		Viewer.Start();
		GameObject box = new GameObject("text box");
		box.AddComponent<CCText>();
		box.AddComponent<MyTextBoxRenderer>();
		Player.Frames(2);
		// Doubling Screen.height from 720 to 1440 must set localScale.x to 1440 * 0.012 / 800 =
		// 0.0216. The finally block restores 720 for later tests.
		Screen.height = 1440;
		try {
			Player.Frames(2);
			Assert.Equal(1440 * 0.012f / 800, box.transform.localScale.x, 6);
		}
		finally {
			Screen.height = 720;
		}
	}

	[Fact]
	public void LastPageOfAChapterHasNoNext()
	{
		MyController controller = StartOnChapter2();
		ScreenRecord.Control next = Viewer.Styled("search-next-button");
		Viewer.Click(next);
		Viewer.Click(next);
		Assert.Equal(22, Viewer.FrameId(controller));

		// Page 22 is the chapter's last page: its next button is gone, and clicking where it was
		// keeps page 22.
		Assert.Null(Viewer.Styled("search-next-button"));
		Viewer.Click(next);

		Assert.Equal(22, Viewer.FrameId(controller));
		Assert.Contains("Inspect the injector nozzles once a", TextLines());
	}
}
