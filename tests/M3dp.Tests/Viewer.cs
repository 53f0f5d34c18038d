using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the viewer as the player does (stand-in set up, main scene built, frames stepped) and drives it
// with the player's own commands.
public static class Viewer
{
	/// <summary>
	/// A null data gets a new empty folder, so settings never carry over between tests unless a
	/// test passes the same folder again.
	/// </summary>
	public static MyController Start(string resources = null, string data = null)
	{
		data = data ?? NewDataFolder();
		Player.Setup(resources, data);
		// the settings file path and the static events live as long as the process: start as a fresh one
		MySettings.XmlFile = data + @"/settings.xml";
		foreach (System.Reflection.FieldInfo handlers in new System.Reflection.FieldInfo[] {
			typeof(MyModel.Alert).GetField("OnOk", Static), typeof(MyModel.Alert).GetField("OnCancel", Static),
			typeof(ActionResolver).GetField("OnAllResolved", Static), typeof(ActionResolver).GetField("OnResolvedUnusedAction", Static) }) {
			// These static handlers outlive the controller that subscribed them; left set, a
			// former test's handlers would fire in this one. This process-wide state is also why
			// test parallelization is disabled.
			handlers.SetValue(null, null);
		}
		GameObject controller = Player.BuildScene();
		Player.Frames(Player.SettleFrames);
		return controller.GetComponent<MyController>();
	}

	const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;

	public static string NewDataFolder()
	{
		// A new GUID per call, so no two callers ever share a folder.
		string dir = Path.Combine(Path.GetTempPath(), "m3dp-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// A resources root holding the MarketUtil sample manual with edits: each text found, then its replacement.
	public static string EditedManual(params string[] edits)
	{
		string root = NewDataFolder();
		string text = File.ReadAllText(Path.Combine(Player.SourceRoot(), "src", "Assets", "Resources", "Manual", "manual.xml"));
		// Edits come in pairs: found text, then replacement. An odd count throws on the last one.
		// Contains fails the test when a text is no longer in the manual, so a stale edit cannot
		// silently do nothing.
		for (int i = 0; i < edits.Length; i += 2) {
			Assert.Contains(edits[i], text);
			// Replace changes every occurrence, not only the first.
			text = text.Replace(edits[i], edits[i + 1]);
		}
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), text);
		return root;
	}

	public static string Zallanex
	{
		get { return Path.Combine(Player.SourceRoot(), "player", "zallanex"); }
	}

	public static void Run(string command)
	{
		Player.Run(command, TextWriter.Null);
	}

	public static List<ScreenRecord.Control> Screen
	{
		get { return ScreenRecord.LastFrame; }
	}

	public static ScreenRecord.Control Find(Func<ScreenRecord.Control, bool> match)
	{
		return Screen.FirstOrDefault(match);
	}

	public static ScreenRecord.Control Button(string text)
	{
		return Find(c => c.Kind == "Button" && c.Text == text);
	}

	public static bool Shows(string text)
	{
		return Screen.Any(c => c.Text != null && c.Text.Contains(text));
	}

	public static void Click(ScreenRecord.Control control, string button = "left")
	{
		Assert.NotNull(control);
		Rect r = control.Rect;
		// Clicks the centre of the control. For example, x 100, width 50, y 20, height 30 gives
		// "click 125 35 left". The invariant culture keeps a dot as the decimal separator whatever
		// the machine's locale.
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1} {2}", r.x + r.width / 2, r.y + r.height / 2, button));
	}

	public static void Drag(float x1, float y1, float x2, float y2, string button = "left")
	{
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} {4}", x1, y1, x2, y2, button));
	}

	public static ScreenRecord.Control Styled(string style)
	{
		return Find(c => c.Kind == "Button" && c.Style == style);
	}

	public static int FrameId(MyController controller)
	{
		return controller.model.m3dp.getCurrentFrame().id;
	}

	public static StateManager States(MyController controller)
	{
		// Reads a private field by name; if it is renamed, GetField returns null and this throws.
		return (StateManager)typeof(MyController).GetField("_stateManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
	}

	// A page of the MarketUtil sample's chapter 1, reached as a user does: No to the restore alert, the
	// chapter 1 thumbnail, then next up to the frame; then 10 frames, so that the page is loaded.
	public static MyController OpenPage(int frameId, string resources = null, string data = null)
	{
		MyController controller = Start(resources, data);
		DismissRestore();
		Click(Find(c => c.Texture == "chapter1_thumb"));
		// There is no step limit: the loop ends only when the id matches or when Click fails on a
		// missing next button.
		while (FrameId(controller) != frameId) {
			Click(Styled("search-next-button"));
		}
		Player.Frames(10);
		return controller;
	}

	// Answers the start alert "Restore previous session ?" with No.
	public static void DismissRestore()
	{
		Click(Button("No"));
	}

	// Runs the steps with the console captured, and asserts that they printed no exception.
	public static void RunsWithoutException(System.Action steps)
	{
		StringWriter console = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(console);
		try {
			steps();
		}
		finally {
			// Restored even when the steps throw, so later tests print to the real console again.
			Console.SetOut(stdout);
		}
		// Any printed text containing "Exception" fails, whether or not it was caught.
		Assert.DoesNotContain("Exception", console.ToString());
	}
}
