/*
 * Drives the reader's in-text links, its image gallery with the lightbox, and the search panel,
 * through recorded controls and typed player commands. OpenChapter starts a fresh viewer and opens
 * a chapter by its thumbnail. At and ClickWord click a point and give the page 10 frames,
 * CloseSpot clicks the small button over a gallery image, and Search types a query into the search
 * field. The checks read the model directly: the gallery list and display rects in imageData, the
 * lightbox state, the current frame, and the renderer's HTML for keyword highlights.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The ZallanexTemplate01 reader: links in the text, the DragableAndLightbox gallery and lightbox, search.
public class ZallanexSearchTests
{
	static MyController OpenChapter(string thumb)
	{
		MyController controller = Viewer.Start(Viewer.Zallanex);
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == thumb));
		Player.Frames(10);
		return controller;
	}

	static void At(float x, float y)
	{
		// The invariant culture keeps the decimal point in the command whatever the machine's
		// locale.
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", x, y));
		Player.Frames(10);
	}

	// Clicks the middle of a word of the page text (a line label; characters are half as wide as a line is high).
	static void ClickWord(string word)
	{
		ScreenRecord.Control line = Viewer.Find(c => c.Kind == "Label" && c.Text != null && c.Text.Contains(word));
		Assert.NotNull(line);
		float charWidth = line.Rect.height / 2;
		// For a line at x 100 and height 20, charWidth is 10; "page 6" at index 12 gives x = 100 +
		// (12 + 3) * 10 = 250 at the line's middle height. Dividing by 2f keeps the half character
		// for odd lengths.
		At(line.Rect.x + (line.Text.IndexOf(word) + word.Length / 2f) * charWidth, line.Rect.y + line.Rect.height / 2);
	}

	static void ClickTexture(string name)
	{
		// Last picks the control recorded latest, which the front-image checks also treat as the
		// one on top.
		Viewer.Click(Viewer.Screen.Last(c => c.Texture == name));
		Player.Frames(10);
	}

	static List<string> Gallery(MyController controller)
	{
		return controller.model.imageData.listImgs.Select(i => i.assetName).ToList();
	}

	static Rect RectOf(MyController controller, string asset)
	{
		MyModel.ImageData imageData = controller.model.imageData;
		// find maps the asset name to its index in displayRects.
		return imageData.displayRects[imageData.find(asset)];
	}

	// Clicks the close spot drawn over a gallery image: it removes the image drawn on top, or brings a back image to the front.
	static void CloseSpot(string asset)
	{
		Rect image = Viewer.Screen.Last(c => c.Texture == asset).Rect;
		// The close spot is the latest empty-style button whose top-left corner falls inside the
		// image's drawn rect.
		Viewer.Click(Viewer.Screen.Last(c => c.Kind == "Button" && c.Style == "empty-style" && image.Contains(new Vector2(c.Rect.x, c.Rect.y))));
		Player.Frames(10);
	}

	static HtmlBehaviour Html(MyController controller)
	{
		// Highlights are checked in the html of the HtmlBehaviour on the text displayer's
		// renderer.
		return controller.model.scene.textDisplayer.GetComponent<TextDisplayer>()._textRenderer.GetComponent<HtmlBehaviour>();
	}

	static MyController Search(string text)
	{
		MyController controller = Viewer.Start(Viewer.Zallanex);
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Style == "menu-search"));
		Viewer.Click(Viewer.Find(c => c.Kind == "TextField"));
		// The type command enters the text into the focused field; 3 frames let the panel update.
		Viewer.Run("type " + text);
		Player.Frames(3);
		return controller;
	}

	static void ClickSearch()
	{
		Viewer.Click(Viewer.Button("Search"));
		Player.Frames(3);
	}

	static List<string> Sections()
	{
		return Viewer.Screen.Where(c => c.Style == "section-colored-label").Select(c => c.Text).ToList();
	}

	[Fact]
	public void PageLinkGoesToThePageAndImageLinkOpensTheFigureInTheGallery()
	{
		MyController controller = OpenChapter("zchapter1_thumb");
		// The chapter 1 thumbnail opens frame 10.
		Assert.Equal(10, controller.model.m3dp.getCurrentFrame().id);

		ClickWord("Fig1.1");
		// The image link adds exactly its one figure to the gallery and draws it.
		Assert.Equal(new[] { "zones_of_protection" }, Gallery(controller));
		Assert.NotNull(Viewer.Find(c => c.Texture == "zones_of_protection"));

		ClickWord("page 6");
		Assert.Equal(12, controller.model.m3dp.getCurrentFrame().id);
		Assert.True(Viewer.Shows("5 Selectivity"));

		Viewer.Click(Viewer.Styled("search-back-button"));
		Player.Frames(10);
		Assert.Equal(11, controller.model.m3dp.getCurrentFrame().id);
		ClickWord("Fig1.2");
		// A positive width shows the figure is drawn, not only listed.
		Assert.True(Viewer.Find(c => c.Texture == "relay_contacts").Rect.width > 0);
	}

	[Fact]
	public void APageLinkBeforeTheChapterStaysOnThePageWithoutError()
	{
		string root = Viewer.NewDataFolder();
		string text = File.ReadAllText(Path.Combine(Viewer.Zallanex, "Manual", "manual.xml"));
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		// The page 6 link now targets page 2, and the Fig1.2 link becomes a page 2 link too; both
		// clicks must leave the frame unchanged and print no exception.
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), text.Replace("#page#6", "#page#2").Replace("#img#Fig1.2", "#page#2"));
		Viewer.RunsWithoutException(() => {
			MyController controller = Viewer.Start(root);
			Viewer.DismissRestore();
			Viewer.Click(Viewer.Find(c => c.Texture == "zchapter1_thumb"));
			Player.Frames(10);

			ClickWord("page 6");
			Assert.Equal(10, controller.model.m3dp.getCurrentFrame().id);
			Viewer.Click(Viewer.Styled("search-next-button"));
			Player.Frames(10);
			// Frame 11 must be in the image panel state before its link is clicked.
			Assert.Same(StateManager.stateImagePannel, Viewer.States(controller).state);
			ClickWord("Fig1.2");
			Assert.Equal(11, controller.model.m3dp.getCurrentFrame().id);
		});
	}

	[Fact]
	public void ImageLinkOpensEveryPartOfAFigureOrTheOnePartNamed()
	{
		MyController controller = OpenChapter("zchapter2_thumb");
		// Phasor_diagram starts behind, so the first click brings it to the front and the second
		// removes it.
		CloseSpot("phasor_diagram");
		CloseSpot("phasor_diagram");
		Assert.Equal(new[] { "vector_sum" }, Gallery(controller));
		ClickWord("Fig2.1");
		// Sorted because only the set matters: a link without a part letter opens both parts.
		Assert.Equal(new[] { "phasor_diagram", "vector_sum" }, Gallery(controller).OrderBy(n => n));

		controller = Search("operator");
		ClickSearch();
		Viewer.Click(Viewer.Find(c => c.Style == "section-colored-label"));
		Player.Frames(10);
		Assert.Equal(21, controller.model.m3dp.getCurrentFrame().id);
		// The result page opens with an empty gallery, and the lettered link adds only part (a).
		Assert.Empty(Gallery(controller));
		ClickWord("Fig2.1(a)");
		Assert.Equal(new[] { "phasor_diagram" }, Gallery(controller));
	}

	[Fact]
	public void GalleryImageIsDraggedAndResizedNotBelowItsMinimum()
	{
		MyController controller = OpenChapter("zchapter2_thumb");
		Rect start = RectOf(controller, "phasor_diagram");
		float x = start.x + start.width / 2, y = start.y + start.height / 2;
		// The number appended to this prefix is the scroll amount at the image's centre; each -4
		// narrows the image by 4.
		string scroll = string.Format(CultureInfo.InvariantCulture, "scroll {0} {1} ", x, y);
		Assert.True(start.width > 350);

		Viewer.Run(scroll + "-4");
		// Widths are compared to 2 decimal places.
		Assert.Equal(start.width - 4, RectOf(controller, "phasor_diagram").width, 2);
		Viewer.Run(scroll + "-4");
		// The second step takes the width below 350, and that width is the floor: a further -4
		// leaves it, while +2 grows it again.
		float least = RectOf(controller, "phasor_diagram").width;
		Assert.True(least < 350);
		Viewer.Run(scroll + "-4");
		Assert.Equal(least, RectOf(controller, "phasor_diagram").width, 2);
		Viewer.Run(scroll + "2");
		Assert.Equal(least + 2, RectOf(controller, "phasor_diagram").width, 2);

		Rect before = RectOf(controller, "phasor_diagram");
		// {0} is reused so the drag is purely vertical, 100 px down from the centre.
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2}", x, y, y + 100));
		Rect after = RectOf(controller, "phasor_diagram");
		Assert.Equal(before.y + 100, after.y, 2);
		// The drawn rect must match the model's rect exactly after the drag.
		Assert.Equal(after, Viewer.Screen.Last(c => c.Texture == "phasor_diagram").Rect);
	}

	[Fact]
	public void BackImageComesToFrontFrontImageOpensInTheLightboxAndCloseSpotRemovesIt()
	{
		MyController controller = OpenChapter("zchapter2_thumb");
		MyModel model = controller.model;
		Assert.NotNull(Viewer.Find(c => c.Texture == "phasor_diagram"));
		Assert.NotNull(Viewer.Find(c => c.Texture == "vector_sum"));

		// The first click on the back image brings it to the front without opening the lightbox;
		// the second opens it at full screen with the other image hidden.
		ClickTexture("phasor_diagram");
		Assert.Equal("phasor_diagram", model.imageData.frontImage.assetName);
		Assert.Equal("phasor_diagram", Viewer.Screen.Last(c => c.Texture == "phasor_diagram" || c.Texture == "vector_sum").Texture);
		Assert.False(model.lightbox.isOpen);

		ClickTexture("phasor_diagram");
		Assert.True(model.lightbox.isOpen);
		Assert.Equal(model.display.fullscreenRect, Viewer.Find(c => c.Texture == "phasor_diagram").Rect);
		Assert.Null(Viewer.Find(c => c.Texture == "vector_sum"));

		// A click at 600, 300 closes the lightbox, clears the selection and returns the image to
		// its gallery rect.
		At(600, 300);
		Assert.False(model.lightbox.isOpen);
		Assert.Null(model.imageData.lightboxSelection);
		Assert.NotNull(Viewer.Find(c => c.Texture == "vector_sum"));
		Assert.Equal(RectOf(controller, "phasor_diagram"), Viewer.Find(c => c.Texture == "phasor_diagram").Rect);

		CloseSpot("phasor_diagram");
		Assert.Equal(new[] { "vector_sum" }, Gallery(controller));
		Assert.Null(Viewer.Find(c => c.Texture == "phasor_diagram"));
	}

	[Fact]
	public void LightboxImageStillDragsAfterTheSeparatorResizesTheGallery()
	{
		MyController controller = OpenChapter("zchapter2_thumb");
		ClickTexture("phasor_diagram");
		ClickTexture("phasor_diagram");
		Assert.True(controller.model.lightbox.isOpen);

		Rect separator = Viewer.Find(c => c.Style == "vertical-separator").Rect;
		// Dragging the separator to x 600 resizes the gallery; the image must still follow a 100
		// px drag afterwards.
		Viewer.Drag(separator.x + separator.width / 2, 200, 600, 200);
		Player.Frames(5);
		float x = Viewer.Find(c => c.Texture == "phasor_diagram").Rect.x;
		Viewer.Drag(700, 300, 800, 300);
		Player.Frames(5);
		Assert.Equal(x + 100, Viewer.Find(c => c.Texture == "phasor_diagram").Rect.x, 2);
	}

	[Fact]
	public void SearchSuggestsListsAndIsFilteredAndSorted()
	{
		MyController controller = Search("relay cont");
		// Clicking a suggestion replaces the typed text in the field.
		Viewer.Click(Viewer.Find(c => c.Style == "search-suggest-label" && c.Text == "relay contacts"));
		Assert.Equal("relay contacts", Viewer.Find(c => c.Kind == "TextField").Text);

		ClickSearch();
		// Three results are listed in relevance order, with sections 3, 3 and 1.
		Assert.NotNull(Viewer.Find(c => c.Style == "search-state-label" && c.Text == "3 results"));
		List<string> excerpts = Viewer.Screen.Where(c => c.Style == "index-label").Select(c => c.Text).ToList();
		Assert.Contains("The relay contacts are shown in Fig1.2", excerpts[0]);
		Assert.Equal("Relay contacts", excerpts[1]);
		Assert.Contains("A protection relay detects", excerpts[2]);
		Assert.Equal(new[] { "3", "3", "1" }, Sections());

		// The filters narrow the results to 1 image or 2 texts; All brings back all three.
		Viewer.Click(Viewer.Find(c => c.Kind == "Toggle" && c.Text == "image only"));
		Assert.NotNull(Viewer.Find(c => c.Style == "search-state-label" && c.Text == "1 result"));
		Assert.Equal(new[] { "Relay contacts" }, Viewer.Screen.Where(c => c.Style == "index-label").Select(c => c.Text));
		Viewer.Click(Viewer.Find(c => c.Kind == "Toggle" && c.Text == "text only"));
		Assert.NotNull(Viewer.Find(c => c.Style == "search-state-label" && c.Text == "2 results"));
		Viewer.Click(Viewer.Find(c => c.Kind == "Toggle" && c.Text == "All"));

		// The Section sort orders ascending as 1, 3, 3, and Relevance restores the first order.
		Viewer.Click(Viewer.Find(c => c.Kind == "Toggle" && c.Text == "Section"));
		Assert.Equal(new[] { "1", "3", "3" }, Sections());
		Viewer.Click(Viewer.Find(c => c.Kind == "Toggle" && c.Text == "Relevance"));
		Assert.Equal(new[] { "3", "3", "1" }, Sections());
	}

	[Fact]
	public void OpeningAResultHighlightsItsKeywordsAndTheToolsGoToTheOtherResultsAndClose()
	{
		MyController controller = Search("fault earth");
		ClickSearch();
		Viewer.Click(Viewer.Find(c => c.Style == "section-colored-label"));
		Player.Frames(10);
		// "fault earth" opens its first result on frame 31 with earth highlighted and the counter
		// at 1 / 4.
		Assert.Equal(31, controller.model.m3dp.getCurrentFrame().id);
		Assert.Contains("<font color=\"#e47f00\">earth</font>", Html(controller).html);
		Assert.True(Viewer.Shows("1 / 4"));

		// Last takes the search-next-button recorded latest, since more than one control may share
		// the style.
		Viewer.Click(Viewer.Screen.Last(c => c.Style == "search-next-button"));
		Player.Frames(10);
		Assert.Equal(10, controller.model.m3dp.getCurrentFrame().id);
		Assert.Contains("<font color=\"#e47f00\">fault</font>", Html(controller).html);
		Assert.True(Viewer.Shows("2 / 4"));

		Viewer.Click(Viewer.Screen.Last(c => c.Style == "search-back-button"));
		Player.Frames(10);
		Assert.Equal(31, controller.model.m3dp.getCurrentFrame().id);

		// Closing the tools hides them and strips every highlight from the html.
		Viewer.Click(Viewer.Find(c => c.Style == "legend-toggle-close"));
		Assert.False(controller.model.search.displayTools);
		Assert.DoesNotContain("<font", Html(controller).html);
		Assert.Null(Viewer.Find(c => c.Style == "legend-toggle-close"));
	}

	[Fact]
	public void SearchForAWordThatIsNowhereSaysThereIsNoResult()
	{
		MyController controller = Search("zeppelin");
		ClickSearch();

		// An empty search still finishes, shows "0 result" and draws no index labels.
		Assert.Equal(SearchEngine.State.SearchFinished, controller.model.search.state);
		Assert.Empty(controller.model.search.SearchResults);
		Assert.NotNull(Viewer.Find(c => c.Style == "search-state-label" && c.Text == "0 result"));
		Assert.Null(Viewer.Find(c => c.Style == "index-label"));
	}
}
