using UnityEngine;
using Xunit;

// Enlarging and restoring the panels of the MarketUtil sample with their toggles (MyController.onToggleFullscreenMode).
public class FullscreenTests
{
	static MyController OpenFrame(int nextClicks = 0)
	{
		MyController controller = Viewer.Start();
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter1_thumb"));
		Player.Frames(Player.SettleFrames);
		for (int i = 0; i < nextClicks; i++) {
			Toggle("search-next-button");
			Player.Frames(Player.SettleFrames);
		}
		Assert.Equal(10 + nextClicks, controller.model.m3dp.getCurrentFrame().id);
		return controller;
	}

	static void Toggle(string style)
	{
		Viewer.Click(Viewer.Find(c => c.Kind == "Button" && c.Style == style));
	}

	[Fact]
	public void ThePanelTogglesEnlargeTheirAreaAndTheCamerasThenRestoreThem()
	{
		MyController controller = OpenFrame();
		MyModel.Display display = controller.model.display;
		Camera main = controller.model.scene.mainCamera.camera, text = controller.model.scene.camera2.camera;
		Rect dyn = display.dynRect, data = display.dataRect, mainRect = main.rect, textRect = text.rect;

		Toggle("dyn-toggle-fullscreen-off");
		Assert.True(display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(display.dynFullScreenRect, display.dynRect);
		Assert.Equal(new Rect(0, 0, 1, 1), main.rect);
		Assert.Equal(0.9999f, text.rect.x, 4);
		Toggle("dyn-toggle-fullscreen-on");
		Assert.False(display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(dyn, display.dynRect);
		Assert.Equal(mainRect, main.rect);
		Assert.Equal(textRect, text.rect);

		Toggle("market-toggle-fullscreen-off");
		Assert.True(display.isComponentFullscreen(controller.view.marketDataView));
		Assert.Equal(display.fullscreenRect, display.dataRect);
		Assert.Equal(new Rect(0, 0, 1, 1), text.rect);
		Assert.Equal(0.01f, main.rect.width, 4);
		Toggle("market-toggle-fullscreen-on");
		Assert.False(display.isComponentFullscreen(controller.view.marketDataView));
		Assert.Equal(data, display.dataRect);
		Assert.Equal(mainRect, main.rect);
		Assert.Equal(textRect, text.rect);
	}

	[Fact]
	public void TheFrameTextFollowsTheTextAreaInAndOut()
	{
		MyController controller = OpenFrame();
		Transform image = ((GameObject)controller.model.scene.textDisplayer.GetComponent<TextDisplayer>()._imageRenderer).transform;
		Vector3 scale = image.localScale;

		Toggle("market-toggle-fullscreen-off");
		Assert.Equal(scale.x * 2, image.localScale.x, 4);
		Toggle("market-toggle-fullscreen-on");
		Assert.Equal(scale.x, image.localScale.x, 4);
	}

	[Fact]
	public void TheLegendAndHotspotButtonsOpenAndCloseTheirPanels()
	{
		MyController controller = OpenFrame(1);
		MyModel.Display display = controller.model.display;
		Rect hotspot = display.hotspotRect;

		Toggle("legend-toggle-open");
		Assert.True(display.isComponentFullscreen(controller.view.legendPannel));
		Assert.Equal(display.legendFullRect, display.legendRect);
		Toggle("legend-toggle-close");
		Assert.False(display.isComponentFullscreen(controller.view.legendPannel));
		Assert.Equal(1f, display.legendRect.width);

		Toggle("legend-toggle-open");
		Toggle("legend-button-next");
		Assert.False(display.isComponentFullscreen(controller.view.legendPannel));
		Assert.True(display.isComponentFullscreen(controller.view.hotspotView));
		Assert.Equal(display.hotspotFullscreenRect, display.hotspotRect);
		Toggle("legend-toggle-close");
		Assert.False(display.isComponentFullscreen(controller.view.hotspotView));
		Assert.Equal(hotspot, display.hotspotRect);
	}

	[Fact]
	public void WhileThePieMenuIsOpenTheToggleDoesNothing()
	{
		MyController controller = OpenFrame();
		Rect dyn = controller.model.display.dynRect;
		ScreenRecord.Control toggle = Viewer.Find(c => c.Style == "dyn-toggle-fullscreen-off");

		Viewer.Run("click 600 600 middle");
		Assert.True(controller.model.pieMenu.main.isOpen);
		Viewer.Click(toggle);
		Assert.False(controller.model.display.isComponentFullscreen(controller.view.dynamicPannel));
		Assert.Equal(dyn, controller.model.display.dynRect);
	}

	[Fact]
	public void OnTheVideoPageTheToggleAlsoEnlargesAndRestoresThePreviews()
	{
		MyController controller = OpenFrame(3);
		MyModel.Display display = controller.model.display;
		Rect preview = display.listVideoRect[0];

		Toggle("dyn-toggle-fullscreen-off");
		Assert.Equal(display.listVideoFullscreenRect[0], display.listVideoRect[0]);
		Toggle("dyn-toggle-fullscreen-on");
		Assert.Equal(preview, display.listVideoRect[0]);
	}
}
