/*
 * Runs the flow of one city level. SetupCity resets the per-city alert state and queues that
 * city's opening alert or video. ShowAlert loads an alert texture after a delay and shows it.
 * Alerted reacts to each dismissed alert by name, which chains further alerts, videos, tutorials,
 * camera moves, the difficulty choice and progress saved in PlayerPrefs. PlayVideo maps ids to
 * ShowVideo runs, which fade, play a fullscreen movie, restore pause state and then trigger any
 * follow-up step. Update sends Escape to the open alert or newspaper and turns short taps into
 * raycasts that route the selected truck, place buildings or buy upgrades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainControls : MonoBehaviour
{
  /// <summary>
  /// One flag per city, indexed by citym, set when that city's opening sequence is done. SetupCity
  /// returns early once it is set, and outside the tutorial Update ignores taps while it is false.
  /// </summary>
  private bool[] setup = new bool[3];
  public bool[] Setup { get => setup; set => setup = value; }

  public static GameObject gtFull = null;
  public CityBuilder[] cityBuilders;
  public GameObject difficulty;
  public GameObject newsPaper;
  public Camera[] cams;
  public GameObject videoCam;
  public GameObject videoPlayer;
  public Fade fader;
  [HideInInspector]
  public GarbageTruckControl[] garbageTrucks;
  [HideInInspector]
  public Vector3 tutorialTarget;
  /// <summary>
  /// Name of the last alert texture that loaded; it stays unchanged when a load returns nothing.
  /// </summary>
  public string lastAlert;
  /// <summary>
  /// Receives every requested alert name; SetupCity clears it.
  /// </summary>
  public List<string> alertQueue = new List<string>();

  public static bool blocked;
  /// <summary>
  /// The setter goes through mc, so it needs Awake to have run. Each set starts a coroutine that
  /// clears the flag after 0.5 s, so a block lasts at most that long unless Update consumes it
  /// sooner on the next release.
  /// </summary>
  public static bool Blocked
  {
    get
    {
      return blocked;
    }

    set
    {
      blocked = value;
      mc.CancelBlock();
    }
  }

  private void CancelBlock()
  {
    StartCoroutine(CancelBlockC());
  }

  private IEnumerator CancelBlockC()
  {
    yield return new WaitForSeconds(0.5f);
    blocked = false;
  }

  private GUITexture alert;
  private static int selectedTruck;
  /// <summary>
  /// The setter marks the truck at the new index as selected and deselects every other non-null
  /// slot.
  /// </summary>
  public static int SelectedTruck
  {
    get
    {
      return selectedTruck;
    }

    set
    {
      selectedTruck = value;
      for (int i = 0; i < mc.garbageTrucks.Length; i++)
      {
        if (i == selectedTruck)
          mc.garbageTrucks[i].ToggleSelected(true);
        else if (mc.garbageTrucks[i])
          mc.garbageTrucks[i].ToggleSelected(false);
      }
    }
  }
  private int citym;
  private Vector2 touchPosition;
  private Camera cam;
  private CameraControl cameraControl;
  private UIControl uiControl;
  private int extensions;
  private float wait;
  private int tutorialTrigger;
  private static MainControls mc;

  /// <summary>
  /// Assigning mc here, before any Start, lets the static Blocked and SelectedTruck setters reach
  /// this instance.
  /// </summary>
  void Awake()
  {
    mc = this;
    gtFull = GameObject.FindGameObjectWithTag("GT Full");
    alert = FindObjectOfType<UIControl>().alert;
  }

  void Start()
  {
    // Array.Resize keeps the existing entries and pads with null up to four, or truncates.
    Array.Resize(ref garbageTrucks, 4);
    cam = Camera.main;
    selectedTruck = 0;
    cameraControl = cam.GetComponent<CameraControl>();
    uiControl = FindObjectOfType<UIControl>();
  }

  public void SetupCity()
  {
    GameObject.Find("PenaltyText").GetComponent<MeshRenderer>().enabled = false;
    // City number minus one, clamped to 0..99; for example city 3 gives index 2, and city 0 gives
    // 0.
    citym = Mathf.Clamp(ScoreManager.city - 1, 0, 99);
    extensions = 0;
    // The alert state is reset before the early return below, so it is reset on every call.
    alertQueue.Clear();
    alertQueue.TrimExcess();
    lastAlert = null;
    // Run only once
    if (setup[citym] || ScoreManager.city == 0)
      return;

    // Tutorial stuffs
    FindObjectOfType<Tutorial>().ClearTutorial();
    if (ScoreManager.city == 1)
    {
      cameraControl.ResetRotation();
      // A stored value of 2 is written when the level is won, so replays offer a difficulty
      // choice; otherwise the tutorial video (id 0) plays.
      if (PlayerPrefs.GetInt("Level" + ScoreManager.city.ToString()) == 2)
      {
        StartCoroutine(ShowAlert("Select Difficulty", 0.2f));
        difficulty.SetActive(true);
      }
      else
        PlayVideo(0);
    }

    if (ScoreManager.city == 2)
    {
      cameraControl.ResetRotation();
      // Cities 2 and 3 move to "Start Position" at maximum zoom and show their start alert after 1
      // s; dismissing that alert runs FirstTick.
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov);
      StartCoroutine(ShowAlert("Level 2 Start", 1));
    }

    if (ScoreManager.city == 3)
    {
      cameraControl.ResetRotation();
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov);
      StartCoroutine(ShowAlert("Level 3 Start", 1));
    }
  }

  /// <summary>
  /// Waits, records the name, then loads the texture from Resources/Alerts. The popup is shown only
  /// when the newspaper is hidden or the delay is at most 0.05 s; otherwise only the texture is
  /// swapped. An alert that is already visible is rescaled instead of re-enabled.
  /// </summary>
  public IEnumerator ShowAlert(string tex, float delay)
  {
    yield return new WaitForSeconds(delay);
    alertQueue.Add(tex);
    alert.texture = Resources.Load("Alerts/" + tex) as Texture;
    if (alert.texture)
      lastAlert = alert.texture.name;
    if (!newsPaper.activeSelf || !(delay > 0.05f))
    {
      AudioManager.PlayAudio(AudioManager.UI_Info_PopUp);
      if (alert.gameObject.activeSelf)
        alert.GetComponent<ScaleGUI>().UpdateScale();
      else
        alert.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Receives the name of the dismissed alert's texture, for example from Update on Escape. Control
  /// is given back to the camera first. Most branches return; those that don't fall through to
  /// checks that test other names.
  /// </summary>
  public void Alerted(string alertName)
  {
    AudioManager.PlayAudio(AudioManager.UI_Close_PopUp);
    cameraControl.Controllable = true;
    if (alertName == "Welcome")
    {
      // The first tutorial starts only at difficulty 0.
      if (ScoreManager.difficulty == 0)
        FindObjectOfType<Tutorial>().StartTutorial(1);
      return;
    }

    if (alertName == "Garbage Point")
    {
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov);
      StartCoroutine(ShowAlert("Start", 0.8f));
      // Marks this city as set up, which lets Update accept taps.
      setup[citym] = true;
      return;
    }

    if (alertName == "RecyclingT")
    {
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov - 4f);
      StartCoroutine(ShowAlert("Recycling Upgrade", 0.8f));
      return;
    }

    if (alertName == "TelraDexT")
    {
      StartCoroutine(ShowAlert("TelraDex Upgrade", 0.8f));
      return;
    }

    if (alertName == "Recycling Upgrade")
    {
      cameraControl.ResetRotation();
      FindObjectOfType<Tutorial>().StartTutorial(2);
    }

    if (alertName == "TelraDex Upgrade")
    {
      cameraControl.ResetRotation();
      FindObjectOfType<Tutorial>().StartTutorial(3);
    }

    if (alertName == "IxbeLorT")
    {
      cameraControl.MoveCamera(GameObject.Find("Landfill").transform.position, cameraControl.maxFov - 4f);
      StartCoroutine(ShowAlert("IxbeLor Upgrade", 0.8f));
      return;
    }

    // No return here; the later name checks cannot match "Start".
    if (alertName == "Start")
    {
      FindObjectOfType<CityBuilder>().FirstTick();
      setup[citym] = true;
    }

    if (alertName == "Level 2 Start")
    {
      ScoreManager.difficulty = 0;
      FindObjectOfType<CityBuilder>().FirstTick();
      setup[citym] = true;
      return;
    }

    if (alertName == "Level 3 Start")
    {
      ScoreManager.difficulty = 0;
      FindObjectOfType<CityBuilder>().FirstTick();
      setup[citym] = true;
      return;
    }

    if (alertName == "Lose Recycling")
    {
      FindObjectOfType<ScoreManager>().DoPenalty();
      GameObject.Find("PenaltyText").GetComponent<MeshRenderer>().enabled = false;
      return;
    }

    // Saves the level as won (2) and stores a marker for Advanced or Expert. The next level is
    // unlocked (1) only if it was still 0, so a next level already won keeps its 2. Example:
    // winning city 1 on Expert writes Level1=2, Level1Expert=1, and Level2=1 if Level2 was 0.
    if (alertName == "Win TelraDex" || alertName == "Win IxbeLor")
    {
      PlayerPrefs.SetInt("Level" + ScoreManager.city.ToString(), 2);
      if (ScoreManager.difficulty == 1)
        PlayerPrefs.SetInt("Level"+ ScoreManager.city.ToString() + "Advanced", 1);
      if (ScoreManager.difficulty == 2)
        PlayerPrefs.SetInt("Level" + ScoreManager.city.ToString() + "Expert", 1);
      if (PlayerPrefs.GetInt("Level" + (ScoreManager.city + 1).ToString()) == 0)
        PlayerPrefs.SetInt("Level" + (ScoreManager.city + 1).ToString(), 1);
      GameObject.Find("City" + ScoreManager.city).GetComponent<CitySetup>().finished = true;
      PlayVideo(6);
      FindObjectOfType<HallOfFame>().Completed();
      return;
    }
    // Same saved progress as the win above, but no closing video plays.
    if (alertName == "Win TelraDex HV")
    {
      PlayerPrefs.SetInt("Level" + ScoreManager.city.ToString(), 2);
      if (ScoreManager.difficulty == 1)
        PlayerPrefs.SetInt("Level" + ScoreManager.city.ToString() + "Advanced", 1);
      if (ScoreManager.difficulty == 2)
        PlayerPrefs.SetInt("Level" + ScoreManager.city.ToString() + "Expert", 1);
      if (PlayerPrefs.GetInt("Level" + (ScoreManager.city + 1).ToString()) == 0)
        PlayerPrefs.SetInt("Level" + (ScoreManager.city + 1).ToString(), 1);
      GameObject.Find("City" + ScoreManager.city).GetComponent<CitySetup>().finished = true;
      FindObjectOfType<HallOfFame>().Completed();
      return;
    }

    if (alertName == "Lose Money")
    {
      // Both branches open the newspaper; without a checkpoint (0) the city is also marked
      // finished. The builder index uses city minus one.
      if (cityBuilders[ScoreManager.city - 1].lastCheckpoint != 0)
      {
        FindObjectOfType<UIControl>().openNewsPaper(0f);
        return;
      }
      else if (cityBuilders[ScoreManager.city - 1].lastCheckpoint == 0)
      {
        GameObject.Find("City" + ScoreManager.city).GetComponent<CitySetup>().finished = true;
        FindObjectOfType<UIControl>().openNewsPaper(0f);
        return;
      }
    }

    if (alertName == "Restart")
    {
      PauseManager.paused = false;
      cameraControl.Controllable = true;
      return;
    }

    if (alertName == "New Regulations")
    {
      PlayVideo(3);
      return;
    }

    if (alertName == "TelraDex Announcement")
    {
      PlayVideo(5);
      PauseManager.funding = true;
      // Only in the first city, population below 414 is raised to 414 before the checkpoint tick
      // runs.
      if (citym == 0 && cityBuilders[0].population < 414)
      {
        cityBuilders[0].population = 414;
        cityBuilders[0].TickCheckCblock();
      }
      return;
    }

    if (alertName == "TelraDex")
    {
      cityBuilders[citym].EnablePurchase(0);
      // Flies to the "Building Placement(Clone)" child under the builder's root at zoom 8 so the
      // new purchase is in view.
      cameraControl.MoveCamera(cityBuilders[citym].transform.root.FindChild("Building Placement(Clone)").position, 8f);
      return;
    }

    if (alertName.Contains("Tutorial"))
    {
      // Pause is applied 0.2 s later through Invoke by method name, so renaming PauseDelay breaks
      // this.
      Invoke("PauseDelay", 0.2f);
      return;
    }

    if (alertName == "Road Work")
    {
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov);
      return;
    }

    // Dismissing the chooser directly has the same effect as picking Beginner, which keeps the
    // tutorial video.
    if (alertName == "Select Difficulty")
    {
      difficulty.SetActive(false);
      ScoreManager.difficulty = 0;
      cityBuilders[citym].UpdateDifficulty();
      PlayVideo(0);
    }

    if (alertName == "Difficulty Beginner")
    {
      difficulty.SetActive(false);
      ScoreManager.difficulty = 0;
      cityBuilders[citym].UpdateDifficulty();
      PlayVideo(0);
    }

    // Advanced and Expert skip the tutorial: they unpause, mark the tutorial as seen, flag the
    // city as set up and start the first tick at once.
    if (alertName == "Difficulty Advanced")
    {
      difficulty.SetActive(false);
      ScoreManager.difficulty = 1;
      cityBuilders[citym].UpdateDifficulty();
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov - 2);
      PauseManager.tutorial = false;
      PauseManager.paused = false;
      cameraControl.Controllable = true;
      Setup[0] = true;
      PlayerPrefs.SetInt("SeenTutorial", 1);
      FindObjectOfType<CityBuilder>().FirstTick();
      setup[citym] = true;
    }

    if (alertName == "Difficulty Expert")
    {
      difficulty.SetActive(false);
      ScoreManager.difficulty = 2;
      cityBuilders[citym].UpdateDifficulty();
      cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov - 2);
      PauseManager.tutorial = false;
      PauseManager.paused = false;
      cameraControl.Controllable = true;
      Setup[0] = true;
      PlayerPrefs.SetInt("SeenTutorial", 1);
      FindObjectOfType<CityBuilder>().FirstTick();
      setup[citym] = true;
    }

    // Both funding-info alerts open external web pages in the browser.
    if (alertName == "Funding Info MT")
    {
      Application.OpenURL("http://www.vendor-one.example/automatic_solid_waste_collection_system/");
      return;
    }

    if (alertName == "Funding Info MS")
    {
      Application.OpenURL("http://www.vendor-two.example/rfid-based-waste-sorting/");
      return;
    }

    // Hides the funding panel, clears the funding pause flag, then enables purchase 0 and frames
    // it the same way as the "TelraDex" alert.
    if (alertName == "Funding MT1")
    {
      StartCoroutine(uiControl.DisableAlert(uiControl.telradexFunding));
      PauseManager.funding = false;
      cityBuilders[citym].EnablePurchase(0);
      cameraControl.MoveCamera(cityBuilders[citym].transform.root.FindChild("Building Placement(Clone)").position, 8f);
      return;
    }
  }

  void PauseDelay()
  {
    PauseManager.paused = true;
  }

  /// <summary>
  /// Waits, then plays the video; the delay is in seconds.
  /// </summary>
  IEnumerator PlayVideoDelay(int videoId, float delay)
  {
    yield return new WaitForSeconds(delay);
    PlayVideo(videoId);
  }


  /// <summary>
  /// Maps an id to a movie name and camera settings; ids outside 0..6 do nothing. Ids 0 and 2 to 4
  /// look up their camera anchor by object name, so those objects must exist in the scene.
  /// </summary>
  public void PlayVideo(int videoId)
  {
    if (videoId == 0)
      StartCoroutine(ShowVideo("00__Tutorial", 7, GameObject.Find("video 1.0").transform, 53, false, true, GameObject.Find("video 1.0").transform.position, 18));
    else if (videoId == 1)
      StartCoroutine(ShowVideo("1_telradex_vs_traditional_inlets", 33, null, cameraControl.defaultFov, false, false, Vector3.zero, 0));
    else if (videoId == 2)
      StartCoroutine(ShowVideo("2", 17, GameObject.Find("video 1.2").transform, 29, false, false, Vector3.zero, 0));
    else if (videoId == 3)
      StartCoroutine(ShowVideo("3__amendment_to_the_law", 22, GameObject.Find("video 1.3").transform, 29, false, false, Vector3.zero, 0));
    else if (videoId == 4)
      StartCoroutine(ShowVideo("4_traditional_to_recycling", 8, GameObject.Find("video 1.4").transform, 29, false, false, Vector3.zero, 0));
    else if (videoId == 5)
      StartCoroutine(ShowVideo("5_mt_esittely_aanestys", 29, null, 29, true, false, Vector3.zero, 0));
    else if (videoId == 6)
      StartCoroutine(ShowVideo("mt_inlets_thankyou", 5, null, 29, true, false, Vector3.zero, 0));
  }

  /// <summary>
  /// With a target and no snap, the camera flies to the target and waits 1.8 s before fading. The
  /// movie plays between the fade-in and the fade-out.
  /// </summary>
  public IEnumerator ShowVideo(string video, float length, Transform targetObject, float zoom, bool snap, bool overridePos, Vector3 posToReset, float overrideZoom)
  {
    videoCam.SetActive(true);

    if (targetObject && !snap)
    {
      cameraControl.ResetRotation();
      cameraControl.MoveCameraWithRot(targetObject.position, targetObject.rotation, zoom, snap, overridePos, posToReset, overrideZoom);
      yield return new WaitForSeconds(1.8f);
    }
    // Fade, run video and reset everything after it has finished
    yield return StartCoroutine(fader.FadeIn());
    Handheld.PlayFullScreenMovie(video + ".mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
    yield return StartCoroutine(fader.FadeOut());

    // After playback the pause and video flags are cleared. The game is paused again if an alert
    // is still visible, so an open alert stays modal.
    if (targetObject)
      cameraControl.ResetControllable();
    PauseManager.paused = false;
    PauseManager.video = false;
    fader.gameObject.SetActive(false);
    videoCam.SetActive(false);
    if (alert.gameObject.activeSelf)
      PauseManager.paused = true;

    // additional actions after some videos
    if (video == "00__Tutorial")
    {
      yield return new WaitForSeconds(1.3f);
      cameraControl.MoveCamera(GameObject.Find("Landfill").transform.position, 8f);
      StartCoroutine(ShowAlert("Welcome", 0.6f));
    }
    else if (video == "3__amendment_to_the_law")
    {
      cityBuilders[citym].Alert(0);
    }
    else if (video == "4_traditional_to_recycling")
    {
      cityBuilders[citym].checkpointAlert.SetActive(true);
    }
    else if (video == "5_mt_esittely_aanestys")
    {
      uiControl.telradexFunding.SetActive(true);
    }
  }

  /// <summary>
  /// Escape first dismisses a visible alert. Failing that, it opens the newspaper unless the camera
  /// is free, and it quits while the newspaper is open.
  /// </summary>
  void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (alert.gameObject.activeSelf)
      {
        alert.gameObject.SetActive(false);
        Alerted(alert.texture.name);
        return;
      }
      if (!newsPaper.activeSelf && !cameraControl.freeCamera)
      {
        FindObjectOfType<UIControl>().openNewsPaper(0f);
        return;
      } else if (newsPaper.activeSelf)
      {
        Application.Quit();
        return;
      }

    }
    // Taps are ignored while paused, before the city is set up or with the newspaper open, unless
    // the tutorial is running.
    if (PauseManager.paused || !setup[citym] || newsPaper.activeSelf)
      if (!PauseManager.tutorial)
        return;

    if (Input.GetMouseButtonDown(0))
    {
      // The press position is kept so the release can be compared with it.
      touchPosition = Input.GetTouch(0).position;
    }
    if (Input.GetMouseButtonUp(0))
    {
      // Avoid clicking when zooming
      RaycastHit hitInfo;
      Vector2 touchPositionEnd = Input.GetTouch(0).position;
      // A pending block swallows exactly one release and clears itself.
      if (blocked)
      {
        blocked = false;
        return;
      }
      // A release counts as a tap only if it stays within 4% of the press position, by ratio, on
      // both axes. For example, a press at x 500 and release at 515 gives 1.03 and is accepted,
      // while 530 gives 1.06 and is rejected.
      if (Physics.Raycast(cam.ScreenPointToRay(touchPositionEnd), out hitInfo, 1000) && touchPositionEnd.x / touchPosition.x > 0.96f && touchPositionEnd.x / touchPosition.x < 1.04f && touchPositionEnd.y / touchPosition.y > 0.96f && touchPositionEnd.y / touchPosition.y < 1.04f)
      {
        // In the tutorial, a tap near the target is snapped onto it and a tap on an upgrade is
        // allowed; both unpause and close the alert, and any other tap is dropped.
        if (PauseManager.tutorial)
        {
          NavMeshHit navMeshHit;
          NavMesh.SamplePosition(hitInfo.point, out navMeshHit, 100f, 1);
          if (navMeshHit.position.x / tutorialTarget.x > 0.96f && navMeshHit.position.x / tutorialTarget.x < 1.04f && navMeshHit.position.z / tutorialTarget.z > 0.88f && navMeshHit.position.z / tutorialTarget.z < 1.12f)
          {
            hitInfo.point = tutorialTarget;
            PauseManager.paused = false;
            uiControl.DisableAlert();
          }
          else if (hitInfo.collider.tag.Contains("Upgrade"))
          {
            PauseManager.paused = false;
            uiControl.DisableAlert();
          }
          else
          {
            return;
          }

        }

        // A full truck still takes the new route; only the sound differs.
        if (hitInfo.collider.tag == "Road" && Time.timeScale != 0)
        {
          // Click only on roads
          if (!garbageTrucks[selectedTruck].full)
            AudioManager.PlayAudio(AudioManager.UI_Click);
          else AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);

          garbageTrucks[selectedTruck].UpdateRoute(hitInfo.point);
        }
        else if (hitInfo.collider.tag == "Building Placement")
        {
          // Place the building
          hitInfo.collider.GetComponent<BuildingPlacement>().Build();
          if (ScoreManager.city == 1 && hitInfo.collider.GetComponent<BuildingPlacement>().BuildingType == buildingT.RecyclingCenter)
            AudioManager.PlayAudio(AudioManager.UI_Info_PopUp);
        }
        else if (hitInfo.collider.tag == "Upgrade 3 Extend")
        {
          // Each city allows at most two extensions, since SetupCity resets the count. The 10000
          // cost needs money strictly above 10000.
          if (extensions >= 2)
            return;

          ScoreManager scoreM = FindObjectOfType<ScoreManager>();
          if (scoreM.money > 10000)
          {
            scoreM.UpdateMoney(-10000);
            AudioManager.PlayAudio(AudioManager.UI_Upgrade);
            FindObjectOfType<CityBuilder>().ExtendMT();
            extensions++;
          }
          else
          {
            // A delay of 0 makes this alert pop up even over the newspaper.
            StartCoroutine(ShowAlert("Not Enough Money", 0));
          }
        }
        else if (hitInfo.collider.tag == "Upgrade 1")
        {
          // Perform recycling upgrade
          hitInfo.collider.transform.parent.parent.GetComponent<GarbagePoint>().Upgrade(1, false);
        }
        else if (hitInfo.collider.tag == "Upgrade 2")
        {
          // Perform IxbeLor upgrade
          hitInfo.collider.transform.parent.parent.GetComponent<GarbagePoint>().Upgrade(2, false);
        }
        else if (hitInfo.collider.tag == "Upgrade 3")
        {
          // Perform TelraDex upgrade
          hitInfo.collider.transform.parent.parent.GetComponent<GarbagePoint>().Upgrade(3, false);
        }
      }
    }
  }
}
