/*
 * These tests cover the main pie menu, toggled by a middle click in the 3D area, and the items
 * reached through it: language, settings sliders, saved views and audio. Choose clicks a button by
 * its label, and Slide clicks a slider at a fraction of its length. The settings test points
 * MySettings.XmlFile at its own data folder and restores the shared path in a finally block.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main pie menu on the MarketUtil sample: opening and closing it, the language, settings, saved views and
// sound items.
public class PieMenuTests
{
	/// <summary>
	/// Opens page 11 and clicks the legend's open toggle, so legend rows and their switches are on
	/// screen.
	/// </summary>
	static MyController OpenLegendFrame()
	{
		MyController controller = Viewer.OpenPage(11);
		Viewer.Click(Viewer.Find(c => c.Style == "legend-toggle-open"));
		return controller;
	}

	// A middle click in the 3D area, away from its buttons.
	static void MiddleClick()
	{
		Viewer.Run("click 600 600 middle");
	}

	static void Choose(string text)
	{
		Viewer.Click(Viewer.Button(text));
	}

	// A click at a fraction of a slider's length.
	static void Slide(ScreenRecord.Control slider, float t)
	{
		Rect r = slider.Rect;
		// Clicks on the slider's vertical middle at x = r.x + r.width * t. InvariantCulture keeps
		// a dot as the decimal separator in the command text.
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", r.x + r.width * t, r.y + r.height / 2));
	}

	static bool Same(Quaternion a, Quaternion b)
	{
		// Same check as in ModelTests, but with a looser 0.9999 bound, about 1.6 degrees.
		return Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f;
	}

	static ScreenRecord.Control[] Sliders()
	{
		return Viewer.Screen.Where(c => c.Kind == "Slider").ToArray();
	}

	[Fact]
	public void MiddleClickOpensTheMainPieMenuAnItemExpandsAndMiddleClickOrTheCentreCloseIt()
	{
		PieMenu main = Viewer.OpenPage(10).model.pieMenu.main;

		MiddleClick();
		Assert.True(main.isOpen);
		// Closed sections show the section style. Choosing one switches its button to the plain
		// pie-menu style and shows its sub-items.
		foreach (string item in new string[] { "Language", "Audio", "Settings", "Saved views" }) {
			Assert.Equal("pie-menu-section-button", Viewer.Button(item).Style);
		}

		Choose("Language");
		Assert.Equal("menu.language", main.selection.getName());
		Assert.Equal("pie-menu-button", Viewer.Button("Language").Style);
		Assert.NotNull(Viewer.Button("English"));

		MiddleClick();
		Assert.False(main.isOpen);
		Assert.Null(Viewer.Button("Language"));

		MiddleClick();
		Assert.True(main.isOpen);
		// Clicking the menu's own pie-menu control also closes it.
		Viewer.Click(Viewer.Find(c => c.Style == "pie-menu"));
		Assert.False(main.isOpen);
	}

	[Fact]
	public void ChoosingFrenchTranslatesTheTextTitleLegendRowsAndPieLabels()
	{
		MyController controller = OpenLegendFrame();

		MiddleClick();
		Choose("Language");
		Choose("Français");

		// After French is chosen, the pie labels, title and legend rows appear translated. The
		// rows are checked after the menu is closed again.
		Assert.Equal("fr", controller.model.param.lang);
		Assert.NotNull(Viewer.Button("Langue"));
		Assert.NotNull(Viewer.Button("Vues enregistrées"));
		Assert.True(Viewer.Shows("Pièces du moteur"));
		Assert.True(Viewer.Shows("Ouvrez la légende"));
		MiddleClick();
		Assert.True(Viewer.Shows("Culasse"));
		Assert.True(Viewer.Shows("Carter"));
		Assert.False(Viewer.Shows("Cylinder head"));
	}

	[Fact]
	public void OnlyTheManualsLanguagesAreOffered()
	{
		string root = Viewer.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		string manual = File.ReadAllText(Path.Combine(Player.SourceRoot(), "src", "Assets", "Resources", "Manual", "manual.xml"));
		// Copies the shipped manual with only eng in its lang element, so the language item must
		// offer English but not French.
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), manual.Replace("<lang>eng fr</lang>", "<lang>eng</lang>"));
		Viewer.Start(root);
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter1_thumb"));

		MiddleClick();
		Choose("Language");
		Assert.NotNull(Viewer.Button("English"));
		Assert.Null(Viewer.Button("Français"));
	}

	[Fact]
	public void SettingsSlidersChangeAndPersistTheSensitivitiesWhichTheNextStartReadsBack()
	{
		// settings.xml in this test's own data folder (MySettings.XmlFile is fixed at the first start), so that the
		// sensitivities changed here are not read back by the other tests
		string data = Viewer.NewDataFolder(), shared = MySettings.XmlFile;
		MySettings.XmlFile = Path.Combine(data, "settings.xml");
		try {
			MyModel model = Viewer.OpenPage(10, null, data).model;
			// the first start creates the file and finds what it stores there
			Assert.Equal(model.param.scene.zoomSpeed, model.settings.findFloat(MyModel.Param.Scene.zoomSetting), 3);
			MiddleClick();
			Choose("Settings");

			Slide(Sliders()[0], 0.5f);
			// Halfway along the first slider gives 87.5 for rotateSpeed x and y, while z stays at
			// 50.
			Assert.Equal(87.5f, model.param.scene.rotateSpeed.x, 3);
			Assert.Equal(87.5f, model.param.scene.rotateSpeed.y, 3);
			Assert.Equal(50f, model.param.scene.rotateSpeed.z, 3);
			MySettings file = new MySettings();
			// A fresh MySettings reads the file back, showing the change was written at once. The
			// test expects load to return 0.
			Assert.Equal(0, file.load());
			Assert.Equal(87.5f, file.findVector3(MyModel.Param.Scene.rotateSetting).x, 3);

			Slide(Sliders()[1], 0.25f);
			// A quarter along the second slider sets zoomSpeed to 25.
			Assert.Equal(25f, model.param.scene.zoomSpeed, 3);
			Assert.Equal(0, file.load());
			Assert.Equal(25f, file.findFloat(MyModel.Param.Scene.zoomSetting), 3);

			// A new start with the same data folder reads both values back from the file.
			MyModel restarted = Viewer.Start(null, data).model;
			Assert.Equal(87.5f, restarted.param.scene.rotateSpeed.x, 3);
			Assert.Equal(25f, restarted.param.scene.zoomSpeed, 3);
		}
		finally {
			// The shared path is put back even when an assert fails.
			MySettings.XmlFile = shared;
		}
	}

	[Fact]
	public void SavedViewIsStoredListedRestoresTheTargetAndPartsAndIsDeleted()
	{
		MyModel model = OpenLegendFrame().model;
		Transform target = model.scene.objects.target.transform;
		// Hides and highlights the first legend part and rotates the target, giving a state worth
		// saving.
		Viewer.Click(Viewer.Find(c => c.Style == "legend-switch-visible-off"));
		Assert.True(model.legend.listParts[0].isHidden);
		Viewer.Click(Viewer.Find(c => c.Style == "legend-switch-highlight-off"));
		Assert.True(model.legend.listParts[0].isObjectHighlight);
		Viewer.Run("drag 500 400 600 400");
		Quaternion saved = target.rotation;

		MiddleClick();
		Choose("Saved views");
		// The name field is prefilled with Preset #0, and saving writes that name into preset.xml
		// in the persistent data folder.
		Assert.Equal("Preset #0", Viewer.Find(c => c.Kind == "TextField").Text);
		Choose("Save view");
		Assert.NotNull(Viewer.Button("Preset #0"));
		string file = Path.Combine(Application.persistentDataPath, "preset.xml");
		Assert.Contains("Preset #0", File.ReadAllText(file));

		MiddleClick();
		// Undoes all three changes, so restoring the preset can be seen.
		Viewer.Click(Viewer.Find(c => c.Style == "legend-switch-visible-on"));
		Assert.False(model.legend.listParts[0].isHidden);
		Viewer.Click(Viewer.Find(c => c.Style == "legend-switch-highlight-on"));
		Assert.False(model.legend.listParts[0].isObjectHighlight);
		Viewer.Run("drag 500 400 500 300");
		Assert.True(!Same(saved, target.rotation));

		MiddleClick();
		Choose("Saved views");
		// Choosing the preset restores the rotation and both part flags. Delete then removes the
		// preset from the list and from the file.
		Choose("Preset #0");
		Assert.True(Same(saved, target.rotation));
		Assert.True(model.legend.listParts[0].isHidden);
		Assert.True(model.legend.listParts[0].isObjectHighlight);

		Choose("Delete");
		Assert.Null(Viewer.Button("Preset #0"));
		Assert.DoesNotContain("Preset #0", File.ReadAllText(file));
	}

	[Fact]
	public void MuteSwitchPausesTheSoundAndTheVolumeSliderSetsIt()
	{
		Viewer.OpenPage(10);
		// AudioListener.pause is static, so it is cleared first to start from a known state.
		AudioListener.pause = false;
		MiddleClick();
		Choose("Audio");

		Choose("Mute");
		Assert.True(AudioListener.pause);
		Choose("Unmute");
		Assert.False(AudioListener.pause);

		// Halfway along the volume slider gives a volume of 0.5.
		Slide(Sliders()[0], 0.5f);
		Assert.Equal(0.5f, AudioListener.volume, 3);
	}
}
