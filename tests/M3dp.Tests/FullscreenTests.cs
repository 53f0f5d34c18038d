/*
 * Checks the fullscreen toggles of the sample's panels: the 3D panel (dynamicPannel), the text
 * panel (marketDataView), the legend, the hotspot view, and the video previews. A toggle swaps a
 * panel's rect for its fullscreen rect and changes the viewport rects of the main and text
 * cameras. A second click must put every saved rect back exactly. Layout is read from the recorded
 * drawn controls, so positions are compared as pixel rects of labels and toggles.
 */
using UnityEngine;
using Xunit;

// Enlarging and restoring the panels of the MarketUtil sample with their toggles (MyController.onToggleFullscreenMode).
public class FullscreenTests
{
	[Fact]
	public void ThePanelTogglesEnlargeTheirAreaAndTheCamerasThenRestoreThem()
	{
		MyController controller = Viewer.OpenPage(10);
		MyModel.Display display = controller.model.display;
		Camera main = controller.model.scene.mainCamera.camera, text = controller.model.scene.camera2.camera;
		// Rects saved before toggling, to compare after each restore; Rect is a struct, so these
		// are copies.
		Rect dyn = display.dynRect, data = display.dataRect, mainRect = main.rect, textRect = text.rect;

		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-off"));
		Assert.True(display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(display.dynFullScreenRect, display.dynRect);
		// Enlarging the 3D panel gives the main camera the whole screen and pushes the text camera
		// to x 0.9999, nearly off the right edge.
		Assert.Equal(new Rect(0, 0, 1, 1), main.rect);
		Assert.Equal(0.9999f, text.rect.x, 4);
		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-on"));
		Assert.False(display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(dyn, display.dynRect);
		Assert.Equal(mainRect, main.rect);
		Assert.Equal(textRect, text.rect);

		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-off"));
		Assert.True(display.isComponentFullscreen(controller.view.marketDataView));
		Assert.Equal(display.fullscreenRect, display.dataRect);
		// Enlarging the text panel does the reverse: the text camera takes the whole screen and
		// the main camera shrinks to width 0.01.
		Assert.Equal(new Rect(0, 0, 1, 1), text.rect);
		Assert.Equal(0.01f, main.rect.width, 4);
		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-on"));
		Assert.False(display.isComponentFullscreen(controller.view.marketDataView));
		Assert.Equal(data, display.dataRect);
		Assert.Equal(mainRect, main.rect);
		Assert.Equal(textRect, text.rect);
	}

	static Rect Text()
	{
		ScreenRecord.Control line = Viewer.Find(c => c.Kind == "Label" && c.Text == "Diesel engine");
		// An empty Rect stands for a label that is not drawn, so a hidden text compares equal to
		// new Rect().
		return line == null ? new Rect() : line.Rect;
	}

	static Rect Toggle(string style)
	{
		return Viewer.Find(c => c.Style == style).Rect;
	}

	[Fact]
	public void ThePageTextIsLaidOutInTheColumnOfEachToggleAndBackWithItsIndicator()
	{
		MyController controller = Viewer.OpenPage(10);
		Rect text = Text();
		// Default layout: "Diesel engine" starts at x 936 and is 303 px wide.
		Assert.Equal(new Rect(936, 87, 303, 16), text);

		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-off"));
		// With the text panel enlarged, the label moves to x 40 and widens to 1200.
		Assert.Equal(new Rect(40, 87, 1200, 16), Text());
		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-on"));
		Assert.Equal(text, Text());

		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-off"));
		// Enlarging the 3D panel hides the text entirely.
		Assert.Equal(new Rect(), Text());
		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-on"));
		Assert.Equal(text, Text());
		// After restoring, the progress indicator must still end within the screen width.
		Assert.True(Viewer.Find(c => c.Style == "market-nav-progress-right").Rect.xMax <= Screen.width);

		Viewer.Click(Viewer.Styled("search-next-button"));
		Player.Frames(10);
		// The next page's text must start at the same x, so the restored layout survives a page
		// change.
		Assert.Equal(text.x, Viewer.Find(c => c.Kind == "Label" && c.Text != null && c.Text.StartsWith("Open the legend")).Rect.x);
	}

	[Fact]
	public void DraggingTheSeparatorMovesTheBorderAndItsTogglesAlsoAfterAToggle()
	{
		MyController controller = Viewer.OpenPage(10);
		MyModel.Display display = controller.model.display;
		Rect separator = Viewer.Find(c => c.Style == "vertical-separator").Rect;
		// Grabs the separator at its center, 20 px below its top.
		float x = separator.center.x, y = separator.y + 20;

		Viewer.Drag(x, y, 700, y);
		// After dragging to 700, the middle rect, the text camera's left edge (viewport x times
		// Screen.width), the 3D toggle's left edge and the text toggle's right edge must all sit
		// at 700.
		Assert.Equal(700f, display.dataMiddleRect.x, 1);
		Assert.Equal(700f, controller.model.scene.camera2.camera.rect.x * Screen.width, 1);
		Assert.Equal(700f, Toggle("dyn-toggle-fullscreen-off").x, 1);
		Assert.Equal(700f, Toggle("market-toggle-fullscreen-off").xMax, 1);
		// The text starts 40 px right of the border: 700 + 40 = 740.
		Assert.Equal(740f, Text().x);

		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-off"));
		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-on"));
		// Toggling the 3D panel on and off must keep the dragged border, not return to the
		// default.
		Assert.Equal(740f, Text().x);
		Viewer.Drag(700, y, 800, y);
		Assert.Equal(800f, display.dataMiddleRect.x, 1);
		Assert.Equal(800f, Toggle("dyn-toggle-fullscreen-off").x, 1);
		Assert.Equal(840f, Text().x);
	}

	[Fact]
	public void TheFrameTextFollowsTheTextAreaInAndOut()
	{
		MyController controller = Viewer.OpenPage(10);
		// _imageRenderer is cast to GameObject to reach the transform of the image the frame text
		// is drawn on.
		Transform image = ((GameObject)controller.model.scene.textDisplayer.GetComponent<TextDisplayer>()._imageRenderer).transform;
		Vector3 scale = image.localScale;

		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-off"));
		// Enlarging the text area must double the image's x scale.
		Assert.Equal(scale.x * 2, image.localScale.x, 4);
		Viewer.Click(Viewer.Styled("market-toggle-fullscreen-on"));
		Assert.Equal(scale.x, image.localScale.x, 4);
	}

	[Fact]
	public void TheLegendAndHotspotButtonsOpenAndCloseTheirPanels()
	{
		MyController controller = Viewer.OpenPage(11);
		MyModel.Display display = controller.model.display;
		Rect hotspot = display.hotspotRect;

		Viewer.Click(Viewer.Styled("legend-toggle-open"));
		Assert.True(display.isComponentFullscreen(controller.view.legendPannel));
		Assert.Equal(display.legendFullRect, display.legendRect);
		Viewer.Click(Viewer.Styled("legend-toggle-close"));
		Assert.False(display.isComponentFullscreen(controller.view.legendPannel));
		// A closed legend keeps a rect 1 px wide.
		Assert.Equal(1f, display.legendRect.width);

		Viewer.Click(Viewer.Styled("legend-toggle-open"));
		// Next from the open legend hands fullscreen to the hotspot view, and the legend close
		// toggle then closes that view and restores its rect.
		Viewer.Click(Viewer.Styled("legend-button-next"));
		Assert.False(display.isComponentFullscreen(controller.view.legendPannel));
		Assert.True(display.isComponentFullscreen(controller.view.hotspotView));
		Assert.Equal(display.hotspotFullscreenRect, display.hotspotRect);
		Viewer.Click(Viewer.Styled("legend-toggle-close"));
		Assert.False(display.isComponentFullscreen(controller.view.hotspotView));
		Assert.Equal(hotspot, display.hotspotRect);
	}

	[Fact]
	public void WhileThePieMenuIsOpenTheToggleDoesNothing()
	{
		MyController controller = Viewer.OpenPage(10);
		Rect dyn = controller.model.display.dynRect;
		ScreenRecord.Control toggle = Viewer.Find(c => c.Style == "dyn-toggle-fullscreen-off");

		// A middle click opens the pie menu; the toggle found before it then must change nothing.
		Viewer.Run("click 600 600 middle");
		Assert.True(controller.model.pieMenu.main.isOpen);
		Viewer.Click(toggle);
		Assert.False(controller.model.display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(dyn, controller.model.display.dynRect);
	}

	[Fact]
	public void OnTheVideoPageTheToggleAlsoEnlargesAndRestoresThePreviews()
	{
		// Frame 13 is the video page.
		MyController controller = Viewer.OpenPage(10 + 3);
		MyModel.Display display = controller.model.display;
		Rect preview = display.listVideoRect[0];

		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-off"));
		Assert.Equal(display.listVideoFullscreenRect[0], display.listVideoRect[0]);
		Viewer.Click(Viewer.Styled("dyn-toggle-fullscreen-on"));
		Assert.Equal(preview, display.listVideoRect[0]);
	}
}
