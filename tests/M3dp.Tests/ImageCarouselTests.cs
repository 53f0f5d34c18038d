using System.Linq;
using UnityEngine;
using Xunit;

// The image carousel of the sample's Image frame (frame 12, Default renderer); the same frame as a
// DragableAndLightbox gallery on a language switch.
public class ImageCarouselTests
{
	/// <summary>
	/// Matches only controls drawn as textures with that exact texture name.
	/// </summary>
	static ScreenRecord.Control Image(string name)
	{
		return Viewer.Find(c => c.Kind == "Texture" && c.Texture == name);
	}

	[Fact]
	public void ImagePageFillsTheCarouselInIdOrderAndFitsThePortraitInTheTopRect()
	{
		MyModel model = Viewer.OpenPage(12).model;
		ImageCoverFlow flow = model.coverFlow.coverFlow;

		Assert.Same(model.scene.objects.target.GetComponent<ImageCoverFlow>(), flow);
		// Images follow id order, portrait first; the landscape has no addon, hence null.
		Assert.Equal(new[] { "alternator_portrait", "alternator_landscape" }, flow.listItem.Select(i => i.textureName));
		Assert.Equal(new[] { "alternator_detail", null }, flow.listItem.Select(i => i.addonTextureName));
		Assert.Equal("alternator_portrait", flow.getCurrentTexture().name);
		// the hover previews are reduced to their preview rects, not loaded at the image's own size
		Rect vertical = model.display.coverFlowVerticalPreviewRect, horizontal = model.display.coverFlowHorizontalPreviewRect;
		// Preview textures take the rounded size of their preview rects; for example, a rect 80.4
		// wide gives a texture 80 wide.
		Assert.Equal(new[] { Mathf.RoundToInt(vertical.width), Mathf.RoundToInt(vertical.height) }, new[] { flow.listItem[0].minTexture.width, flow.listItem[0].minTexture.height });
		Assert.Equal(new[] { Mathf.RoundToInt(horizontal.width), Mathf.RoundToInt(horizontal.height) }, new[] { flow.listItem[0].minAddonTexture.width, flow.listItem[0].minAddonTexture.height });
		Rect top = model.display.dynTopRect;
		ScreenRecord.Control portrait = Image("alternator_portrait");
		Assert.NotNull(portrait);
		Assert.Equal(8f, portrait.Rect.width, 2);
		Assert.Equal(16f, portrait.Rect.height, 2);
		// The 8 by 16 portrait is centered in dynTopRect: x + 4 (half its width) and y + 8 (half
		// its height) meet the rect's center.
		Assert.Equal(top.x + top.width / 2, portrait.Rect.x + 4f, 2);
		Assert.Equal(top.y + top.height / 2, portrait.Rect.y + 8f, 2);
	}

	[Fact]
	public void AfterAnotherImagePageTheCarouselHoldsOnlyThisPagesImages()
	{
		// The edits turn the Engine_Legend content into an image, gauge_reading, in both
		// languages; gauge_reading must then never show on frame 12's carousel.
		string resources = Viewer.EditedManual("type=\"Legend\" lang=\"eng\" resource=\"Engine_Legend\"", "type=\"Image\" lang=\"eng\" resource=\"gauge_reading\"",
			"type=\"Legend\" lang=\"fr\" resource=\"Engine_Legend\"", "type=\"Image\" lang=\"fr\" resource=\"gauge_reading\"");
		MyController controller = Viewer.OpenPage(12, resources);

		Assert.Same(StateManager.stateImagePannel, Viewer.States(controller).state);
		Assert.Equal(new[] { "alternator_portrait", "alternator_landscape" }, controller.model.coverFlow.coverFlow.listItem.Select(i => i.textureName));
		Player.Frames(300);
		Assert.Null(Image("gauge_reading"));
	}

	[Fact]
	public void EveryFiveSecondsTheCarouselStepsAndWrapsAround()
	{
		MyModel model = Viewer.OpenPage(12).model;

		// 150 frames make one step: the landscape is drawn in dynMiddleHDRect, and another 150
		// frames wrap back to the portrait.
		Player.Frames(150);
		ScreenRecord.Control landscape = Image("alternator_landscape");
		Assert.NotNull(landscape);
		Assert.Null(Image("alternator_portrait"));
		Assert.Equal(model.display.dynMiddleHDRect, landscape.Rect);
		Player.Frames(150);
		Assert.NotNull(Image("alternator_portrait"));
		Assert.Null(Image("alternator_landscape"));
	}

