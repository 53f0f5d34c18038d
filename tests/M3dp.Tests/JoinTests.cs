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
}
