/*
 * These tests cover starting the reader: loading a manual from a resources root, failing when none
 * exists, the opening cover and restore alert for both sample manuals, and copying manual items.
 * The first two set up Player and the Resources roots directly and call MyModel.M3DP.init. The
 * others start through Viewer.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void ManualLoadsFromAResourcesRootAndStartsOnItsMainCover()
	{
		string root = Viewer.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		// The cover lists a CoverItem before the MainCover, yet init must start on the MainCover,
		// frame 7.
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
		// The resources roots are replaced by one empty folder, so no manual can be found.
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

	[Fact]
	public void CopiesAndReferencesOfTheManualsItemsKeepTheirDataAndANewParentFrameIsAddedOnce()
	{
		M3DP manual = M3DP.loadFromText(File.ReadAllText(Path.Combine(Player.SourceRoot(), "src", "Assets", "Resources", "Manual", "manual.xml")));
		// A text reference built from frame 11 reports page id 2.
		Assert.Equal(2, new M3DP.Frame.TextReference(manual.getFrame(11)).framePageId);

		M3DP.Frame.Question question = manual.getFrame(16).questions[0];
		// A new answer on a copied question gets an id that none of the original's answers has.
		M3DP.Frame.Question.Answer added = new M3DP.Frame.Question(question).createAnswer();
		Assert.DoesNotContain(question.answers, a => a.id == added.id);

		M3DP.Legend.Part part = manual.legends[0].parts[0];
		// The copy keeps a changed referenceType along with the name.
		part.referenceType = M3DP.Legend.Part.ReferenceType.Url;
		M3DP.Legend.Part copy = new M3DP.Legend.Part(part);
		Assert.Equal(M3DP.Legend.Part.ReferenceType.Url, copy.referenceType);
		Assert.Equal("head", copy.name);

		int count = manual.frames.Count, next = manual.nextFrameId;
		// createParentFrame adds one frame and takes nextFrameId as its id. It also advances
		// nextFrameId by one and connects only to frame 11.
		M3DP.Frame parent = manual.createParentFrame(11);
		Assert.Equal(count + 1, manual.frames.Count);
		Assert.Equal(new int[] { next, next + 1 }, new int[] { parent.id, manual.nextFrameId });
		Assert.Equal(new int[] { 11 }, parent.connections.ConvertAll(c => c.frame_id).ToArray());
	}
}
