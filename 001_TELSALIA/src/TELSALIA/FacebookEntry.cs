using UnityEngine;

/// <summary>
/// A Facebook user on the friends' leaderboard (the player too, isMe): name, score (distance in
/// hundreds), rank, and the profile picture once loaded.
/// </summary>
public class FacebookEntry {
	public static Texture2D defaultFace;
	public string id, name, score, faceURL;
	public int scoreInt, rank;
	public bool isMe;
	public Texture2D face;
	GameObject go;

	public FacebookEntry(string name, string score, string id) {
		this.name = name;
		this.id = id;
		SetScore(score);
	}

	public void SetScore(string score) {
		this.score = score;
		int.TryParse(score, out scoreInt);
	}

	public void SetScore(int score) {
		scoreInt = score;
		this.score = score.ToString();
	}

	/// <summary>
	/// This user's own copy of the prefab (a face), made on first use and linked to this entry.
	/// </summary>
	public GameObject GetGameObject(GameObject prefab) {
		if (go == null) {
			go = Object.Instantiate(prefab);
			go.GetComponentInChildren<FacebookEntryLink>().entry = this;
		}
		return go;
	}

	/// <summary>
	/// Shows the picture, the default one until this user's has loaded.
	/// </summary>
	public void ShowFace(SpriteRenderer rend) {
		Texture2D tex = face != null ? face : defaultFace;
		if (tex != null) {
			rend.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
		}
		if (face == null && TELSALIA.FBManager.instance != null) {
			TELSALIA.FBManager.instance.LoadFriendsAvatar(this, () => ShowFace(rend));
		}
	}
}
