using UnityEngine;

/// <summary>
/// The game camera. Each late update it places itself at toFollow plus wantedPosition and
/// wantedOffset (x taken from followX when set), easing in y and kept within maxX, maxY and
/// lowerLimit. Zoom goes through the tk2d camera.
/// </summary>
public class Cameraman : MonoBehaviour {
	public static Cameraman inst;
	public Transform toFollow, followX;
	public Vector2 wantedPosition, wantedOffset;
	public float maxX = 100000, maxY = 100000, lowerLimit = 0;
	[HideInInspector] public Camera cam;
	[HideInInspector] public tk2dCamera tk2dCam;
	bool stopped;

	void Awake() {
		inst = this;
		cam = GetComponent<Camera>();
		tk2dCam = GetComponent<tk2dCamera>();
	}

	/// <summary>
	/// Nothing else gives each run's GameHelper its camera, so the camera links itself.
	/// </summary>
	void LateUpdate() {
		if (GameHelper.instance != null) GameHelper.instance.camera = this;
		update();
	}

	public void update() {
		if (stopped || !toFollow) return;
		Vector3 p = transform.position;
		p.x = Mathf.Min((followX ? followX : toFollow).position.x + wantedPosition.x + wantedOffset.x, maxX);
		p.y = Mathf.Lerp(p.y, toFollow.position.y + wantedPosition.y + wantedOffset.y, 0.2f);
		p.y = Mathf.Max(Mathf.Min(p.y, maxY), lowerLimit);
		transform.position = p;
	}

	/// <summary>
	/// Where the camera stands relative to t, in the same terms as wantedPosition.
	/// </summary>
	public Vector3 positionFromCam(Transform t) {
		return transform.position - t.position;
	}

	/// <summary>
	/// Ends following for good, so tweens can move the camera for the ending.
	/// </summary>
	public void StopEverything() {
		stopped = true;
		toFollow = followX = null;
	}

	void OnDestroy() {
		if (inst == this) inst = null;
	}
}
