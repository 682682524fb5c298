/*
 * Shows the current speed against a maximum on two text meshes and reports speed stats to
 * MissionMaster2. SetMaxSpeed resets the display, and each SetSpeed call turns the number red and
 * enlarges it when over the max, pulses it on speed gains, and adds up the time spent over the max
 * between calls. The drawn scale is the base scale plus two tweened extras, overflowScale and
 * bigBoostScale, which UpdateSpdScale recombines on every tween step. Update separately adds up
 * per-frame time at speed 30 or below and skips paused frames.
 */
using UnityEngine;
using DG.Tweening;

public class Speedometer : MonoBehaviour {
	private tk2dTextMesh curSpdT;
	private tk2dTextMesh maxSpdT;

	private float originalScale;

	private float maxSpeed;
	private float overflowScale;

	private float bigBoostScale;

	private bool wasOverflowing;
	private bool isOverflowingNoMore;
	private System.DateTime lastUpdate;

	private float speed;

	private System.DateTime lastUpdate2;

	protected void Awake() {
		this.curSpdT = this.GetComponent<tk2dTextMesh>();
		this.maxSpdT = this.transform.FindChild("max").GetComponent<tk2dTextMesh>();

		this.originalScale = this.curSpdT.scale.x;
	}

	public void SetMaxSpeed(float maxSpeed) {
		this.maxSpdT.text = "/" + maxSpeed;
		this.maxSpeed = maxSpeed;

		this.SetSpeed(0f, 0f);
		// Cleared after SetSpeed(0, 0) so the next over-max call does not count time from this
		// reset.
		this.lastUpdate = default(System.DateTime);
	}

	public void SetSpeed(float speed, float prevSpeed) {
		if (speed > this.maxSpeed) {
			// Grows with the excess: 25 over the max gives .25 + 25/75 ≈ .58; the extra part caps
			// at 1.5, so the term tops out at 1.75.
			this.overflowScale = .25f + Mathf.Min((speed - this.maxSpeed) / 75f * 1f, 1.5f);
			this.curSpdT.color = Color.red;
			this.UpdateSpdScale();

			MissionMaster2.Set("speedOver", speed - this.maxSpeed);
			// lastUpdate is default after SetMaxSpeed, so the first over-max call only starts the
			// clock.
			if (this.lastUpdate != default(System.DateTime)) {
				MissionMaster2.Increment("timeOverSpeed", (float)(System.DateTime.Now - this.lastUpdate).TotalSeconds);
			}
		} else {
			MissionMaster2.Call("underMaxSpeed");
			if (this.overflowScale > 0f) {
				MissionMaster2.Set("speedOver", 0f);
				this.curSpdT.color = Color.black;
				PuppetMaster.Tween("scaleOverflowSpeed", DG.Tweening.DOTween.To(() => {return overflowScale;}, (x) => { overflowScale = x; }, 0f, .275f), default(GameState)).SetEase(Ease.OutSine).OnUpdate(this.UpdateSpdScale);
			}
		}

		MissionMaster2.Set("curSpd", speed);
		if (speed - prevSpeed > 0f && !MainChar.instance.isLaunching) {
			// A gain of 10 gives 10/25 × 1.5 = .6; gains of 25 or more clamp at 1.5.
			this.bigBoostScale = Mathf.Clamp((speed - prevSpeed) / 25f * 1.5f, 0f, 1.5f);
			PuppetMaster.Tween("scaleSpeedoSpeed", DG.Tweening.DOTween.To(() => {return bigBoostScale;}, (x) => { bigBoostScale = x;}, 0f, .275f), default(GameState)).SetEase(Ease.InBack).OnUpdate(this.UpdateSpdScale);
		}

		curSpdT.text = ((int)speed)+"";

		this.speed = speed;

		this.lastUpdate = System.DateTime.Now;
	}

	protected void OnEnable() {
		// Restarts both timestamps on re-enable so time spent disabled is not counted. This
		// happens only once SetSpeed has set lastUpdate.
		if (lastUpdate != default(System.DateTime)) {
			lastUpdate2 = lastUpdate = System.DateTime.Now;
		}
	}

	private void UpdateSpdScale() {
		float scale = this.originalScale + this.overflowScale + this.bigBoostScale;
		this.curSpdT.scale = new Vector3(scale, scale, 1f);
	}

	protected void Update() {
		if (PuppetMaster.gameState == GameState.Pause) {
			lastUpdate2 = System.DateTime.Now; return;
		}
		if (this.speed > 30) {
			MissionMaster2.Call("overSpeed");
		} else {
			if(lastUpdate2 != default(System.DateTime))
				MissionMaster2.Increment("timeUnderSpeed", (float)(System.DateTime.Now - lastUpdate2).TotalSeconds);
		}
		lastUpdate2 = System.DateTime.Now;
	}
}
