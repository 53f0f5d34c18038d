// The host's part of the M3DP viewer (what Unity does in the real app): sets the stand-in up, builds the
// main scene's objects, steps frames and feeds the input read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player
{
	// Builds the objects of the main scene that the scripts find by tag, with their fields set before they
	// wake up (as a loaded scene does); MyController starts on the next frame.
	public static GameObject BuildScene()
	{
		List<GameObject> roots = new List<GameObject>();

		GameObject background = Make("BackgroundDisplayer", "BackgroundDisplayer", null, roots);
		background.AddComponent<Renderer>();

		GameObject mainCamera = Make("MainCamera", "MainCamera", null, roots);
		mainCamera.AddComponent<Camera>();
		mainCamera.transform.position = new Vector3(0, 0, -10);
		// in front of the camera and under it: the camera's zoom (CameraManager.zoomIn/zoomOut) moves its children
		Make("CameraTargetBox", "CameraTargetBox", mainCamera, roots);
		CameraBackgroundColorSwitcher colors = mainCamera.AddComponent<CameraBackgroundColorSwitcher>();
		colors.startChapterId = 1;
		colors.colors = new Color[] { new Color(0.8f, 0.3f, 0.2f, 1), new Color(0.2f, 0.5f, 0.8f, 1), new Color(0.3f, 0.7f, 0.3f, 1) };
		GameObject cameraBackground = Make("CameraBackground", "CameraBackground", mainCamera, roots);
		cameraBackground.AddComponent<Renderer>();
		cameraBackground.AddComponent<CameraBackgroundRenderer>();

		GameObject camera2 = Make("Camera2", "Camera2", null, roots);
		camera2.AddComponent<Camera>();
		camera2.AddComponent<TextCamera>();
		GameObject displayerObject = Make("TextDisplayer", "TextDisplayer", camera2, roots);
		GameObject textRenderer = Make("TextRenderer", "Untagged", displayerObject, roots);
		textRenderer.AddComponent<CCText>();
		textRenderer.AddComponent<HtmlBehaviour>();
		GameObject imageRenderer = Make("ImageRenderer", "Untagged", displayerObject, roots);
		imageRenderer.AddComponent<Renderer>();
		TextDisplayer displayer = displayerObject.AddComponent<TextDisplayer>();
		displayer._textRenderer = textRenderer;
		displayer._imageRenderer = imageRenderer;

		GameObject controller = Make("GameController", "GameController", null, roots);
		controller.AddComponent<MyController>();

		foreach (GameObject root in roots) {
			root.active = true;
		}
		return controller;
	}

	static GameObject Make(string name, string tag, GameObject parent, List<GameObject> roots)
	{
		GameObject obj = new GameObject(name);
		obj.tag = tag;
		if (parent != null) {
			obj.transform.parent = parent.transform;
		}
		else {
			obj.active = false;
			roots.Add(obj);
		}
		return obj;
	}

	// Sets the stand-in up as the player starts: Resources roots, persistent data path, screen size.
	public static void Setup(string resources, string data)
	{
		Host.Reset();
		Resources.Roots.Clear();
		if (resources != null) {
			Resources.Roots.Add(resources);
		}
		Resources.Roots.Add(Path.Combine(SourceRoot(), "src", "Assets", "Resources"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Screen.width = 1280;
		Screen.height = 720;
	}

	// The checkout's root, as the build recorded it.
	public static string SourceRoot()
	{
		foreach (System.Reflection.AssemblyMetadataAttribute meta in typeof(Player).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)) {
			if (meta.Key == "SourceRoot") {
				return meta.Value;
			}
		}
		return Directory.GetCurrentDirectory();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) {
			Host.Step();
		}
	}

	// Mouse at a point given in GUI coordinates (top-left origin), as `screen` lists them.
	static void MoveTo(float x, float y)
	{
		Input.SetMousePosition(x, Screen.height - y);
	}

	static int Button(string[] words, int index)
	{
		string name = words.Length > index ? words[index] : "left";
		return name == "right" ? 1 : name == "middle" ? 2 : 0;
	}

	static float F(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// Runs one command of the player; returns false on quit.
	public static bool Run(string line, TextWriter output)
	{
		string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return true;
		}
		switch (w[0]) {
		case "frames":
			Frames(int.Parse(w[1]));
			break;
		case "click": {
			int button = Button(w, 3);
			MoveTo(F(w[1]), F(w[2]));
			Frames(1);
			Input.SetMouseButton(button, true);
			Frames(1);
			Input.SetMouseButton(button, false);
			Frames(SettleFrames);
			break;
		}
		case "drag": {
			int button = Button(w, 5);
			float x1 = F(w[1]), y1 = F(w[2]), x2 = F(w[3]), y2 = F(w[4]);
			MoveTo(x1, y1);
			Frames(1);
			Input.SetMouseButton(button, true);
			Frames(1);
			for (int i = 1; i <= 10; i++) {
				MoveTo(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
				Frames(1);
			}
			Input.SetMouseButton(button, false);
			Frames(SettleFrames);
			break;
		}
		case "hold":
			MoveTo(F(w[1]), F(w[2]));
			Frames(1);
			Input.SetMouseButton(0, true);
			Frames((int)Math.Ceiling(F(w[3]) * 30));
			Input.SetMouseButton(0, false);
			Frames(SettleFrames);
			break;
		case "scroll":
			MoveTo(F(w[1]), F(w[2]));
			Frames(1);
			Input.SetScroll(F(w[3]));
			Frames(1);
			Frames(SettleFrames);
			break;
		case "type":
			Input.AddText(line.Trim().Substring(4).TrimStart());
			Frames(1);
			break;
		case "key":
			Input.PressKey(w[1]);
			Frames(1);
			break;
		case "screen":
			output.Write(ScreenRecord.Dump());
			break;
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	// Frames run after an input is delivered, so that its effects (coroutines waiting 0.1 s) are on the screen.
	public const int SettleFrames = 6;

	static void Main(string[] args)
	{
		string resources = null;
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".m3dp");
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--resources") {
				resources = Path.GetFullPath(args[i + 1]);
			}
			else if (args[i] == "--data") {
				data = Path.GetFullPath(args[i + 1]);
			}
		}
		Setup(resources, data);
		BuildScene();
		Frames(SettleFrames);
		string line;
		while ((line = Console.ReadLine()) != null && Run(line, Console.Out)) {
		}
	}
}
