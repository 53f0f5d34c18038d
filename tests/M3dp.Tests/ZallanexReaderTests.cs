/*
 * Drives the ZallanexTemplate01 reader, loaded from the zallanex resources folder, through its
 * menu buttons. The tests check which frame is current, what the recorded screen shows, and the
 * camera and label colours. Every test starts a fresh viewer and answers the restore alert, and
 * after each navigation click it steps 10 frames so the page loads. RowButton finds a list row by
 * its label and then the button drawn at the same height, which is how entries are clicked and how
 * a row without a button is detected.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The ZallanexTemplate01 reader: contents, index, picture library, chapter lists, back, chapter colours.
public class ZallanexReaderTests
{
	static MyController StartReader()
	{
		// Viewer.Zallanex roots the resources at player/zallanex under the source tree instead of
		// the sample manual.
		MyController controller = Viewer.Start(Viewer.Zallanex);
		Viewer.DismissRestore();
		return controller;
	}

	// General Contents, then the chapter's button; waits for the page to be loaded.
	static void OpenChapter(string chapter)
	{
		Viewer.Click(Viewer.Styled("menu-general-content"));
		Viewer.Click(Viewer.Button(chapter));
		Player.Frames(10);
	}

	// The button drawn on the row of a list label.
	static ScreenRecord.Control RowButton(string label)
	{
		ScreenRecord.Control row = Viewer.Find(c => c.Kind == "Label" && c.Text == label);
		Assert.NotNull(row);
		// A button counts as being on the row when its top lies within 4 px of the label's top, so
		// a label at y 200 matches buttons from 196 to 204. Buttons at x 0 are skipped, and the
		// result is null when nothing matches.
		return Viewer.Find(c => c.Kind == "Button" && c.Rect.y >= row.Rect.y - 4 && c.Rect.y <= row.Rect.y + 4 && c.Rect.x > 0);
	}

	[Fact]
	public void GeneralContentsOpensTheFirstPageOfAChapter()
	{
		MyController controller = StartReader();
		Viewer.Click(Viewer.Styled("menu-general-content"));

		Assert.True(Viewer.Shows("General Contents"));
		// One listed row has an entry button; the other is listed without one.
		Assert.NotNull(RowButton("Fundamental Theory"));
		Assert.Null(RowButton("Current and Voltage Transformers"));

		Viewer.Click(Viewer.Button("Chapter 2"));
		Player.Frames(10);

		// Chapter 2 opens on frame 20.
		Assert.Equal(20, Viewer.FrameId(controller));
	}

	[Fact]
	public void IndexLetterJumpsAndAnEntryOpensTheFrameOfItsSection()
	{
		MyController controller = StartReader();
		Viewer.Click(Viewer.Styled("menu-index"));
		Viewer.Click(Viewer.Button("S"));

		ScreenRecord.Control entry = RowButton("Selectivity of protection equipment");
		// The entry's button carries the text "5" and leads to frame 12.
		Assert.Equal("5", entry.Text);
		Viewer.Click(entry);
		Player.Frames(10);

		Assert.Equal(12, Viewer.FrameId(controller));
	}

	[Fact]
	public void IndexEntryMatchingNoFrameStaysPut()
	{
		MyController controller = StartReader();
		Viewer.Click(Viewer.Styled("menu-index"));
		Viewer.Click(Viewer.Button("J"));
		ScreenRecord.Control row = Viewer.Find(c => c.Text == "Junction law");
		Assert.NotNull(row);
		Assert.Null(RowButton("Junction law"));

		// The row has no button, so the test clicks it directly at x 950, 8 px below its top. The
		// frame must stay 1 with the index still shown.
		Viewer.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1}", 950, row.Rect.y + 8));
		Player.Frames(10);

		Assert.Equal(1, Viewer.FrameId(controller));
		Assert.True(Viewer.Shows("Junction law"));
	}

	[Fact]
	public void PicturesLibraryListsByLetterAndOpensTheImageInTheLightbox()
	{
		MyController controller = StartReader();
		Viewer.Click(Viewer.Styled("menu-picture-library"));
		string[] headers = Viewer.Screen.Where(c => c.Style == "index-header-label" && c.Text != null && c.Text.Length == 1).Select(c => c.Text).ToArray();
		// One-letter header labels, in the order they were drawn.
		Assert.Equal(new string[] { "P", "R", "S", "V", "Z" }, headers);

		Viewer.Click(RowButton("Relay contacts"));

		// A row click sets the lightbox selection and draws the image at the full screen width.
		Assert.Equal("relay_contacts", controller.model.imageData.lightboxSelection.assetName);
		Assert.NotNull(Viewer.Find(c => c.Kind == "Texture" && c.Texture == "relay_contacts" && c.Rect.width == Screen.width));
	}

	[Fact]
	public void ChapterTextListsTheParentCoverSectionsAndOpensOne()
	{
		MyController controller = StartReader();
		OpenChapter("Chapter 1");
		// The chapter text button is the empty-style button at x 0 below y 600; the pictures
		// button used later has the same style but x > 0.
		Viewer.Click(Viewer.Find(c => c.Kind == "Button" && c.Style == "empty-style" && c.Rect.x == 0 && c.Rect.y > 600));

		Assert.True(Viewer.Shows("Chapter 1: Fundamentals of Protection Practice"));
		Assert.True(Viewer.Shows("Stability"));
		Viewer.Click(RowButton("Zones of protection"));
		Player.Frames(10);

		Assert.Equal(11, Viewer.FrameId(controller));
	}

	[Fact]
	public void ChapterPicturesListsTheParentCoverFiguresAndOpensOne()
	{
		MyController controller = StartReader();
		OpenChapter("Chapter 2");
		Viewer.Click(Viewer.Find(c => c.Kind == "Button" && c.Style == "empty-style" && c.Rect.x > 0 && c.Rect.y > 600));

		Assert.True(Viewer.Shows("Chapter 2 Pictures Library"));
		// Relay contacts, which the full picture library lists, is absent from chapter 2's list.
		Assert.False(Viewer.Shows("Relay contacts"));
		Viewer.Click(Viewer.Button("Fig2.1(b)"));

		Assert.NotNull(Viewer.Find(c => c.Kind == "Texture" && c.Texture == "vector_sum" && c.Rect.width == Screen.width));
		// Opening a figure hides the list and keeps the page on frame 20; clicking the full-screen
		// image brings the list back.
		Assert.False(Viewer.Shows("Chapter 2 Pictures Library"));
		Assert.Equal(20, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Find(c => c.Kind == "Texture" && c.Texture == "vector_sum"));
		Assert.True(Viewer.Shows("Chapter 2 Pictures Library"));
		Viewer.Click(Viewer.Button("Fig2.1(a)"));
		Assert.NotNull(Viewer.Find(c => c.Kind == "Texture" && c.Texture == "phasor_diagram" && c.Rect.width == Screen.width));
	}

	[Fact]
	public void BackReturnsThroughTheHistory()
	{
		MyController controller = StartReader();
		OpenChapter("Chapter 1");
		Viewer.Click(Viewer.Styled("menu-index"));
		Viewer.Click(RowButton("Algebra, vector"));
		Player.Frames(10);
		// The path so far is frame 1, then 10 for chapter 1, then 20 through the index; two backs
		// must retrace 10, then 1.
		Assert.Equal(20, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Styled("cover-back-button"));
		Player.Frames(10);
		Assert.Equal(10, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Styled("cover-back-button"));
		Player.Frames(10);
		Assert.Equal(1, Viewer.FrameId(controller));
	}

	[Fact]
	public void BackAfterMoreThanTenPagesReturnsToThePageBefore()
	{
		MyController controller = StartReader();
		OpenChapter("Chapter 1");
		// Six next and back pairs make twelve page changes alternating between 11 and 10. Back
		// must then return to 11, the page just before.
		for (int i = 0; i < 6; i++) {
			Viewer.Click(Viewer.Styled("search-next-button"));
			Player.Frames(10);
			Viewer.Click(Viewer.Styled("search-back-button"));
			Player.Frames(10);
		}
		Assert.Equal(10, Viewer.FrameId(controller));

		Viewer.Click(Viewer.Styled("cover-back-button"));
		Player.Frames(10);
		Assert.Equal(11, Viewer.FrameId(controller));
	}

	[Fact]
	public void AnotherChaptersPageLoadsBehindLoadingView2AndTakesTheChapterColour()
	{
		MyController controller = StartReader();
		OpenChapter("Chapter 1");
		CameraBackgroundColorSwitcher switcher = controller.model.scene.mainCamera.GetComponent<CameraBackgroundColorSwitcher>();
		Assert.Equal(switcher.colors[0], controller.model.scene.mainCamera.camera.backgroundColor);
		Viewer.Click(Viewer.Styled("menu-general-content"));

		Rect r = Viewer.Button("Chapter 2").Rect;
		// The click is pressed and released by hand so frames can be stepped in between. Input's y
		// counts from the bottom while recorded rects count from the top: with a screen height of
		// 768 and a centre at 300, y is 468.
		Input.SetMousePosition(r.x + r.width / 2, Screen.height - (r.y + r.height / 2));
		Player.Frames(1);
		Input.SetMouseButton(0, true);
		Player.Frames(1);
		Input.SetMouseButton(0, false);
		// Two frames after release, the loading view is among the view's components and its right
		// icon is drawn.
		Player.Frames(2);
		Assert.Contains(controller.view.loadingView2, controller.view.components);
		Assert.NotNull(Viewer.Styled(LoadingView2.SkinIconRight));

		Player.Frames(10);
		Assert.Equal(20, Viewer.FrameId(controller));
		Assert.DoesNotContain(controller.view.loadingView2, controller.view.components);
		// Chapter 2 uses colors[1] but getTexture(2): the colour is indexed from 0, the texture by
		// chapter number.
		Assert.Equal(switcher.colors[1], controller.model.scene.mainCamera.camera.backgroundColor);
		// The label texture sits in a private field, so it is read through reflection.
		Texture2D label = (Texture2D)typeof(MarketDataView).GetField("_chapterStyleNormalTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller.view.marketDataView);
		Assert.Same(switcher.getTexture(2), label);
		Assert.Equal("2.1", Viewer.Find(c => c.Style == "section-colored-label").Text);
	}
}
