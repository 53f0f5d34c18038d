/*
 * Each test opens page 10 and drives it with simulated drags, wheel commands and clicks, then
 * reads the scene through controller.model.scene. Rotation acts on the target, while panning,
 * zooming and viewpoints act on its parent box. So each assert reads the transform that the action
 * under test moves.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Inspecting a 3D model on the MarketUtil sample's Rotate frame (10): rotate, pan, zoom, viewpoints, animation,
// variants and the trigger.
public class ModelTests
{
	/// <summary>
	/// Matches a recorded button by its top-left corner only, within half a unit on each axis. A
	/// rect taken from the display model therefore finds the drawn button even if the two sizes
	/// differ.
	/// </summary>
	static ScreenRecord.Control At(Rect rect)
	{
		return Viewer.Find(c => c.Kind == "Button" && Mathf.Abs(c.Rect.x - rect.x) < 0.5f && Mathf.Abs(c.Rect.y - rect.y) < 0.5f);
	}

	/// <summary>
	/// q and -q are the same rotation, so the absolute dot product is compared with 1. It equals
	/// cos(angle/2) between the two rotations, and the 0.99999 bound lets rotations within about
	/// half a degree count as equal.
	/// </summary>
	static bool Same(Quaternion a, Quaternion b)
	{
		return Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.99999f;
	}

	[Fact]
	public void RotateFrameLoadsItsModelAsTheObservedTargetInItsStartViewOverTheBackground()
	{
		MyModel.Scene scene = Viewer.OpenPage(10).model.scene;

		GameObject target = scene.objects.target;
		Assert.Equal("Engine_Rotate(Clone)", target.name);
		Assert.Same(scene.objects.targetBox.transform, target.transform.parent);
		// The box, not the cloned model, carries the start view's 30-degree yaw.
		Assert.Equal(30f, scene.objects.targetBox.transform.rotation.eulerAngles.y, 2);
		Assert.Equal("bg_studio", scene.CameraBackground.renderer.material.mainTexture.name);
	}

	[Fact]
	public void DragRotatesTheTargetRightDragPansItAndTheWheelZooms()
	{
		MyController controller = Viewer.OpenPage(10);
		MyModel.Scene scene = controller.model.scene;
		Transform target = scene.objects.target.transform, box = scene.objects.targetBox.transform;

		Quaternion before = target.rotation;
		Viewer.Drag(300, 300, 400, 300);
		Assert.False(Same(before, target.rotation));
		Assert.Equal(Vector3.zero, box.position);

		Viewer.Drag(300, 300, 400, 300, "right");
		Assert.True(box.position.x > 0.1f);

		float z = box.position.z;
		Viewer.Run("scroll 300 300 60");
		// At the default zoom speed a 60-unit scroll moves the box 60 / 20 = 3 units toward
		// negative z, scaled by zoomSpeed / defaultZoomSpeed. The opposite scroll must undo it
		// exactly.
		float step = 60f / 20 * (controller.model.param.scene.zoomSpeed / controller.model.param.scene.defaultZoomSpeed);
		Assert.Equal(z - step, box.position.z, 3);
		Viewer.Run("scroll 300 300 -60");
		Assert.Equal(z, box.position.z, 3);
	}

	[Fact]
	public void DragAndWheelDoNotGoTowardsASideWhereTheCameraCannotMove()
	{
		MyController controller = Viewer.OpenPage(10);
		Transform camera = controller.model.scene.mainCamera.transform, target = controller.model.scene.objects.target.transform;
		// Tagged colliders one unit to the camera's left and one unit behind it mark directions
		// the camera may not move toward.
		foreach (Vector3 side in new[] { Vector3.left, Vector3.back }) {
			GameObject wall = new GameObject("Wall");
			wall.tag = "CameraConstraint";
			wall.AddComponent<Collider>();
			wall.transform.position = camera.position + side;
		}

		Quaternion before = target.rotation;
		// The left-to-right drag is refused because of a wall, while the reverse drag still turns
		// the target.
		Viewer.Drag(300, 300, 400, 300);
		Assert.True(Same(before, target.rotation));
		Viewer.Drag(400, 300, 300, 300);
		Assert.False(Same(before, target.rotation));

		Transform box = controller.model.scene.objects.targetBox.transform;
		float z = box.position.z;
		// A negative wheel delta heads toward the wall behind the camera and leaves the depth
		// unchanged. A positive delta still zooms in.
		Viewer.Run("scroll 300 300 -60");
		Assert.Equal(z, box.position.z, 3);
		Viewer.Run("scroll 300 300 60");
		Assert.True(box.position.z < z);
	}

	[Fact]
	public void ViewpointButtonsApplyTheFixedViewAndResetToTheStartView()
	{
		MyController controller = Viewer.OpenPage(10);
		MyModel.Scene scene = controller.model.scene;
		Transform box = scene.objects.targetBox.transform;

		Viewer.Click(At(controller.model.display.povListFirstButtonRect));
		Assert.Equal(90f, box.rotation.eulerAngles.y, 2);
		Assert.True(scene.target.autoXRotation);

		// Reset restores the 30-degree start yaw, turns automatic X rotation off and clears the
		// target's local rotation.
		Viewer.Click(At(controller.model.display.povResetButtonRect));
		Assert.Equal(30f, box.rotation.eulerAngles.y, 2);
		Assert.False(scene.target.autoXRotation);
		Assert.True(Same(Quaternion.identity, scene.objects.target.transform.localRotation));
	}

	[Fact]
	public void AnimationPlayerPlaysPausesAndStopsTheModelsAnimation()
	{
		MyController controller = Viewer.OpenPage(10);
		Animation animation = controller.model.scene.objects.target.animation;
		AnimationState state = null;
		// Keeps the last clip state enumerated. With no clip it stays null and the asserts that
		// read it throw.
		foreach (AnimationState s in animation) { state = s; }

		Viewer.Click(Viewer.Find(c => c.Style == "play-icon"));
		Assert.True(animation.isPlaying);
		Assert.True(state.time > 0f);
		Assert.Equal(1f, state.speed);

		Viewer.Click(Viewer.Find(c => c.Style == "pause-icon"));
		// Pause sets the speed to 0 instead of stopping playback, so the time stays fixed over the
		// next ten frames.
		float time = state.time;
		Player.Frames(10);
		Assert.Equal(0f, state.speed);
		Assert.Equal(time, state.time);

		Viewer.Click(Viewer.Find(c => c.Style == "stop-icon"));
		Assert.False(animation.isPlaying);
		Assert.Equal(0f, state.time);
	}

	[Fact]
	public void SceneSwitchListsTheVariantsAndKeepsOnlyTheChosenOneActive()
	{
		MyController controller = Viewer.OpenPage(10);
		GameObject diesel = controller.model.scene.target.listSwitch.Find(g => g.name == "Engine_Diesel");
		GameObject electric = controller.model.scene.target.listSwitch.Find(g => g.name == "Engine_Electric");
		Assert.True(diesel.active);
		Assert.False(electric.active);

		Viewer.Click(Viewer.Find(c => c.Kind == "SelectionGrid" && c.Text == "Electric"));

		Assert.Equal(1, controller.model.scene.target.switchIndex);
		Assert.False(diesel.active);
		Assert.True(electric.active);
	}

	[Fact]
	public void TriggerStartsTheScreenWhichChangesItsTextureEverySecond()
	{
		MyController controller = Viewer.OpenPage(10);
		// GameObject.Find returns only active objects, so Diesel_Screen must be active when the
		// page opens.
		Renderer screen = GameObject.Find("Diesel_Screen").renderer;
		Assert.Equal("screen_off", screen.material.mainTexture.name);
		ScreenRecord.Control trigger = Viewer.Button(Internationalisation.get("trigger.start_uc"));
		Assert.NotNull(trigger);

		// the variants' row covers the top of the button: press its lower part
		Viewer.Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", trigger.Rect.x + trigger.Rect.width / 2, trigger.Rect.y + trigger.Rect.height - 5));
		Assert.Equal("screen_1", screen.material.mainTexture.name);
		// The first texture still shows after 20 frames and the second shows after 30. This
		// matches a one-second step if frames run at 30 per second.
		Player.Frames(20);
		Assert.Equal("screen_1", screen.material.mainTexture.name);
		Player.Frames(10);
		Assert.Equal("screen_2", screen.material.mainTexture.name);
	}

	[Fact]
	public void AModelWithoutAPivotTurnsUpByItselfWhenItsStartViewAsksForIt()
	{
		// The edited manual names Plain_Rotate, and the prefab written for it has a start view
		// that enables only Y rotation. Ten frames later the box must have turned with no input.
		string root = Viewer.EditedManual("resource=\"Engine_Rotate\"", "resource=\"Plain_Rotate\"");
		Directory.CreateDirectory(Path.Combine(root, "Prefab"));
		File.WriteAllText(Path.Combine(root, "Prefab", "Plain_Rotate.prefab"), "Plain_Rotate #Target Target\n"
			+ "  StartView MyPointOfView(_type=Start, _index=0, _activateXRotation=false, _activateYRotation=true)\n"
			+ "  Body Renderer(material=Material/ModelDefault)\n");
		Transform box = Viewer.OpenPage(10, root).model.scene.objects.targetBox.transform;

		Quaternion before = box.rotation;
		Player.Frames(10);
		Assert.False(Same(before, box.rotation));
	}
}
