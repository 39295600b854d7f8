using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Isometric_Camera_Tests {

	private static Combat_Camera make_combat_camera(out Camera unity_camera) {
		GameObject rig = new GameObject("camera_rig");
		unity_camera = new GameObject("gameplay_camera").AddComponent<Camera>();
		unity_camera.transform.SetParent(rig.transform, false);
		Isometric_Camera iso_camera = rig.AddComponent<Isometric_Camera>();

		GameObject holder = new GameObject("combat_camera");
		// The holder stays inactive while the private fields are set. Unity delays Awake and
		// OnEnable until activation, so they see these values.
		holder.SetActive(false);
		Combat_Camera combat_camera = holder.AddComponent<Combat_Camera>();
		// An empty array of the non-public nested Camera_Mode_Definition type, which has to be
		// built through reflection.
		Test_Board.set(combat_camera, "m_camera_mode_definitions", Array.CreateInstance(typeof(Combat_Camera).GetNestedType("Camera_Mode_Definition", BindingFlags.NonPublic), 0));
		Test_Board.set(combat_camera, "m_iso_camera", iso_camera);
		Test_Board.set(combat_camera, "m_min_zoom_factor", 2f);
		Test_Board.set(combat_camera, "m_max_zoom_factor", 20f);
		holder.SetActive(true);
		return combat_camera;
	}

	private static void run_frames(int count) {
		for (int i = 0; i < count; i++) {
			Player_Loop.run_frame(0.1f);
		}
	}

	[Fact]
	public void combat_camera_turns_zooms_and_pans_the_rig_with_eased_moves() {
		Player_Loop.reset();
		Camera unity_camera;
		Combat_Camera combat_camera = make_combat_camera(out unity_camera);
		combat_camera.snap_facing(E_Direction.Up);
		combat_camera.snap_zoom(12f);

		// Four left turns bring the facing back to Up. Each turn must settle within six 0.1 s
		// frames.
		for (int turn = 0; turn < 4; turn++) {
			combat_camera.rotate(E_Direction.Left);
			Assert.True(combat_camera.is_transitioning(false, true, false));
			run_frames(6);
			Assert.False(combat_camera.is_transitioning(false, true, false));
		}
		Assert.Equal(E_Direction.Up, combat_camera.get_facing());

		combat_camera.snap_facing(E_Direction.Up);
		combat_camera.set_facing(E_Direction.Left);
		// While easing, the facing may only ever read as the start or the target direction.
		for (int frame = 0; frame < 6; frame++) {
			run_frames(1);
			Assert.Contains(combat_camera.get_facing(), new[] { E_Direction.Up, E_Direction.Left });
		}
		Assert.Equal(E_Direction.Left, combat_camera.get_facing());

		// After snap_zoom(12f), zoom(4f) settles at an orthographic size of 8. One frame in, the
		// size must lie strictly between the two values, so the change is eased rather than
		// instant.
		combat_camera.zoom(4f);
		run_frames(1);
		Assert.InRange(unity_camera.orthographicSize, 8.1f, 11.9f);
		run_frames(5);
		Assert.Equal(8f, unity_camera.orthographicSize, 3);

		combat_camera.pan(E_Direction.Up);
		run_frames(6);
		// Facing Left, panning Up is expected to put the focal point on the forward vector turned
		// 315° about y.
		Vector3 expected = Quaternion.Euler(0f, 315f, 0f) * Vector3.forward;
		Assert.Equal(expected.x, combat_camera.get_focal_position().x, 3);
		Assert.Equal(expected.z, combat_camera.get_focal_position().z, 3);
	}
}
