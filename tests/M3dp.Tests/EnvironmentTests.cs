/*
 * Tests movement through the 3D harbour environment of frame 14 with the Viewer's scripted input
 * commands ("drag", "hold", "click") and Player.Frames to advance time. Small helpers read the
 * main camera position, compare vectors within 0.01 units, and convert between world, screen and
 * GUI points. In those conversions GUI y grows downward while Unity's screen y grows upward. One
 * test writes its own manual plus a text prefab holding only a sea collider, to check how the
 * camera moves when the environment has no boat.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Moving through the harbour environment (frame 14, Prefab/Harbour_Env) with the boat and fly controllers.
public class EnvironmentTests
{
	static void Run(string format, params object[] args)
	{
		// Invariant culture keeps float coordinates written with a dot whatever the machine's
		// culture, so 350.5 stays "350.5" rather than "350,5".
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, format, args));
	}

	static Vector3 Camera(MyModel model)
	{
		return model.scene.mainCamera.transform.position;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
	}

	// GUI point (top-left origin) of a world position seen by the main camera.
	static Vector2 OnScreen(MyModel model, Vector3 world)
	{
		Vector3 s = model.scene.mainCamera.camera.WorldToScreenPoint(world);
		// WorldToScreenPoint measures y from the bottom; subtracting it from Screen.height flips
		// it, so screen y 100 on a 768-pixel-tall screen becomes GUI y 668.
		return new Vector2(s.x, Screen.height - s.y);
	}

	static Vector3 WaterUnder(MyModel model, float x, float y)
	{
		RaycastHit hit;
		// Flips the GUI point back to screen space and casts up to 1000 units; the assert fails
		// the test if the point is not over any collider.
		Assert.True(Physics.Raycast(model.scene.mainCamera.camera.ScreenPointToRay(new Vector3(x, Screen.height - y, 0)), out hit, 1000f));
		return hit.point;
	}

	[Fact]
	public void HarbourGivesItsSkyboxToTheCameraAndItsBoatToTheControllerManager()
	{
		MyModel model = Viewer.OpenPage(14).model;

		// The state manager is read from the private _stateManager field by reflection, to check
		// that the environment state is active.
		Assert.Same(StateManager.stateEnv, ((StateManager)typeof(MyController).GetField("_stateManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model.controller)).state);
		Skybox sky = model.scene.mainCamera.GetComponent<Skybox>();
		Assert.NotNull(sky);
		Assert.Equal("HarbourSky", sky.material.name);
		// The active controller is likewise read from the private _currentController field.
		object current = typeof(MyModel.Scene.ControllerManager).GetField("_currentController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model.scene.control);
		Assert.IsType<BoatController>(current);
		Assert.Same(model.scene.control.Boat, current);
		// Two fixed viewpoints (Boat_FixedView, Boat_BridgeView) and one following viewpoint
		// (Boat_FollowView), the ones the viewpoint test cycles through.
		Assert.Equal(2, model.scene.control.fixedViewPointCount);
		Assert.Equal(1, model.scene.control.followingViewPointCount);
		Assert.Equal("Boat", model.scene.cameras.stickedGameObject.name);
		Near(GameObject.Find("Boat_FixedView").transform.position, Camera(model));
	}

	[Fact]
	public void HoldingOnTheWaterSteersTheBoatTowardThePoint()
	{
		MyModel model = Viewer.OpenPage(14).model;
		Transform boat = model.scene.cameras.stickedGameObject.transform;
		// The water point is fixed before the hold, so distance is measured to one world point
		// rather than to wherever the ray later hits.
		Vector3 point = WaterUnder(model, 350, 400);
		float before = Vector3.Distance(boat.position, point);

		Viewer.Run("hold 350 400 1");

		// The boat must get at least one unit closer to the point.
		Assert.True(Vector3.Distance(boat.position, point) < before - 1f);
		// The heading must differ from 180 degrees at one decimal place.
		Assert.NotEqual(180f, boat.rotation.eulerAngles.y, 1);
	}

	[Fact]
	public void DraggingOnTheWaterSteersTheBoat()
	{
		MyModel model = Viewer.OpenPage(14).model;
		Vector3 start = Camera(model);

		Viewer.Run("drag 300 500 340 500");

		// The boat is observed through the camera: its z rising shows the boat moved.
		Assert.True(Camera(model).z > start.z);
	}

	[Fact]
	public void RightDragLooksAroundWithoutMoving()
	{
		MyModel model = Viewer.OpenPage(14).model;
		Vector3 start = Camera(model);

		// The trailing "right" makes this a right-button drag: the rotation must change while the
		// position stays within 0.01.
		Viewer.Run("drag 300 300 400 300 right");

		Assert.NotEqual(0f, model.scene.mainCamera.transform.rotation.eulerAngles.y, 1);
		Near(start, Camera(model));
	}

	[Fact]
	public void WithoutAPlayerTheCameraFlies()
	{
		string root = Viewer.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		Directory.CreateDirectory(Path.Combine(root, "Prefab"));
		// The text prefab gives Open_Env only a 400 by 400 sea collider, so frame 10 loads an
		// environment with no boat.
		File.WriteAllText(Path.Combine(root, "Prefab", "Open_Env.prefab"), "Open_Env #Environnement\n  Sea Collider(size=400 0.2 400)\n");
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"),
			"<m3dp type=\"MarketUtil\"><lang>eng</lang><defaultLanguage>eng</defaultLanguage><cover>" +
			"<frame id=\"1\" type=\"MainCover\"><dataImages><image lang=\"eng\" resource=\"cover_background\" position=\"0\"/></dataImages></frame>" +
			"<frame id=\"2\" pageId=\"1\" chapterId=\"1\" type=\"CoverItem\"><dataImages><image lang=\"eng\" resource=\"chapter1_thumb\" position=\"0\"/></dataImages>" +
			"<connections><connection frame_id=\"10\"/></connections></frame></cover><frames>" +
			"<frame id=\"10\" pageId=\"1\" chapterId=\"1\" type=\"Normal\"><contents><content id=\"0\" type=\"Environnement\" lang=\"eng\" resource=\"Open_Env\"/></contents></frame>" +
			"</frames></m3dp>");
		MyModel model = Viewer.Start(root).model;
		Viewer.DismissRestore();
		Viewer.Click(Viewer.Find(c => c.Texture == "chapter1_thumb"));
		// Ten frames let the environment load before the start position is read.
		Player.Frames(10);
		Assert.Equal(10, model.m3dp.getCurrentFrame().id);
		Vector3 start = Camera(model);

		// A 100 px right-to-left drag must move the camera more than one unit toward negative x,
		// at an unchanged height.
		Viewer.Run("drag 400 300 300 300");

		// Without a boat there are no viewpoints to step through, so no "Next fixed" button.
		Assert.Null(Viewer.Button("Next fixed"));
		Assert.True(Camera(model).x < start.x - 1f, "" + Camera(model) + start);
		Assert.Equal(start.y, Camera(model).y, 3);
	}

	[Fact]
	public void NextFixedAndNextFollowingMoveTheCameraThroughTheViewpoints()
	{
		MyModel model = Viewer.OpenPage(14).model;

		Viewer.Click(Viewer.Button("Next fixed"));
		Near(GameObject.Find("Boat_BridgeView").transform.position, Camera(model));
		Viewer.Click(Viewer.Button("Next fixed"));
		Near(GameObject.Find("Boat_FixedView").transform.position, Camera(model));
		Viewer.Click(Viewer.Button("Next following"));
		Near(GameObject.Find("Boat_FollowView").transform.position, Camera(model));
		Assert.Equal(Controllable.ViewPointType.Following, model.scene.control.viewPointType);
	}

	[Fact]
	public void AutoForwardMovesTheBoatUntilStopped()
	{
		MyModel model = Viewer.OpenPage(14).model;
		Vector3 start = Camera(model);

		Viewer.Click(Viewer.Button("AutoForward"));
		// After 30 frames of auto-forward the camera must be more than 5 units further in z.
		Player.Frames(30);
		Assert.True(Camera(model).z > start.z + 5f);
		Viewer.Click(Viewer.Button("Stop AutoForward"));
		Vector3 stopped = Camera(model);
		Player.Frames(30);

		Assert.False(model.scene.control.autoForward);
		Near(stopped, Camera(model));
		Assert.NotNull(Viewer.Button("AutoForward"));
	}

	[Fact]
	public void TappingTheLighthouseStartsItsActivator()
	{
		MyModel model = Viewer.OpenPage(14).model;
		Viewer.Click(Viewer.Button("Next fixed"));
		GameObject lighthouse = GameObject.Find("Lighthouse");
		Vector2 p = OnScreen(model, lighthouse.transform.position);

		// This click passes the mirrored y (Screen.height - p.y), so it lands away from the
		// lighthouse and must leave the lamp off; only the next click hits it.
		Run("click {0} {1}", p.x, Screen.height - p.y);
		Assert.Equal("lamp_off", lighthouse.renderer.material.mainTexture.name);
		Run("click {0} {1}", p.x, p.y);

		Assert.Equal("lamp_on", lighthouse.renderer.material.mainTexture.name);
		// 35 frames later the activator has turned the lamp off again.
		Player.Frames(35);
		Assert.Equal("lamp_off", lighthouse.renderer.material.mainTexture.name);
	}
}
