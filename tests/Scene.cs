/*
 * Builds every test world: Reset wipes the engine and the game's static fields, then Game saves
 * the prefs the level starts from and has Host.Load run Build. Build wires the paper, HUD, audio,
 * prefab templates, three cities and the main camera rig with the references the game's components
 * read. Objects passed through Keep can be looked up by name with the indexer, and the Tap
 * overloads turn a screen point, a world point seen by a camera or a GUITexture into a touch that
 * begins in one frame and ends in the next. Because all of this rests on static state, the
 * assembly attribute turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one scene helper of the tests: clears the engine, builds the game's level scene (the paper,
/// the HUD, the main camera and three cities, prefabs kept under an inactive root) and plays touches.
/// </summary>
public class Scene
{
	public MainControls main;
	public CameraControl cameraControl;
	public ScoreManager score;
	public UIControl ui;
	public NewsPaper paper;
	public Camera paperCam;
	/// <summary>
	/// Three paper views, cities and builders, one per city; trucks holds only city 1's four
	/// trucks.
	/// </summary>
	public NpView[] views = new NpView[3];
	public CitySetup[] cities = new CitySetup[3];
	public CityBuilder[] builders = new CityBuilder[3];
	public GarbageTruckControl[] trucks = new GarbageTruckControl[4];
	public Tutorial tutorial;
	public AudioManager audio;
	public GameObject prefabs, difficulty, road;
	public ParticleSystem cloud;
	/// <summary>
	/// Filled by Keep; the last object kept under a name wins.
	/// </summary>
	public Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	/// <summary>Clears the engine and the game's static state, as a new launch of the app would.</summary>
	public static void Reset()
	{
		Host.Clear();
		// Every type in the game's assembly, found through MainControls.
		foreach (Type t in typeof(MainControls).Assembly.GetTypes())
		{
			// Static fields of an open generic type cannot be read or set through reflection, so
			// those types are skipped.
			if (t.IsGenericTypeDefinition)
				continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			// Field initializers run in the type initializer, so calling it again after the
			// clearing restores their starting values; the true passed to DynamicMethod skips
			// visibility checks so the private initializer can be called.
			if (t.TypeInitializer != null)
			{
				// Invoke only makes sure the initializer ran once; a call in IL runs it again.
				DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
				ILGenerator il = init.GetILGenerator();
				il.Emit(OpCodes.Call, t.TypeInitializer);
				il.Emit(OpCodes.Ret);
				init.Invoke(null, null);
			}
		}
		// A fixed seed makes chance results, such as which car collisions sound, repeat between
		// runs.
		UnityEngine.Random.seed = 7;
	}

	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		// Position is set after parenting, so x, y and z are world coordinates even under a
		// parent.
		if (parent)
			g.transform.parent = parent;
		g.transform.position = new Vector3(x, y, z);
		return g;
	}

	public static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component
	{
		return Obj(name, parent, x, y, z).AddComponent<T>();
	}

	public static BoxCollider Box(GameObject g, float sx, float sy, float sz, bool trigger = false, string tag = null)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(sx, sy, sz);
		b.isTrigger = trigger;
		// Tagging only when a tag is given leaves an existing tag in place.
		if (tag != null)
			g.tag = tag;
		return b;
	}

	public static MeshRenderer Shown(GameObject g, string material)
	{
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(material);
		return r;
	}

	public static Mesh Quad(float half)
	{
		// Four corner vertices of a square of side 2 * half lying flat at y 0, with no triangles.
		return new Mesh { vertices = new[] { new Vector3(-half, 0, -half), new Vector3(half, 0, half), new Vector3(-half, 0, half), new Vector3(half, 0, -half) } };
	}

	public static GUITexture Button(string name, Transform parent, float x, float y, int size = 40)
	{
		GUITexture t = Make<GUITexture>(name, parent, x, y);
		// The inset is centred on the object's point; with size 40 it runs from -20 to 20, and an
		// odd size is rounded by integer division.
		t.pixelInset = new Rect(-size / 2, -size / 2, size, size);
		// The texture carries the button's name so tests can check which texture is shown.
		t.texture = new Texture2D(size, size) { name = name };
		return t;
	}

	/// <summary>A tap: the first touch begins in one frame and ends at the same place in the next.</summary>
	public static void Tap(Vector2 screen)
	{
		Host.Touch(new Touch(0, screen, Vector2.zero, Host.frameTime, TouchPhase.Began));
		Host.Frame();
		Host.Touch(new Touch(0, screen, Vector2.zero, Host.frameTime, TouchPhase.Ended));
		Host.Frame();
	}

	public static Vector2 OnScreen(Camera cam, Vector3 world)
	{
		Vector3 v = cam.WorldToViewportPoint(world);
		// Viewport fractions times the screen size give pixels.
		return new Vector2(v.x * Screen.width, v.y * Screen.height);
	}

	public static void Tap(Camera cam, Vector3 world)
	{
		Tap(OnScreen(cam, world));
	}

	public static void Tap(GUITexture t)
	{
		// Aims at the inset's centre: a Button at (0.1, 0.1) of size 40 on 1280 by 720 gives 128 -
		// 20 + 20 = 128 and 72 - 20 + 20 = 72.
		Tap(new Vector2(t.transform.position.x * Screen.width + t.pixelInset.x + t.pixelInset.width / 2, t.transform.position.y * Screen.height + t.pixelInset.y + t.pixelInset.height / 2));
	}

	public GameObject this[string name]
	{
		// A name that was never kept throws KeyNotFoundException.
		get { return named[name]; }
	}

	GameObject Keep(GameObject g)
	{
		named[g.name] = g;
		return g;
	}

	/// <summary>Builds the level scene; the prefs it starts from are those the splash screen leaves.</summary>
	public static Scene Game(bool paperOpen = true)
	{
		Reset();
		// Level1 1 and SeenIntro 1 are the prefs Build's level starts from.
		PlayerPrefs.SetInt("Level1", 1);
		PlayerPrefs.SetInt("SeenIntro", 1);
		Scene s = new Scene();
		Host.Load(() => s.Build());
		if (!paperOpen)
			s.paper.gameObject.SetActive(false);
		Host.Frame();
		return s;
	}

	void Build()
	{
		// PauseManager is made first, before any component that reads the pause flags.
		Obj("Pause").AddComponent<PauseManager>();
		prefabs = Obj("Prefabs");
		// Templates sit under this inactive root so their own components stay inactive; the cities
		// use them through CityBuilder's references.
		prefabs.SetActive(false);
		Transform p = prefabs.transform;

		// HUD
		GameObject hud = Keep(Obj("HUD"));
		hud.AddComponent<Animator>();
		ui = hud.AddComponent<UIControl>();
		GameObject guiCam = Obj("GUICam");
		guiCam.AddComponent<Camera>();
		ui.alert = Alerting("Alert", hud.transform);
		ui.alertRed = Alerting("Alert Red", hud.transform);
		GameObject truckHud = Keep(Obj("Truck HUD", hud.transform));
		truckHud.AddComponent<Animator>();
		foreach (string n in new[] { "1 waste mixed", "2 waste bio", "3 waste paper", "4 waste ixbelor", "load1", "load2", "load3", "load4" })
			Keep(Obj(n, truckHud.transform));
		ui.truckButtons = new GUITexture[4];
		for (int i = 0; i < 4; i++)
		{
			// Four truck buttons in a row at viewport x 0.1 to 0.4, y 0.1.
			ui.truckButtons[i] = Button("Truck Button " + i, hud.transform, 0.1f + i * 0.1f, 0.1f);
			TruckButton tb = ui.truckButtons[i].gameObject.AddComponent<TruckButton>();
			tb.selected = new Texture2D(1, 1) { name = "selected" };
			tb.unselected = new Texture2D(1, 1) { name = "unselected" };
		}
		ui.flipButton = Button("Flip", hud.transform, 0.9f, 0.9f);
		ui.musicButton = Button("Music", hud.transform, 0.9f, 0.8f);
		ui.pauseButton = Button("PauseButton", hud.transform, 0.9f, 0.7f);
		ui.activateTrucksButton = Button("Activate Trucks", hud.transform, 0.9f, 0.6f);
		ui.activateTrucksButton.gameObject.SetActive(false);
		ui.mtfSolved = Keep(Obj("MTF Solved", hud.transform));
		ui.mtfSolved.SetActive(false);
		ui.telradexFunding = Keep(Obj("Funding Panel", hud.transform));
		ui.telradexFunding.AddComponent<Animator>();
		ui.telradexFunding.AddComponent<FundingInput>();
		ui.telradexFunding.SetActive(false);
		difficulty = Obj("Difficulty", hud.transform);
		Difficulty d = difficulty.AddComponent<Difficulty>();
		ui.difficultyButtons = new GUITexture[3];
		for (int i = 0; i < 3; i++)
		{
			ui.difficultyButtons[i] = Button("Difficulty " + i, difficulty.transform, 0.3f + i * 0.2f, 0.15f);
			// Writes into the solved array Difficulty already holds, which must have three slots.
			d.solved[i] = Button("Badge " + i, difficulty.transform, 0.3f + i * 0.2f, 0.05f).gameObject;
		}
		difficulty.SetActive(false);
		GameObject full = Obj("GT Full", hud.transform);
		// Tagged so tests can find it with FindGameObjectWithTag.
		full.tag = "GT Full";
		full.AddComponent<TruckFull>();
		GameObject penalty = Keep(Obj("PenaltyText", hud.transform));
		penalty.AddComponent<TextMesh>();
		penalty.AddComponent<MeshRenderer>();

		// Scene services
		Obj("Fade").AddComponent<Animator>().gameObject.AddComponent<Fade>();
		Obj("Funding").AddComponent<Funding>();
		Obj("HallOfFame").AddComponent<HallOfFame>();
		GarbageRadar radar = Make<GarbageRadar>("Radar");
		radar.garbageIndicator = new Renderer[4];
		for (int i = 0; i < 4; i++)
			radar.garbageIndicator[i] = Shown(Obj("Indicator " + i, radar.transform), "indicator");
		GameObject sound = Obj("Audio");
		sound.AddComponent<AudioSource>();
		audio = sound.AddComponent<AudioManager>();
		GameObject ambient = Keep(Obj("Ambient", sound.transform));
		Obj("Recycling", ambient.transform);
		// The music source starts silent; AudioManager fades it up.
		Obj("Music", sound.transform).AddComponent<AudioSource>().volume = 0;
		audio.ambientSounds = ambient;
		cloud = Make<ParticleSystem>("Cloud");

		// Prefabs the cities instantiate
		GameObject point = Keep(Obj("Garbage Point", p));
		Box(point, 4, 4, 4, true, "Garbage Point");
		GarbagePoint gp = point.AddComponent<GarbagePoint>();
		foreach (string n in new[] { "Recycled", "Unsorted", "IxbeLor", "TelraDex" })
			Obj(n, point.transform);
		Transform gh = Obj("GarbageHud", point.transform).transform;
		GameObject mt = Obj("GarbageHudMT", gh);
		// Slots 0 to 2 hold the plain bars and slots 3 to 5 the MT bars, each MT bar with a Tube
		// child.
		gp.wasteHuds = new Renderer[6];
		string[] bins = { "Unsorted", "Bio", "Paper" };
		for (int i = 0; i < 3; i++)
		{
			gp.wasteHuds[i] = Shown(Obj(bins[i], gh), "bar " + bins[i]);
			gp.wasteHuds[i + 3] = Shown(Obj("MT " + bins[i], mt.transform), "mt bar");
			Shown(Obj("Tube", gp.wasteHuds[i + 3].transform), "tube");
		}
		GameObject upgrade = Obj("Upgrade", gh, 0, 8, 0);
		// The hidden upgrade button, 8 above the garbage hud, is tagged Upgrade 1.
		Box(upgrade, 3, 1, 3, false, "Upgrade 1");
		upgrade.SetActive(false);
		GameObject building = Keep(Obj("talo", p));
		building.tag = "Building";
		building.AddComponent<BuildCost>().capacity = 50;
		// BuildAnimVertex starts disabled and BuildAnimEnabler turns it on when a building is
		// built.
		building.AddComponent<MeshFilter>().sharedMesh = Quad(2);
		Shown(building, "house");
		BuildAnimVertex bav = building.AddComponent<BuildAnimVertex>();
		bav.originalMaterial = building.renderer.sharedMaterial;
		bav.animMaterial = new Material("anim");
		bav.enabled = false;
		building.AddComponent<BuildAnimEnabler>();
		GameObject car = Keep(Obj("Car", p));
		car.tag = "CityCar";
		// The car's agent drives it; its Body carries the collider tagged CityCar and a disabled
		// agent.
		car.AddComponent<NavMeshAgent>().speed = 10;
		car.AddComponent<AIVehicle>();
		GameObject carBody = Obj("Body", car.transform);
		Box(carBody, 2, 2, 2, false, "CityCar");
		carBody.AddComponent<NavMeshAgent>().enabled = false;
		GameObject placement = Keep(Obj("Building Placement", p));
		Box(placement, 10, 2, 10, false, "Building Placement");
		placement.AddComponent<BuildingPlacement>();
		Shown(Obj("Marker", placement.transform), "marker");
		// Upgrade templates for levels 1, 2 and 3, each with its own tag.
		GameObject recycling = Upgrader("Recycling Center", "Recycling Center", 1, p);
		GameObject metro = Upgrader("Metrosense", "Metrosense", 2, p);
		GameObject station = Upgrader("Waste Station Small", "Waste Station", 3, p);
		GameObject marker = Obj("Waypoint", p);
		GameObject arrow = Keep(Obj("Arrow", p));
		// Held above the road (it faces the tilted camera, which tilts its box too), wide enough for a
		// truck that stops within 6 of its point to reach it.
		Box(arrow, 10, 10, 4, true).center = new Vector3(0, 7.4f, 0);
		arrow.AddComponent<TutorialArrow>();
		GameObject redAlert = Keep(Obj("Recycling Alert", p));
		Alert al = redAlert.AddComponent<Alert>();
		al.city = 1;
		// HudTests cuts this countdown to 10.
		al.time = 100;
		al.progressBar = Make<GUITexture>("alert bar", redAlert.transform);
		al.progressBar.pixelInset = new Rect(0, 0, 2, 10);
		Obj("alert bar bg", redAlert.transform);

		// Cities, made before the camera so that they find the clouds before ScoreManager starts
		Renderer[] streets = new Renderer[3];
		for (int c = 0; c < 3; c++)
		{
			// City c stands at x c * 1000, that is 0, 1000 and 2000; children repeat cx because
			// Obj takes world coordinates.
			Transform city = Obj("City" + (c + 1), null, c * 1000).transform;
			float cx = c * 1000;
			cities[c] = city.gameObject.AddComponent<CitySetup>();
			cities[c].cityNumber = c + 1;
			cities[c].garbagePointCount = 2;
			cities[c].toDisable = new GameObject[0];
			Transform objects = Obj("Objects", city, cx).transform;
			GameObject landfill = Obj("Landfill", objects, cx - 100);
			Box(landfill, 20, 10, 20, true);
			landfill.AddComponent<GarbageTruckCollision>();
			CityBuilder cb = builders[c] = Make<CityBuilder>("CityCenter" + (c + 1), city, cx);
			cities[c].cityBuilder = cb;
			cb.city = c + 1;
			// One alerted flag per entry in purchases.
			cb.alerted = new bool[2];
			cb.purchases = new[] { 6000, 8000 };
			cb.buildings = new[] { building, building };
			cb.variations1 = new[] { Quad(1), Quad(3) };
			cb.buildingColors = new Color32[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255) };
			cb.tree = Tagged("Tree", "Tree", p);
			cb.townHall = Tagged("Town Hall", "Town Hall", p);
			cb.bench = Obj("Bench", p);
			cb.swing = Obj("Swing", p);
			cb.bridge = Obj("Bridge", p);
			cb.garbagePoint = point;
			cb.buildingPlacement = placement;
			cb.recyclingCenter = recycling;
			cb.metroSense = metro;
			cb.wasteStation = station;
			cb.car = car;
			cb.recyclingAlert = redAlert;
			cb.roadMask = Obj("RoadMask", city, cx).transform;
			Obj("Mask", cb.roadMask);
			cb.maxMaskScale = 200;
			cb.checkpointAlert = Obj("Checkpoint Alert " + (c + 1), hud.transform);
			cb.checkpointAlert.AddComponent<Animator>();
			cb.checkpointAlert.AddComponent<CheckpointAlert>();
			cb.checkpointAlert.SetActive(false);
			GameObject block = Obj("Road Block", city, cx + 40);
			Box(block, 6, 12, 6, true); // city cars drive 4.5 high
			block.AddComponent<RoadBlock>().road = Obj("Blocked Road", city, cx + 40);
			block.AddComponent<BuildAnimVertex>().animMaterial = new Material("anim");
			Shown(block, "block");
			block.AddComponent<BuildAnimEnabler>();
			// The road block and its blocked road stay inactive until the builder uses them.
			block.SetActive(false);
			cb.roadBlock = block;
			MeshFilter street = Obj("Streets", city, cx).AddComponent<MeshFilter>();
			street.sharedMesh = Quad(150);
			streets[c] = Shown(street.gameObject, "street");
			// Named anchors 10 ahead of the city centre in z.
			foreach (string n in new[] { "Start Position", "Start Position Mid", "Start Position Metro", "metro", "video 1.0", "video 1.2", "video 1.3", "video 1.4" })
				Obj(n, city, cx, 0, 10);
			Spawn("Garbage A", city, cx + 30, 0, 0);
			Spawn("inlet B", city, cx - 30, 0, 30);
			GameObject roadObj = Obj("Road", city, cx, -0.5f);
			Box(roadObj, 300, 1, 300, false, "Road");
			// Only city 1 gets the kept road and the building spawn points; cx is 0 there, so the
			// spawn x values are used as they are.
			if (c == 0)
			{
				road = roadObj;
				foreach (string n in new[] { "talo size=1 color=2", "build far", "tree", "Eduskunta", "Cube", "keinu", "Silta" })
					Spawn(n, city, n == "build far" ? 300 : 20, 0, -20);
			}
			if (c == 2)
			{
				// City 3's Taifun station, its extension button and the parts each extension adds
				GameObject taifun = Obj("Taifun Station", city, cx, 0, -20);
				UpgradeArea area = taifun.AddComponent<UpgradeArea>();
				area.level = 3;
				area.range = 60;
				Obj("Upgrade", taifun.transform).SetActive(false);
				cb.scaleTaifun = Obj("Scale", taifun.transform, cx, 0, -20).transform;
				// The Taifun scale starts stretched to 1.1 on x.
				cb.scaleTaifun.localScale = new Vector3(1.1f, 1, 1);
				cb.scaleTaifunUpgrade = Obj("Extend", city, cx + 10, 1, -10);
				Box(cb.scaleTaifunUpgrade, 4, 2, 4, false, "Upgrade 3 Extend");
				cb.mtu1 = Obj("MTU1", taifun.transform);
				cb.mtu2 = Obj("MTU2", taifun.transform);
				foreach (GameObject g in new[] { cb.scaleTaifunUpgrade, cb.mtu1, cb.mtu2 })
					g.SetActive(false);
			}
			cities[c].trucks = new GarbageTruckControl[4];
			string[] kinds = { "Unsorted", "Bio", "Paper", "Ixbelor" };
			for (int i = 0; i < 4; i++)
			{
				// Trucks start at the landfill's x, cx - 100.
				GameObject truck = Obj("Truck " + kinds[i], city, cx - 100, 0, 0);
				truck.AddComponent<NavMeshAgent>().speed = 60;
				truck.AddComponent<LineRenderer>();
				truck.AddComponent<TruckRoute>();
				GarbageTruckControl g = cities[c].trucks[i] = truck.AddComponent<GarbageTruckControl>();
				g.hud = Shown(Obj("Hud", truck.transform), "load");
				g.GTproto = marker;
				g.cityBuilder = cb;
				g.landfill = landfill.transform;
				g.loadAudio = truck.AddComponent<AudioSource>();
				g.loadClips = new[] { new AudioClip() };
				Obj("SCircle", truck.transform).AddComponent<Animator>();
				// Collider tags join Garbage Truck and the kind, such as Garbage Truck Bio.
				Box(Obj("Collider", truck.transform, cx - 100), 2, 2, 2, false, "Garbage Truck " + kinds[i]);
				// Only each city's first truck starts active.
				truck.SetActive(i == 0);
				if (c == 0)
					trucks[i] = g;
			}
			// The paper views look these cameras up by their RCam name, so cities must be built
			// before the paper.
			Obj("RCam" + (c + 1), Obj("View Rig " + (c + 1), null, cx).transform).AddComponent<Camera>();
			TextMesh menu = Make<TextMesh>("checkpoint" + (c + 1), hud.transform);
			menu.gameObject.AddComponent<CheckpointMenu>().cityBuilder = cb;
			// Adds each city's transform to AudioManager's audioCenter list, which must already
			// exist.
			audio.audioCenter.Add(city);
		}
		// Main camera rig
		GameObject rig = Obj("Rig");
		GameObject camObj = Obj("Main Camera", rig.transform, 0, 100, -100);
		// The camera sits 100 up and 100 back, pitched 45 degrees down.
		camObj.transform.rotation = Quaternion.Euler(45, 0, 0);
		camObj.tag = "MainCamera";
		camObj.AddComponent<Camera>().fieldOfView = 28;
		Obj("HUD Camera", camObj.transform).AddComponent<Camera>();
		cameraControl = camObj.AddComponent<CameraControl>();
		cameraControl.listener = Obj("Listener").transform;
		cameraControl.streets = streets;
		main = camObj.AddComponent<MainControls>();
		score = camObj.AddComponent<ScoreManager>();
		Scoring(hud.transform);
		main.cams = new Camera[0];
		main.difficulty = difficulty;
		main.videoCam = Keep(Obj("VideoCam"));
		main.videoCam.SetActive(false);
		main.fader = UnityEngine.Object.FindObjectOfType<Fade>();
		main.cityBuilders = builders;

		// Clone gives main its own array holding the same truck components.
		main.garbageTrucks = (GarbageTruckControl[])cities[0].trucks.Clone();
		cameraControl.rCams = new Camera[0];

		// Tutorial
		tutorial = Make<Tutorial>("Tutorial");
		tutorial.cityBuilder = builders[0];
		tutorial.tutorialTrigger = arrow;
		tutorial.tutorialTargets = new Transform[5];
		tutorial.triggerTargets = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			// Tutorial targets run along x 25, 15, 5, -5 and -15 at z -40; each trigger target
			// sits a further 15 back per step, from -40 to -100.
			tutorial.tutorialTargets[i] = Obj("Tutorial Target " + i, cities[0].transform, 25 - i * 10, 0, -40).transform;
			tutorial.triggerTargets[i] = Obj("Trigger Target " + i, cities[0].transform, 25 - i * 10, 0, -40 - i * 15).transform;
		}

		// The paper
		GameObject news = Obj("NewsPaper", null, 0, 300);
		main.newsPaper = news;
		paperCam = Make<Camera>("PaperCam", news.transform, 0, 300, -10);
		paperCam.orthographic = true;
		Transform arrows = Obj("ArrowRoot", Obj("Paper", news.transform, 0, 300).transform).transform;
		GameObject scroll = Obj("Scroll", news.transform, 0, 300);
		SmoothScroll ss = scroll.AddComponent<SmoothScroll>();
		// Four scroll stops at x 20, 0, -20 and -40, all at y 300.
		ss.plock = new[] { new Vector2(20, 300), new Vector2(0, 300), new Vector2(-20, 300), new Vector2(-40, 300) };
		ss.coef = 0.01f;
		ss.arrow = new GameObject[3];
		for (int i = 0; i < 3; i++)
			ss.arrow[i] = Keep(Obj("Arrow " + i, arrows));
		paper = news.AddComponent<NewsPaper>();
		paper.objectsToToggle = new[] { arrows.parent.gameObject };
		paper.viewMats = new Material[3];
		paper.views = views;
		paper.rCams = new Camera[3];
		paper.pCam = paperCam;
		paper.alert = ui.alert.gameObject;
		paper.alertF = ui.telradexFunding;
		ss.alert = ui.alert.gameObject;
		ss.views = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Views stand at x 0, 20 and 40 under the scroll.
			GameObject v = Obj("NpView" + (i + 1), scroll.transform, i * 20, 300, 10);
			Box(v, 6, 4, 1);
			paper.viewMats[i] = Shown(v, "view " + (i + 1)).sharedMaterial;
			NpView view = views[i] = v.AddComponent<NpView>();
			view.level = i + 1;
			// Found by name, so this relies on the RCam objects made in the city loop.
			view.rCam = paper.rCams[i] = GameObject.Find("RCam" + (i + 1)).camera;
			view.pCam = paperCam;
			view.locked = Keep(Obj("Locked " + (i + 1), v.transform));
			view.solved = Keep(Obj("Solved " + (i + 1), v.transform));
			view.solvedFunding = Keep(Obj("Solved Funding " + (i + 1), v.transform));
			ss.views[i] = v;
		}
		string[] items = { "telradex", "chute system", "commercial center", "hospital", "lifecycle", "ixbelor", "mobile systems", "GetCode", "ActivateCode", "GetCodeMS", "ActivateCodeMS", "zenrevo", "telradexc", "cytavo", "ixbelorc", "halloffame" };
		for (int i = 0; i < items.Length; i++)
			Box(Keep(Obj(items[i], scroll.transform, -7 + (i % 8) * 2, 304 - (i / 8) * 1.5f, 10)), 1.5f, 1, 1);
	}

	GUITexture Alerting(string name, Transform parent)
	{
		// Alerts sit at viewport (0, 0.5), take half the screen with the texture's ratio, pause
		// while shown through AlertPause, and start hidden.
		GUITexture t = Make<GUITexture>(name, parent, 0, 0.5f);
		t.gameObject.AddComponent<ScaleGUI>().aspectFromTexture = true;
		t.GetComponent<ScaleGUI>().size = 0.5f;
		t.gameObject.AddComponent<AlertPause>();
		t.gameObject.SetActive(false);
		return t;
	}

	void Scoring(Transform hud)
	{
		score.odorLimit = 10;
		// Each score text is a TextMesh under the HUD.
		TextMesh Text(string n) => Make<TextMesh>(n, hud);
		score.scoreText = Text("Score");
		score.moneyText = Text("Money");
		score.loanText = Make<TextMesh>("Loan", Obj("Loan Panel", hud).transform);
		score.nextPurchaseText = Text("Next Purchase");
		score.emissionsText = Text("Emissions");
		score.populationText = Text("Population");
		score.capacityText = Text("Capacity");
		for (int i = 0; i < 3; i++)
			score.status[i] = new Texture2D(1, 1) { name = new[] { "happy", "neutral", "angry" }[i] };
		score.peopleStatus = Make<GUITexture>("People", hud);
		score.loanGui = Obj("Loan Gui", hud);
		score.loanArrow = Obj("Loan Arrow", hud);
		score.moveLoanGui = Obj("Move Loan Gui", Make<Animator>("Loan Gui Anim", hud).transform).transform;
		score.moveLoanHud = Obj("Move Loan Hud", Make<Animator>("Loan Hud Anim", hud).transform).transform;
		score.arrowMoney = Make<GUITexture>("Arrow Money", hud);
		score.GreenUp = new Texture2D(1, 1) { name = "GreenUp" };
		score.RedDown = new Texture2D(1, 1) { name = "RedDown" };
	}

	GameObject Upgrader(string name, string tag, int level, Transform parent)
	{
		GameObject g = Keep(Obj(name, parent));
		// An 8-unit box carrying the tag the game matches the upgrade by.
		Box(g, 8, 8, 8, false, tag);
		UpgradeArea area = g.AddComponent<UpgradeArea>();
		area.level = level;
		area.range = 60;
		// Each upgrader has a hidden Upgrade child, like the Taifun station in city 3.
		Obj("Upgrade", g.transform).SetActive(false);
		return g;
	}

	static GameObject Tagged(string name, string tag, Transform parent)
	{
		GameObject g = Obj(name, parent);
		g.tag = tag;
		return g;
	}

	static void Spawn(string name, Transform city, float x, float y, float z)
	{
		// The BuildingSpawn tag marks the spot; the object has no components of its own.
		Obj(name, city, x, y, z).tag = "BuildingSpawn";
	}
}
