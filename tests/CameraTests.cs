/*
 * Drives the camera controller of an expert scene with simulated touches and scripted moves. It
 * checks that drags pan a dummy transform only within the city's range, that spreads and pinches
 * change the field of view up to its maximum, and that a one-finger twist turns the rig. It also
 * checks that scripted moves take control away and then restore rig, parent, pause and GUI camera.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	/// <summary>
	/// Holds the same touches for the given number of frames; they are set before each Host.Frame
	/// so that frame's update reads them.
	/// </summary>
	static void Fingers(int frames, params Touch[] touches)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Touch(touches);
			Host.Frame();
		}
	}

	/// <summary>
	/// The touch is already in the Moved phase and stamped with the current frame time, so one call
	/// acts as a single drag step of (dx, dy) at (x, y).
	/// </summary>
	static Touch Moved(int finger, float x, float y, float dx, float dy)
	{
		return new Touch(finger, new Vector2(x, y), new Vector2(dx, dy), Host.frameTime, TouchPhase.Moved);
	}

	[Fact]
	public void DragPansWithinTheCityPinchZoomsAndTurnRotates()
	{
		Scene s = HudTests.Expert();
		Host.Run(2);
		CameraControl c = s.cameraControl;
		Transform dummy = c.DummyTransform;
		float x = dummy.position.x;
		// A 10-pixel drag to the left must move the dummy more than one unit along +x.
		Fingers(1, Moved(0, 600, 300, -10, 0));
		Assert.True(dummy.position.x > x + 1);
		// Twenty frames of large diagonal drags run into the bounds, stopping the dummy at 1 +
		// range on x and range on z. The opposite drag below stops it at -170 and -range.
		Fingers(20, Moved(0, 600, 300, -200, -200));
		Assert.Equal(1 + c.range, dummy.position.x, 3);
		Assert.Equal(c.range, dummy.position.z, 3);
		Fingers(20, Moved(0, 600, 300, 200, 200));
		Assert.Equal(-170, dummy.position.x, 3);
		Assert.Equal(-c.range, dummy.position.z, 3);

		float fov = c.defaultFov;
		// The fingers start 200 apart and move 10 each way, spreading by 20, so the field of view
		// should shrink by 20 × 0.004: from 60, say, to 55.2.
		Fingers(1, Moved(0, 500, 360, -10, 0), Moved(1, 700, 360, 10, 0));
		Assert.Equal(fov * (1 - 20 * 0.004f), c.defaultFov, 3);
		// Ten frames of pinching by 40 a frame push the field of view up until it sits at maxFov.
		Fingers(10, Moved(0, 500, 360, 20, 0), Moved(1, 700, 360, -20, 0));
		Host.Frame();
		Assert.Equal(c.maxFov, c.defaultFov);

		float y = c.rot.y;
		// Finger 1 rises 20 while 200 to the right of a still finger 0, an angle of atan2(20, 200)
		// ≈ 5.71°. The rig should turn three times that, about 17.1°, in one frame.
		Fingers(1, Moved(0, 500, 360, 0, 0), Moved(1, 700, 360, 0, 20));
		Assert.Equal(Mathf.Atan2(20, 200) * Mathf.Rad2Deg * 3, Mathf.DeltaAngle(y, c.rot.y), 2);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ScriptedMovesTakeTheRigAndGiveItBack()
	{
		Scene s = HudTests.Expert();
		Host.Run(2);
		CameraControl c = s.cameraControl;
		Transform cam = c.transform, rig = cam.parent;
		// The target is (10, 0, -15) with field of view 12. Control goes at once and returns
		// within three seconds, with the rig at x 10 and z -5.
		c.MoveCamera(new Vector3(10, 0, -15), 12);
		Assert.False(c.Controllable);
		Host.Run(3);
		Assert.True(c.Controllable);
		Assert.Equal(12, c.defaultFov);
		Assert.Equal(10, rig.position.x, 1);
		Assert.Equal(-5, rig.position.z, 1);

		Vector3 local = cam.localPosition;
		// This move detaches the camera at the given position; half a second on, play is paused
		// and GUICam hidden.
		c.MoveCameraWithRot(new Vector3(50, 30, 50), Quaternion.Euler(30, 90, 0), 15, true, false, Vector3.zero, 0);
		Assert.Null(cam.parent);
		Assert.Equal(new Vector3(50, 30, 50), cam.position);
		Host.Run(0.5f);
		Assert.True(PauseManager.paused);
		Assert.Equal(15, c.defaultFov);
		Assert.False(GameObject.Find("GUICam"));
		// ResetControllable must bring back the rig as parent, the saved local position, field of
		// view 12, unpaused play, control and GUICam.
		c.ResetControllable();
		Host.Run(2);
		Assert.Equal(rig, cam.parent);
		Assert.Equal(local, cam.localPosition);
		Assert.Equal(12, c.defaultFov);
		Assert.False(c.freeCamera);
		Assert.False(PauseManager.paused);
		Assert.True(c.Controllable);
		Assert.True(GameObject.Find("GUICam"));
		Assert.Empty(Host.errors);
	}
}
