using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void ManualLoadsFromAResourcesRootAndStartsOnItsMainCover()
	{
		string root = Viewer.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"),
			"<m3dp type=\"MarketUtil\"><cover><frame id=\"4\" type=\"CoverItem\"/><frame id=\"7\" type=\"MainCover\"/></cover></m3dp>");
		Player.Setup(root, Viewer.NewDataFolder());
		MyModel.M3DP m3dp = new MyModel.M3DP();

		Assert.True(m3dp.init("Manual/manual"));
		Assert.Equal(7, m3dp.getCurrentFrame().id);
		Assert.Equal(M3DP.Frame.Type.MainCover, m3dp.getCurrentFrame().type);
	}

	[Fact]
	public void InitFailsWhenNoManualIsThere()
	{
		Player.Setup(null, Viewer.NewDataFolder());
		UnityEngine.Resources.Roots.Clear();
		UnityEngine.Resources.Roots.Add(Viewer.NewDataFolder());

		Assert.False(new MyModel.M3DP().init("Manual/manual"));
	}

	[Fact]
	public void PlayerStartsOnTheCoverWithTheRestoreAlert()
	{
		MyController controller = Viewer.Start();

		Assert.Equal(M3DP.Frame.Type.MainCover, controller.model.m3dp.getCurrentFrame().type);
		Assert.NotNull(Viewer.Find(c => c.Texture == "cover_background"));
		Assert.NotNull(Viewer.Find(c => c.Texture == "chapter1_thumb"));
		Assert.True(Viewer.Shows("Restore previous session ?"));
		Assert.NotNull(Viewer.Button("Yes"));
		Assert.NotNull(Viewer.Button("No"));
	}

	[Fact]
	public void ZallanexStartsOnItsCoverWithTheReaderMenu()
	{
		MyController controller = Viewer.Start(Viewer.Zallanex);

		Assert.Equal(M3DP.Type.ZallanexTemplate01, controller.model.m3dp.m3dp.type);
		Assert.True(Viewer.Shows("Restore previous session ?"));
		foreach (string menu in new string[] { "menu-general-content", "menu-index", "menu-picture-library", "menu-search" }) {
			Assert.NotNull(Viewer.Find(c => c.Kind == "Button" && c.Style == menu));
		}
	}
}
