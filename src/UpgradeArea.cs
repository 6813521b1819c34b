using UnityEngine;

/// <summary>
/// The range of an upgrade building: level 1 for the recycling center, 2 (IxbeLor) for Metrosense,
/// 3 (TelraDex) for the waste station and the Taifun station. Garbage points within range and below
/// that level get their Upgrade button, tagged "Upgrade" plus the level, which MainControls acts on.
/// </summary>
public class UpgradeArea : MonoBehaviour {
	public int level;
	public float range;

	bool show;

	public bool Show
	{
		get { return show; }
	}

	void Start () {
		ToggleRange(true);
	}

	/// <summary>
	/// Range is measured on the ground plane, since the building rises from below ground as it is
	/// built.
	/// </summary>
	public void ToggleRange (bool on) {
		show = on;
		transform.FindChild("Upgrade").gameObject.SetActive(on);

		string upgradeTag = "Upgrade " + level;
		GarbagePoint[] points = FindObjectsOfType<GarbagePoint>();
		for (int i = 0; i < points.Length; i++) {
			GameObject button = points[i].transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject;
			if (on) {
				Vector3 offset = points[i].transform.position - transform.position;
				offset.y = 0;
				if (points[i].UpgradeLevel < level && offset.sqrMagnitude < range * range) {
					button.tag = upgradeTag;
					button.SetActive(true);
				}
			}
			else if (button.tag == upgradeTag) {
				button.SetActive(false);
			}
		}
	}
}
