/*
 * Shows the "visual" child only while Master.caller.Echo(toEcho) is true, checking on enable and
 * on every "shopUpdated" message.
 */
using UnityEngine;

public class ShopNotification : MonoBehaviour {

	GameObject visual;
	public string toEcho = "checkCanBeBought";
	
	void Awake() {
		visual = transform.FindChild("visual").gameObject;
		Master.caller.Listen("shopUpdated", this.OnEnable);
	}
	void OnEnable() {
		if(visual==null || Master.caller==null) return;
		visual.SetActive(Master.caller.Echo(toEcho));
	}
}
