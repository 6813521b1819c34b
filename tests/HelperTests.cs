/*
 * Xunit tests that run small game components through the Scene helper and check what they change,
 * frame by frame: pausing, audio, collision sounds, build animations, rendering helpers, GUI
 * scaling and self-closing notices. Each test builds its own world with Scene.Game or Scene.Reset
 * plus Host.Load, steps it with Host.Frame or Host.Run, and ends by asserting that Host.errors
 * stayed empty. Static game state such as the PauseManager flags and ScoreManager.city is written
 * directly, so the order of steps inside a test matters, and each test starts from Scene.Reset,
 * which Scene.Game also calls.
 */
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void PausingStopsParticlesAndCarsButNotOverThePaperOrFunding()
	{
		// The paper starts hidden because an active paper keeps the cloud and cars running while
		// paused, which is checked separately further down.
		Scene s = Scene.Game(false);
		NavMeshAgent car = Scene.Make<NavMeshAgent>("car");
		car.tag = "CityCar";
		// A distant destination keeps the car moving in every unpaused frame, so its z shows
		// whether a frame moved it.
		car.SetDestination(new Vector3(0, 0, 1000));
		PauseManager.paused = true;
		Host.Frame();
		Assert.True(s.cloud.isPaused);
		// The car is still at its start z of 0, so the paused frame did not advance it.
		Assert.Equal(0, car.transform.position.z);
		Assert.False(s.cameraControl.Controllable);
		PauseManager.paused = false;
		Host.Frame();
		Assert.True(s.cloud.isPlaying);
		float z = car.transform.position.z;
		Assert.True(z > 0);
		// Funding together with PauseMode leaves paused true, but camera control and the cloud
		// keep running while the car stays exactly at z.
		PauseManager.funding = true;
		PauseManager.PauseMode = true;
		Host.Frame();
		Assert.True(PauseManager.paused);
		Assert.True(s.cameraControl.Controllable);
		Assert.True(s.cloud.isPlaying);
		Assert.Equal(z, car.transform.position.z);
		PauseManager.PauseMode = false;
		// With the paper active, setting paused stops neither the cloud nor the car.
		s.paper.gameObject.SetActive(true);
		PauseManager.paused = true;
		Host.Frame();
		Assert.True(s.cloud.isPlaying);
		Assert.True(car.transform.position.z > z);
		s.paper.gameObject.SetActive(false);
		PauseManager.paused = false;
		// An AlertPause object pauses as soon as it is created, without a frame, and pauses again
		// each frame while it stays active; deactivating it unpauses at once.
		GameObject alert = Scene.Make<AlertPause>("alert").gameObject;
		Assert.True(PauseManager.paused);
		PauseManager.paused = false;
		Host.Frame();
		Assert.True(PauseManager.paused);
		alert.SetActive(false);
		Assert.False(PauseManager.paused);
		// ForcePause pauses only from the next frame, and after it is destroyed the pause ends
		// after one more frame.
		ForcePause force = Scene.Make<ForcePause>("force");
		Host.Frame();
		Assert.True(PauseManager.paused);
		Object.Destroy(force);
		Host.Frame();
		Assert.False(PauseManager.paused);
		Assert.True(s.cloud.isPlaying);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AudioPlaysClipsFadesMusicKeepsItsPlaceAndSitsAtTheCity()
	{
		Scene s = Scene.Game();
		AudioSource music = AudioManager.audioMusic, ui = s.audio.audio;
		GameObject ambient = s["Ambient"];
		Host.Run(1);
		Assert.True(music.isPlaying);
		// After one second the music has faded in to about 0.4 from the volume 0 that Scene.Build
		// gives its source.
		Assert.InRange(music.volume, 0.39f, 0.41f);
		// Ambient sounds stay off before any city is set.
		Assert.False(ambient.activeSelf);
		AudioManager.PlayAudio(AudioManager.UI_Click);
		Assert.True(ui.isPlaying);
		AudioManager.PlayAudio(AudioManager.UI_Upgrade);
		Assert.Equal("UI_Upgrade", ui.clip.name);
		// With city 2, SetAmbient moves the audio object to x 1000, the x Scene.Build gives City2;
		// the Recycling child's 900 matches that city's Landfill at cx - 100.
		ScoreManager.city = 2;
		s.audio.SetAmbient();
		Assert.Equal(1000, s.audio.transform.position.x);
		Assert.Equal(900, ambient.transform.FindChild("Recycling").position.x);
		music.time = 5;
		// Called with false, PlayMusic fades out: after a second the music has stopped at a volume
		// near 0.04 and the ambient sounds are on.
		s.audio.StartCoroutine(s.audio.PlayMusic(0.4f, false));
		Host.Run(1);
		Assert.False(music.isPlaying);
		Assert.InRange(music.volume, 0.03f, 0.05f);
		Assert.True(ambient.activeSelf);
		// Called with true, PlayMusic resumes from the kept time 5 before any frame passes.
		s.audio.StartCoroutine(s.audio.PlayMusic(0.4f, true));
		Assert.Equal(5, music.time);
		music.time = 7;
		// PauseMusic toggles: the first call stops the music, the second resumes it at the time 7
		// set just before.
		s.audio.PauseMusic();
		Assert.False(music.isPlaying);
		s.audio.PauseMusic();
		Assert.True(music.isPlaying);
		Assert.Equal(7, music.time);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void CollisionsSoundForEveryTruckAndAboutHalfTheCars()
	{
		// Only Reset, without the level scene, so just the objects made here exist.
		Scene.Reset();
		AudioSource src = null;
		Host.Load(() =>
		{
			// A 4-unit trigger with CollisionEffects and one clip; a truck and a car are moved in
			// and out of it.
			src = Scene.Make<AudioSource>("bump");
			Scene.Box(src.gameObject, 4, 4, 4, true);
			src.gameObject.AddComponent<CollisionEffects>().clips = new[] { new AudioClip() };
		});
		// Both start at x 50, well clear of the trigger at the origin.
		GameObject truck = Scene.Obj("t", null, 50), car = Scene.Obj("c", null, 50);
		Scene.Box(truck, 1, 1, 1, false, "Garbage Truck Bio");
		Scene.Box(car, 1, 1, 1, false, "CityCar");
		int trucks = 0, cars = 0;
		for (int i = 0; i < 40; i++)
		{
			foreach (GameObject g in new[] { truck, car })
			{
				// Pausing the source before each entry lets isPlaying show whether this entry
				// started a sound.
				src.Pause();
				g.transform.position = Vector3.zero;
				Host.Frame();
				if (src.isPlaying)
					if (g == truck) trucks++; else cars++;
				// Moving back out and stepping a frame lets the next entry count as a new
				// collision.
				g.transform.position = new Vector3(50, 0, 0);
				Host.Frame();
			}
		}
		// Every truck entry sounds; car entries sound by chance, and with the seed Reset fixes, 10
		// to 30 of 40 counts as about half.
		Assert.Equal(40, trucks);
		Assert.InRange(cars, 10, 30);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void BuildingsRiseAndEaseTheirHeightThenSettle()
	{
		Scene.Reset();
		GameObject house = null;
		Renderer r = null;
		BuildAnimVertex bav = null;
		Host.Load(() =>
		{
			// The house is made at y 5, the height it settles near by the end.
			house = Scene.Make<BuildAnim>("house", null, 5).gameObject;
			r = Scene.Shown(Scene.Obj("road"), "road");
			bav = r.gameObject.AddComponent<BuildAnimVertex>();
			bav.originalMaterial = r.sharedMaterial;
			bav.animMaterial = new Material("anim");
			// BuildAnimVertex starts disabled; BuildAnimEnabler.Build turns it on and it turns
			// itself off again when done.
			bav.enabled = false;
			r.gameObject.AddComponent<BuildAnimEnabler>();
		});
		Host.Frame();
		// After one frame the house has been lowered to between -16 and -10.
		Assert.InRange(house.transform.position.y, -16, -10);
		r.GetComponent<BuildAnimEnabler>().Build();
		// Build puts an instance of the anim material in place, with _Height starting at -12 and
		// rising toward 0.
		Assert.Equal("anim (Instance)", r.sharedMaterial.name);
		Assert.Equal(-12, r.material.GetFloat("_Height"));
		Host.Run(1);
		Assert.InRange(r.material.GetFloat("_Height"), -11, -0.1f);
		Host.Run(2.1f);
		// After about three seconds the shared original material is back, and the house sits at
		// 3.9 to 4, is static and has lost its BuildAnim.
		Assert.Same(bav.originalMaterial, r.sharedMaterial);
		Assert.False(bav.enabled);
		Assert.InRange(house.transform.position.y, 3.9f, 4);
		Assert.True(house.isStatic);
		Assert.Null(house.GetComponent<BuildAnim>());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MeshMaterialTextureLightAndLineHelpersSetTheirValues()
	{
		Scene.Reset();
		// Ambient light starts at mid grey; DayControl changes it once StartDay has run a frame.
		RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1);
		Mesh shared = Scene.Quad(1);
		Material a = new Material("a"), cloud = new Material("cloud");
		Texture2D tex = new Texture2D(4, 4);
		GameObject g = null;
		DayControl day = null;
		NavMeshAgent agent = null;
		Host.Load(() =>
		{
			g = Scene.Obj("g");
			g.AddComponent<MeshFilter>().sharedMesh = shared;
			// SetVertexColor gives the object its own mesh copy, colours all four Quad vertices
			// and leaves the shared mesh without colours, then removes itself.
			g.AddComponent<SetVertexColor>().vertexColor = new Color32(1, 2, 3, 4);
			g.AddComponent<MeshRenderer>().sharedMaterials = new[] { a, new Material("b") };
			// SetRenderQueue sets 3000 on the first material's copy only: a itself and the second
			// material stay at 2000, and the component removes itself.
			g.AddComponent<SetRenderQueue>();
			MipmapBias mb = g.AddComponent<MipmapBias>();
			// MipmapBias writes its bias into every listed texture.
			mb.bias = -0.5f;
			mb.textures = new Texture[] { tex };
			g.AddComponent<Camera>();
			g.AddComponent<CameraEventMaskDisabler>();
			day = Scene.Make<DayControl>("sun");
			day.gameObject.AddComponent<Light>().color = new Color(1, 0.5f, 0, 1);
			// The Animator stays disabled until StartDay, which then enables it and copies speed 2
			// into it.
			day.gameObject.AddComponent<Animator>();
			day.clouds = new[] { cloud };
			day.cloudTint = new Color(0.5f, 1, 1, 1);
			day.speed = 2;
			agent = Scene.Make<NavMeshAgent>("truck");
			agent.gameObject.AddComponent<LineRenderer>();
			agent.gameObject.AddComponent<TruckRoute>();
		});
		Host.Frame();
		Mesh own = g.GetComponent<MeshFilter>().sharedMesh;
		Assert.NotSame(shared, own);
		Assert.Empty(shared.colors32);
		Color32 c = new Color32(1, 2, 3, 4);
		Assert.Equal(new[] { c, c, c, c }, own.colors32);
		Assert.Null(g.GetComponent<SetVertexColor>());
		Material[] m = g.renderer.sharedMaterials;
		Assert.Equal(3000, m[0].renderQueue);
		Assert.Equal(2000, m[1].renderQueue);
		Assert.Equal(2000, a.renderQueue);
		Assert.Null(g.GetComponent<SetRenderQueue>());
		Assert.Equal(-0.5f, tex.mipMapBias);
		Assert.Equal(0, g.camera.eventMask);
		Animator anim = day.GetComponent<Animator>();
		Assert.False(anim.enabled);
		day.StartDay();
		Host.Frame();
		Assert.True(anim.enabled);
		Assert.Equal(2, anim.speed);
		Assert.Equal(0.45f, RenderSettings.ambientLight.g, 4);
		// The expected tint is cloudTint (0.5, 1, 1) times the light colour (1, 0.5, 0), component
		// by component, with alpha 1.
		Assert.True(cloud.GetColor("_TintColor") == new Color(0.5f, 0.5f, 0, 1));
		LineRenderer line = agent.GetComponent<LineRenderer>();
		// TruckRoute draws the agent's path: one frame later the line has two points ending at the
		// destination, and ResetRoute empties it at once.
		agent.SetDestination(new Vector3(30, 0, 0));
		Host.Frame();
		Assert.Equal(2, line.positionCount);
		Assert.Equal(new Vector3(30, 0, 0), line.GetPosition(1));
		agent.GetComponent<TruckRoute>().ResetRoute();
		Assert.Equal(0, line.positionCount);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void GuiAndHudHelpersFollowTheScreenAndTheCamera()
	{
		Scene.Reset();
		// A 1280 by 720 screen fixes the pixel values asserted below.
		Host.SetScreen(1280, 720);
		Camera cam = null;
		GUITexture plain = null, fromTex = null;
		Transform align = null, hud = null;
		Host.Load(() =>
		{
			cam = Scene.Make<Camera>("cam", null, 0, 10, -10);
			// The MainCamera tag makes this camera Camera.main, which Scale3dHud follows.
			cam.tag = "MainCamera";
			cam.fieldOfView = 20;
			cam.transform.rotation = Quaternion.Euler(30, 40, 0);
			plain = Scene.Make<GUITexture>("plain");
			plain.pixelInset = new Rect(0, 0, 200, 100);
			// Size 0.5 on a 200 by 100 inset gives a width of 640, half of 1280, and a height of
			// 320 that keeps the 2:1 ratio.
			plain.gameObject.AddComponent<ScaleGUI>().size = 0.5f;
			fromTex = Scene.Make<GUITexture>("tex");
			fromTex.texture = new Texture2D(100, 100);
			ScaleGUI sg = fromTex.gameObject.AddComponent<ScaleGUI>();
			sg.size = 0.5f;
			// With aspectFromTexture the ratio comes from the texture: 100 by 100 gives 640 by
			// 640, and after the 200 by 100 swap and UpdateScale, 640 by 320.
			sg.aspectFromTexture = true;
			AlignGUI al = Scene.Make<AlignGUI>("align", null, 0.5f, 0.5f);
			// From (0.5, 0.5) the coefficients 1 and -1 move the object by equal and opposite
			// amounts, 0.444778 each, to (0.944778, 0.055222).
			al.xcoef = 1;
			al.ycoef = -1;
			align = al.transform;
			hud = Scene.Make<Scale3dHud>("hud").transform;
		});
		Host.Frame();
		Host.Frame();
		Assert.Equal(new Rect(320, -160, 640, 320), plain.pixelInset);
		Assert.Equal(new Rect(320, -320, 640, 640), fromTex.pixelInset);
		fromTex.texture = new Texture2D(200, 100);
		fromTex.GetComponent<ScaleGUI>().UpdateScale();
		Assert.Equal(new Rect(320, -160, 640, 320), fromTex.pixelInset);
		Assert.True(align.position == new Vector3(0.944778f, 0.055222f, 0));
		// Scale3dHud scales with the field of view, 3.8 at 20 and 5.5 at 40, and faces against the
		// camera's forward.
		Assert.True(hud.localScale == new Vector3(3.8f, 3.8f, 3.8f));
		Assert.True(hud.forward == -cam.transform.forward);
		cam.fieldOfView = 40;
		Host.Frame();
		Assert.True(hud.localScale == new Vector3(5.5f, 5.5f, 5.5f));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void NoticesCloseThemselvesLinksFollowAndArrowsTriggerOnce()
	{
		Scene s = Scene.Game(false);
		// GT Full is found by the tag Scene.Build gives it.
		GameObject full = GameObject.FindGameObjectWithTag("GT Full"), check = s.builders[0].checkpointAlert;
		check.SetActive(true);
		GameObject linked = Scene.Obj("linked"), link = Scene.Obj("link");
		// The link is set up inactive; activating it activates the linked object and deactivating
		// it deactivates that object too.
		link.SetActive(false);
		link.AddComponent<ActivateLinked>().linkedObjects = new[] { linked };
		link.SetActive(true);
		Assert.True(linked.activeSelf);
		link.SetActive(false);
		Assert.False(linked.activeSelf);
		// A copy of the Arrow prefab at y 50 for tutorial step 2 with trigger 1.
		TutorialArrow ta = ((GameObject)Object.Instantiate(s["Arrow"], new Vector3(0, 50, 0), Quaternion.identity)).GetComponent<TutorialArrow>();
		ta.tutorialScript = s.tutorial;
		ta.tutorial = 2;
		ta.trigger = 1;
		Host.Run(0.05f);
		Assert.True(ta.transform.forward == -Camera.main.transform.forward);
		// A plain box collider at the arrow's spot sets off its trigger: the tutorial moves to
		// step 2, the activate-trucks button shows and the arrow destroys itself.
		Scene.Box(Scene.Obj("probe", null, 0, 50), 1, 1, 1);
		Host.Frame();
		Assert.Equal(2, s.tutorial.tutorialShown);
		Assert.True(s.ui.activateTrucksButton.gameObject.activeSelf);
		Assert.False(ta);
		// The checkpoint alert and GT Full are still up after one second and both close themselves
		// before 1.6 seconds.
		Host.Run(1);
		Assert.True(check.activeSelf && full.activeSelf);
		Host.Run(0.6f);
		Assert.False(check.activeSelf || full.activeSelf);
		Assert.Empty(Host.errors);
	}
}
