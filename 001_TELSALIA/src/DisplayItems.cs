using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of icons (opponents or allies): slot i shows the sprite of item i of the list, crossed
/// out when that item is in the crossed list; unused slots are hidden.
/// </summary>
public class DisplayItems : MonoBehaviour {
	public tk2dSprite[] slots;
	public GameObject[] crosses;
	public string[] sprites;
	public string lastBossSprite;

	public void UpdateMe(List<int> items, List<int> crossed = null) {
		for (int i = slots.Length; i-- > 0; ) {
			bool used = i < items.Count;
			slots[i].gameObject.SetActive(used);
			crosses[i].SetActive(used && crossed != null && crossed.Contains(items[i]));
			if (used) slots[i].SetSprite(sprites[items[i]]);
		}
	}

	public void ShowLastBoss() {
		UpdateMe(new List<int>());
		slots[0].gameObject.SetActive(true);
		slots[0].SetSprite(lastBossSprite);
	}
}