	[Fact]
	public void ClickingADotShowsItsPictureStopsTheSteppingAndTheHoveredDotShowsItsPreview()
	{
		MyModel model = Viewer.OpenPage(12).model;
		Assert.NotNull(Viewer.Find(c => c.Style == "market-shortcut-current"));

		Viewer.Click(Viewer.Find(c => c.Style == "market-shortcut-other"));
		Assert.NotNull(Image("alternator_landscape"));
		Assert.Null(Image("alternator_portrait"));
		// the chosen picture comes to position 0, the other one before it
		Assert.Equal(new[] { -1, 0 }, model.coverFlow.coverFlow.listItem.Select(i => i.position));
		// The preview is found as a texture control with an empty texture name, and it is drawn at
		// the corner of the vertical preview rect.
		Rect preview = Viewer.Find(c => c.Kind == "Texture" && c.Texture == "").Rect;
		Assert.Equal(model.display.coverFlowVerticalPreviewRect.x, preview.x, 2);
		Assert.Equal(model.display.coverFlowVerticalPreviewRect.y, preview.y, 2);

		// 300 frames later the landscape is still shown, so the click stopped the stepping.
		Player.Frames(300);
		Assert.NotNull(Image("alternator_landscape"));
		Assert.Null(Image("alternator_portrait"));
	}

	[Fact]
	public void FullscreenThreeDAreaShowsTheAddonImage()
	{
		Viewer.OpenPage(12);

		Viewer.Click(Viewer.Find(c => c.Style == "dyn-toggle-fullscreen-off"));
		// Thirty frames let the fullscreen layout switch to the addon image.
		Player.Frames(30);

		Assert.NotNull(Image("alternator_detail"));
		Assert.Null(Image("alternator_portrait"));
	}

	[Fact]
	public void LanguageSwitchReloadsTheCarouselForTheNewLanguage()
	{
		MyModel model = Viewer.OpenPage(12).model;
		Player.Frames(150);
		Assert.Equal("alternator_landscape", model.coverFlow.coverFlow.getCurrentTexture().name);

		// A middle click opens the pie menu, which leads to Language and then Français.
		Viewer.Run("click 400 300 middle");
		Viewer.Click(Viewer.Button("Language"));
		Viewer.Click(Viewer.Button("Français"));

		Assert.Equal("fr", model.param.lang);
		ImageCoverFlow flow = model.coverFlow.coverFlow;
		// After the switch the carousel holds two items and starts again at the portrait, with its
		// addon image.
		Assert.Equal(2, flow.size);
		Assert.Equal("alternator_portrait", flow.getCurrentTexture().name);
		Assert.Equal("alternator_detail", flow.getCurrentAddonTexture().name);
	}

	[Fact]
	public void LanguageSwitchLeavesTheLightboxGalleryOnlyTheNewLanguagesImages()
	{
		// Switches frame 12 to the lightbox renderer, and gives French gauge_reading where it had
		// alternator_landscape.
		string resources = Viewer.EditedManual("imageRendererType=\"Default\"", "imageRendererType=\"DragableAndLightbox\"",
			"lang=\"fr\" resource=\"alternator_landscape\"", "lang=\"fr\" resource=\"gauge_reading\"");
		MyModel model = Viewer.OpenPage(12, resources).model;
		Assert.Contains(model.imageData.listImgs, i => i.assetName == "alternator_landscape");

		Viewer.Run("click 400 300 middle");
		Viewer.Click(Viewer.Button("Language"));
		Viewer.Click(Viewer.Button("Français"));

		Assert.Equal("fr", model.param.lang);
		Assert.Contains(model.imageData.listImgs, i => i.assetName == "gauge_reading");
		// The English-only image must be gone from the gallery after the switch.
		Assert.DoesNotContain(model.imageData.listImgs, i => i.assetName == "alternator_landscape");
	}

	[Fact]
	public void LeavingTheImagePageBeforeItIsLoadedRaisesNoError()
	{
		MyController controller = Viewer.OpenPage(11);
		Viewer.RunsWithoutException(() => {
			// next twice, the second press before the image page has loaded
			Rect next = Viewer.Styled("search-next-button").Rect;
			// Input takes screen coordinates, so the button's GUI center is flipped in y.
			Input.SetMousePosition(next.x + next.width / 2, Screen.height - (next.y + next.height / 2));
			for (int i = 0; i < 2; i++) {
				// Each press is held for one frame and released, twice, so the second press
				// arrives before frame 12 has loaded.
				Player.Frames(1);
				Input.SetMouseButton(0, true);
				Player.Frames(1);
				Input.SetMouseButton(0, false);
			}
			Player.Frames(10);

			// Two presses from frame 11 end on frame 13 in the video player state.
			Assert.Equal(13, Viewer.FrameId(controller));
			Assert.Same(StateManager.stateVideoPlayer, Viewer.States(controller).state);
		});
	}

	// Every image page loads the ImageCoverFlow prefab as its target: only a direct call meets a loaded scene without one.
	[Fact]
	public void WithoutATargetTheImageStateUpdatesAndTakesTheLoadedFrameWithoutError()
	{
		MyController controller = Viewer.Start();
		Assert.Null(controller.model.scene.objects.target);
		// The state is built directly, so its onUpdate and then onFrameLoaded meet a scene with no
		// target; neither may throw, and no cover flow may be created.
		IState state = new StateImagePannel(controller.model, controller.view);

		state.onUpdate(controller.model, controller.view);
		state.onFrameLoaded(controller.model, controller.view);
		Assert.Null(controller.model.coverFlow.coverFlow);
	}
}
