/*
 * Represents one level marker. Its delimiter sits half a level to the right, and when acquired the
 * "gotTag" stamp carries the number instead of the main text.
 */
using UnityEngine;

public class ShowLevelsPart : MonoBehaviour {

	tk2dTextMesh text;
	GameObject stamp;
	Transform delimiter;
	tk2dTextMesh stampText;
	void Awake()
	{
		delimiter = transform.FindChild("delimiter");
		stamp = transform.FindChild("gotTag").gameObject;
		text = GetComponent<tk2dTextMesh>();
		stampText = stamp.transform.GetComponentInChildren<tk2dTextMesh>();
	}
	internal void start (float spanPerLevel, int mL, bool acquired)
	{
		// When start runs before Awake has cached the parts, it caches them here while briefly
		// detached from its parent.
		if(delimiter==null)
		{
			var parent = transform.parent;
			transform.parent = null;
			Awake();
			transform.parent = parent;
		}
		delimiter.localPosition = new Vector3(spanPerLevel*0.5f, 0,0);
		stamp.SetActive(acquired);
		if(acquired) {
			text.text = string.Empty;
			stampText.text = mL.ToString();
		}

		else {
			text.text = mL.ToString();
		}
	}
}
