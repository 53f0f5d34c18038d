using UnityEngine;
using Xunit;

public class JoinTests
{
	[Fact]
	public void MyControllerEntersTheCoverStateThroughTheStateManager()
	{
		MyController controller = Viewer.Start();

		Assert.Same(StateManager.stateCover, Viewer.States(controller).state);
		Assert.Same(StateManager.stateCover, Viewer.States(controller).pendingState);
	}

	[Fact]
	public void SearchFindsKeywordsInTheFrameTextsAndImagesByRelevanceAndFiltersThem()
	{
		MyController controller = Viewer.Start();
		SearchEngine search = controller.model.search;

		controller.StartCoroutine(search.findbyKeyword(SearchEngine.textFieldToKeywords("Engine, coolant alternator")));
		Player.Frames(3);

		Assert.Equal(SearchEngine.State.SearchFinished, search.state);
		Assert.Equal(20, search.SearchResults[0].frameId);
		Assert.Equal(2, search.SearchResults[0].relevance);
		Assert.Contains(search.SearchResults, r => r.frameId == 10 && r.relevance == 1);
		Assert.Contains(search.SearchResults, r => r.text == "Alternator side" && r.friendFilter == SearchEngine.FilterType.Image);
		Assert.DoesNotContain(search.SearchResults, r => r.frameId == 21);
		search.filter = SearchEngine.FilterType.Image;
		Assert.Equal("2 results", search.getStateString());
	}

	[Fact]
	public void DraggingTheSeparatorMovesTheBorderOfTheDataColumn()
	{
		MyController controller = Viewer.Start();
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter2_thumb"));
		MyModel.Display display = controller.model.display;
		float border = display.dataMiddleRect.x;
		ScreenRecord.Control separator = Viewer.Find(c => c.Style == "vertical-separator");
		Assert.NotNull(separator);

		float x = separator.Rect.x + separator.Rect.width / 2, y = separator.Rect.y + separator.Rect.height / 2;
		Viewer.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {1}", x, y, x - 200));

		Assert.InRange(display.dataMiddleRect.x, border - 201, border - 199);
		Assert.InRange(controller.model.scene.camera2.camera.rect.x * Screen.width, border - 201, border - 199);
	}
}
