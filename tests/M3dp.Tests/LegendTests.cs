/*
 * Tests the legend of frame 11. Its rows come from the manual's parts, labelled in the current
 * language. Switches hide a row's objects by giving them LegendInvisibleMaterial, or highlight
 * them through a HighlightableObject component. A row's next button opens a hotspot view, and a
 * long press on a part isolates it. Helpers find a row's switches by matching the y of its label.
 * Two tests call MyModel.Legend and MyModel.Popup directly, without starting a viewer.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The legend of a labelled model on the MarketUtil sample's Legend frame (frame 11, Engine_Legend).
public class LegendTests
{
	static void OpenLegend()
	{
		Viewer.Click(Viewer.Find(c => c.Style == "legend-toggle-open"));
	}

	// The control of the given style drawn on the same line as a legend row's label.
	static ScreenRecord.Control RowControl(string label, string style)
	{
		// The row must exist; the switch lookup itself may return null, which lets callers assert
		// that a switch is absent.
		ScreenRecord.Control row = Viewer.Find(c => c.Text == label && c.Style == "legend-item");
		Assert.NotNull(row);
		// Needs an exact y match, so only controls laid out on the very same line are found.
		return Viewer.Find(c => c.Style == style && c.Rect.y == row.Rect.y);
	}

	static string Material(string name)
	{
		return GameObject.Find(name).renderer.material.name;
	}

	[Fact]
	public void LegendHasOneRowPerPartLabelledInTheLanguageAndLinkedToItsObjects()
	{
		MyController controller = Viewer.OpenPage(11);
		MyModel.Legend legend = controller.model.legend;

		Assert.Equal(new[] { "Cylinder head", "Crank case" }, legend.listParts.Select(p => p.label));
		Assert.Equal(new[] { "Head_Cover", "Head_Valves" }, legend.listParts[0].parts.Select(p => p.gameObject.name));
		// Part objects sit two levels below the loaded target.
		Assert.Same(controller.model.scene.objects.target, legend.listParts[1].parts[1].gameObject.transform.parent.parent.gameObject);

		// Setting the language directly and waiting two frames is enough for the rows to be
		// relabelled.
		controller.model.param.lang = "fr";
		Player.Frames(2);
		OpenLegend();
		Assert.NotNull(Viewer.Find(c => c.Text == "Culasse" && c.Style == "legend-item"));
		Assert.NotNull(Viewer.Find(c => c.Text == "Carter" && c.Style == "legend-item"));
	}

	[Fact]
	public void LegendFrameShowsItsOwnText()
	{
		Viewer.OpenPage(11);

		Assert.True(Viewer.Shows("Open the legend to hide or highlight"));
		Assert.False(Viewer.Shows("Drag to rotate"));
	}

	[Fact]
	public void RowSwitchesHideAndHighlightThePartObjects()
	{
		Viewer.OpenPage(11);
		OpenLegend();

		Viewer.Click(RowControl("Cylinder head", "legend-switch-visible-off"));
		Assert.Equal("LegendInvisibleMaterial", Material("Head_Cover"));
		Assert.Equal("LegendInvisibleMaterial", Material("Head_Valves"));
		// Parts of other rows keep a material whose name begins with ModelDefault; StartsWith
		// allows a suffix after it.
		Assert.StartsWith("ModelDefault", Material("Oil_Pan"));
		Viewer.Click(RowControl("Cylinder head", "legend-switch-visible-on"));
		Assert.StartsWith("ModelDefault", Material("Head_Cover"));

		Viewer.Click(RowControl("Crank case", "legend-switch-highlight-off"));
		Assert.True(GameObject.Find("Crank_Shaft").GetComponent<HighlightableObject>().IsOn);
		Assert.True(GameObject.Find("Oil_Pan").GetComponent<HighlightableObject>().IsOn);
		// Highlighting adds the component only to the row's own objects, and switching it off
		// removes it again.
		Assert.Null(GameObject.Find("Head_Cover").GetComponent<HighlightableObject>());
		Viewer.Click(RowControl("Crank case", "legend-switch-highlight-on"));
		Assert.Null(GameObject.Find("Crank_Shaft").GetComponent<HighlightableObject>());
	}

	[Fact]
	public void NextButtonOpensTheHotspotViewAndItsStripSwitchesPart()
	{
		Viewer.OpenPage(11);
		OpenLegend();

		Viewer.Click(RowControl("Cylinder head", "legend-button-next"));
		Assert.NotNull(Viewer.Find(c => c.Text == "Cylinder head" && c.Style == "popup-title"));
		Assert.True(Viewer.Shows("The cylinder head holds the valves"));
		Assert.NotNull(Viewer.Find(c => c.Texture == "legend_head" && c.Style == "popup-image"));
		Assert.Null(Viewer.Find(c => c.Style == "legend-item"));
		// Opening a row's hotspot view also highlights that row's objects.
		Assert.True(GameObject.Find("Head_Cover").GetComponent<HighlightableObject>().IsOn);

		Viewer.Click(Viewer.Find(c => c.Style == "market-shortcut-other"));
		Assert.NotNull(Viewer.Find(c => c.Text == "Crank case" && c.Style == "popup-title"));
		Assert.NotNull(Viewer.Find(c => c.Texture == "legend_crank"));
	}

	[Fact]
	public void HotspotBackReturnsToTheLegendAndCloseClosesBoth()
	{
		MyController controller = Viewer.OpenPage(11);
		OpenLegend();
		Viewer.Click(RowControl("Crank case", "legend-button-next"));

		Viewer.Click(Viewer.Find(c => c.Style == "legend-button-back"));
		Assert.Null(Viewer.Find(c => c.Style == "popup-title"));
		Assert.NotNull(RowControl("Crank case", "legend-button-next"));
		// Going back removes the highlight the hotspot view added.
		Assert.Null(GameObject.Find("Oil_Pan").GetComponent<HighlightableObject>());

		Viewer.Click(RowControl("Crank case", "legend-button-next"));
		Viewer.Click(Viewer.Find(c => c.Style == "legend-toggle-close"));
		Assert.False(controller.model.hotspot.isOpened);
		Assert.Null(Viewer.Find(c => c.Style == "legend-item"));
		Assert.NotNull(Viewer.Find(c => c.Style == "legend-toggle-open"));
	}

	[Fact]
	public void LongPressOnAPartIsolatesIt()
	{
		MyController controller = Viewer.OpenPage(11);
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("Cylinder_Head").transform.position);

		// The point is flipped to GUI y for the hold command; the 2 is the command's last
		// argument.
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, "hold {0} {1} 2", p.x, Screen.height - p.y));

		Assert.True(controller.model.legend.modeOnlyUActive);
		Assert.NotNull(Viewer.Find(c => c.Text == "Cylinder head" && c.Style == "popup-title"));
		Assert.StartsWith("ModelDefault", Material("Head_Cover"));
		Assert.Equal("LegendInvisibleMaterial", Material("Crank_Shaft"));
		Assert.Equal("LegendInvisibleMaterial", Material("Oil_Pan"));
		OpenLegend();
		// While a part is isolated, other rows show no visibility switch.
		Assert.Null(RowControl("Crank case", "legend-switch-visible-off"));

		Viewer.Click(Viewer.Button("X"));
		Assert.Null(Viewer.Find(c => c.Style == "popup-title"));
		Assert.False(controller.model.legend.modeOnlyUActive);
		Assert.StartsWith("ModelDefault", Material("Oil_Pan"));
		Assert.NotNull(RowControl("Crank case", "legend-switch-visible-off"));
	}

	[Fact]
	public void RowWithoutObjectsIsListedWithoutSwitches()
	{
		string root = Viewer.NewDataFolder();
		string manual = File.ReadAllText(Path.Combine(Player.SourceRoot(), "src", "Assets", "Resources", "Manual", "manual.xml"));
		// Adds a Flywheel part, inserted before the last closing parts tag, whose only entry
		// Flywheel_Disc matches no object in the model.
		manual = manual.Insert(manual.LastIndexOf("</parts>"),
			"<part entitle=\"Flywheel\"><parts><part entitle=\"Flywheel_Disc\" /></parts><titles><title lang=\"eng\">Flywheel</title></titles></part>");
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), manual);
		Viewer.OpenPage(11, root);
		OpenLegend();

		Assert.NotNull(Viewer.Find(c => c.Text == "Flywheel" && c.Style == "legend-item"));
		Assert.Null(RowControl("Flywheel", "legend-switch-visible-off"));
		Assert.Null(RowControl("Flywheel", "legend-switch-highlight-off"));
		Viewer.Click(RowControl("Crank case", "legend-switch-visible-off"));
		Assert.Equal("LegendInvisibleMaterial", Material("Oil_Pan"));
		Assert.StartsWith("ModelDefault", Material("Head_Cover"));
	}

	[Fact]
	public void HighlightingOnlyOneLabelByItsObjectNameClearsTheOthers()
	{
		MyModel.Legend legend = new MyModel.Legend();
		MyModel.Legend.Part head = legend.addPart("Cylinder_Head", "Cylinder head"), crank = legend.addPart("Crank_Case", "Crank case");
		crank.isLabelHighlight = true;

		// OnlyOne, keyed by the object name Cylinder_Head, must mark the head label and clear the
		// crank label set just before.
		legend.hightlightPartLabelFromEntitle(MyModel.Legend.HighlightMode.OnlyOne, "Cylinder_Head");

		Assert.True(head.isLabelHighlight);
		Assert.False(crank.isLabelHighlight);
	}

	[Fact]
	public void ClosingOnePopupKeepsTheOtherOpenWindowsShown()
	{
		MyModel.Popup popup = new MyModel.Popup();
		int first = popup.createWindow(), second = popup.createWindow();
		popup.openWindow(first);
		popup.openWindow(second);

		popup.closeWindow(first);

		// Only the second window is left open.
		Assert.Equal(new MyModel.Popup.Window[] { popup.find(second) }, popup.findOpenWindow());
	}

	[Fact]
	public void LeavingTheLegendPageClosesTheLegendWhichSetInOpens()
	{
		MyController controller = Viewer.OpenPage(11);
		OpenLegend();
		Viewer.Click(Viewer.Styled("search-next-button"));
		Player.Frames(10);
		Viewer.Click(Viewer.Styled("search-back-button"));
		Player.Frames(10);
		Assert.Null(Viewer.Find(c => c.Style == "legend-item"));

		// setIn puts the legend panel back in by a direct call, after the page round trip closed
		// it.
		controller.model.display.setIn(controller.model, controller.view.legendPannel, controller.view.legendPannel.Pannel);
		Player.Frames(2);
		Assert.True(controller.model.display.isComponentFullscreen(controller.view.legendPannel));
		Assert.NotNull(Viewer.Find(c => c.Text == "Cylinder head" && c.Style == "legend-item"));
	}
}
