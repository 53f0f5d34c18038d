/*
 * Exercises the video page of the sample manual end to end. Each test opens frame 13, or frame 14
 * through frame 13, sometimes on a manual whose content lines EditedManual has rewritten. It then
 * clicks recorded controls and checks the state manager, the movie held by the controller's
 * GUITexture, its AudioSource, and the rects left in the last recorded frame. Preview returns null
 * when a preview was not drawn, and the tests use that to prove previews are hidden.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The video page of the MarketUtil sample (frame 13): previews, playing a movie, its controls, the pie menu.
public class VideoTests
{
	static ScreenRecord.Control Preview(string texture)
	{
		// Finds the first button of the last recorded frame with this texture name, or null if
		// none was drawn.
		return Viewer.Find(c => c.Kind == "Button" && c.Texture == texture);
	}

	static void AssertNear(Rect expected, Rect actual)
	{
		// Each coordinate may differ by 0.01 either way, so float layout results still match; an
		// expected x of 100 accepts 99.99 through 100.01.
		Assert.InRange(actual.x, expected.x - 0.01f, expected.x + 0.01f);
		Assert.InRange(actual.y, expected.y - 0.01f, expected.y + 0.01f);
		Assert.InRange(actual.width, expected.width - 0.01f, expected.width + 0.01f);
		Assert.InRange(actual.height, expected.height - 0.01f, expected.height + 0.01f);
	}

	static MovieTexture Movie(MyController controller)
	{
		// The cast assumes the GUITexture holds a movie; a null texture casts to null rather than
		// throwing.
		return (MovieTexture)controller.GetComponent<GUITexture>().texture;
	}

	[Fact]
	public void TheVideoFrameShowsOnePreviewPerVideoInItsLaidOutRect()
	{
		MyController controller = Viewer.OpenPage(13);

		// The page must be in the video player state before its preview layout means anything.
		Assert.Same(StateManager.stateVideoPlayer, Viewer.States(controller).state);
		AssertNear(controller.model.display.listVideoRect[0], Preview("startup_preview").Rect);
		AssertNear(controller.model.display.listVideoRect[1], Preview("shutdown_preview").Rect);
		// The second preview starts below the first one's bottom edge, so the list is stacked
		// without overlap.
		Assert.True(Preview("shutdown_preview").Rect.y > Preview("startup_preview").Rect.yMax);
	}

	[Fact]
	public void ASingleVideoGetsOneLargePreview()
	{
		string second = "        <content id=\"1\" type=\"Video\" lang=\"eng\" resource=\"shutdown_movie\" designation=\"Vid2\" publicName=\"Shutdown sequence\" />\n";
		string secondPreview = "        <content id=\"1\" type=\"Image\" lang=\"eng\" resource=\"shutdown_preview\" />\n";
		// Edits come as pairs of found text and replacement. Here the second video and both
		// preview lines become the startup preview line alone, leaving frame 13 with one video and
		// one preview.
		string resources = Viewer.EditedManual(second + "        <content id=\"0\" type=\"Image\" lang=\"eng\" resource=\"startup_preview\" />\n" + secondPreview,
			"        <content id=\"0\" type=\"Image\" lang=\"eng\" resource=\"startup_preview\" />\n");
		MyController controller = Viewer.OpenPage(13, resources);

		// With a single video, the preview takes the middle HD rect instead of a list rect.
		AssertNear(controller.model.display.dynButtonMiddleHDRect, Preview("startup_preview").Rect);
		Assert.Null(Preview("shutdown_preview"));
	}

	[Fact]
	public void APreviewPlaysItsMovieAndPlayPauseStopActOnIt()
	{
		MyController controller = Viewer.OpenPage(13);

		// Clicking a preview swaps the preview list for the movie, so the other preview disappears
		// while the movie and its sound play.
		Viewer.Click(Preview("shutdown_preview"));
		Assert.Equal("shutdown_movie", Movie(controller).name);
		Assert.True(Movie(controller).isPlaying);
		Assert.True(controller.GetComponent<AudioSource>().isPlaying);
		Assert.Null(Preview("startup_preview"));

		Viewer.Click(Viewer.Styled("pause-icon"));
		Assert.False(Movie(controller).isPlaying);
		Assert.False(controller.GetComponent<AudioSource>().isPlaying);

		Viewer.Click(Viewer.Styled("play-icon"));
		Assert.True(Movie(controller).isPlaying);

		// After stop, the controls offer play again and no longer offer stop.
		Viewer.Click(Viewer.Styled("stop-icon"));
		Assert.False(Movie(controller).isPlaying);
		Assert.NotNull(Viewer.Styled("play-icon"));
		Assert.Null(Viewer.Styled("stop-icon"));
	}

	[Fact]
	public void TheMovieStopsAtItsEndAndTheMenuButtonReturnsToThePreviews()
	{
		MyController controller = Viewer.OpenPage(13);

		Viewer.Click(Preview("startup_preview"));
		MovieTexture movie = Movie(controller);
		// Steps duration times 30 frames, truncated, plus 5 spare; a 4.05 s movie gives 121 + 5 =
		// 126 frames.
		Player.Frames((int)(movie.duration * 30) + 5);
		Assert.False(movie.isPlaying);
		Assert.NotNull(Viewer.Styled("play-icon"));
		Assert.Null(Viewer.Styled("stop-icon"));

		Viewer.Click(Viewer.Styled("menu-icon"));
		// The menu button clears the GUITexture's texture and brings both previews back.
		Assert.Null(controller.GetComponent<GUITexture>().texture);
		Assert.NotNull(Preview("startup_preview"));
		Assert.NotNull(Preview("shutdown_preview"));
	}

	[Fact]
	public void OpeningThePieMenuPausesTheVideo()
	{
		MyController controller = Viewer.OpenPage(13);
		Viewer.Click(Preview("startup_preview"));

		// A middle click at this point opens the pie menu; the same command later closes it.
		Viewer.Run("click 700 650 middle");
		Assert.True(controller.model.pieMenu.main.isOpen);
		Assert.False(Movie(controller).isPlaying);
		Assert.False(controller.GetComponent<AudioSource>().isPlaying);
		Assert.Null(Viewer.Styled("pause-icon"));

		// Closing the menu leaves the movie paused, and play is offered again.
		Viewer.Run("click 700 650 middle");
		Assert.False(controller.model.pieMenu.main.isOpen);
		Assert.False(Movie(controller).isPlaying);
		Assert.NotNull(Viewer.Styled("play-icon"));
	}

	/// <summary>
	/// The manual line that the next tests replace to turn frame 14 into a video page.
	/// </summary>
	const string Frame14 = "        <content id=\"0\" type=\"Environnement\" lang=\"eng\" resource=\"Harbour_Env\" />\n";

	[Fact]
	public void TheNextVideoPageShowsOnlyItsOwnPreview()
	{
		// Frame 14 gets one video and one preview, both with id 0.
		string resources = Viewer.EditedManual(Frame14, "        <content id=\"0\" type=\"Video\" lang=\"eng\" resource=\"shutdown_movie\" />\n"
			+ "        <content id=\"0\" type=\"Image\" lang=\"eng\" resource=\"shutdown_preview\" />\n");
		MyController controller = Viewer.OpenPage(13, resources);
		Viewer.Click(Preview("startup_preview"));
		MovieTexture played = Movie(controller);
		// Moves on while the startup movie plays; that movie must stop, and frame 14 must show its
		// single preview large.
		Viewer.Click(Viewer.Styled("search-next-button"));
		Player.Frames(10);

		Assert.Equal(14, Viewer.FrameId(controller));
		Assert.Same(StateManager.stateVideoPlayer, Viewer.States(controller).state);
		AssertNear(controller.model.display.dynButtonMiddleHDRect, Preview("shutdown_preview").Rect);
		Assert.Null(Preview("startup_preview"));
		Assert.False(played.isPlaying);
		Assert.Null(Viewer.Styled("pause-icon"));
	}

	[Fact]
	public void AVideoPageAfterAnotherWithUnpairedPreviewsShowsNone()
	{
		// Frame 14 gets two videos but only one preview image.
		string resources = Viewer.EditedManual(Frame14, "        <content id=\"0\" type=\"Video\" lang=\"eng\" resource=\"startup_movie\" />\n"
			+ "        <content id=\"1\" type=\"Video\" lang=\"eng\" resource=\"shutdown_movie\" />\n"
			+ "        <content id=\"0\" type=\"Image\" lang=\"eng\" resource=\"shutdown_preview\" />\n");
		MyController controller = Viewer.OpenPage(14, resources);

		Assert.Same(StateManager.stateVideoPlayer, Viewer.States(controller).state);
		// No textured button at all: the videos without a matching preview set suppress every
		// preview.
		Assert.DoesNotContain(Viewer.Screen, c => c.Kind == "Button" && c.Texture != null);
	}

	[Fact]
	public void VideosWithoutAsManyPreviewsShowNoPreviewAndNoError()
	{
		// Removes the shutdown preview line, so frame 13 keeps two videos but only one preview.
		string resources = Viewer.EditedManual("        <content id=\"1\" type=\"Image\" lang=\"eng\" resource=\"shutdown_preview\" />\n", "");
		// An exception that the viewer only logs would not fail the test; wrapping the steps makes
		// any printed exception fail it.
		Viewer.RunsWithoutException(() => {
			MyController controller = Viewer.OpenPage(13, resources);

			Assert.Same(StateManager.stateVideoPlayer, Viewer.States(controller).state);
			Assert.Null(Preview("startup_preview"));
			Assert.Empty(Viewer.Screen.Where(c => c.Kind == "Button" && c.Texture != null));
		});
	}
}
