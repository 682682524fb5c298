using UnityEngine;

/// <summary>
/// Base of reactions to controller input; on a UIClassModel it receives the item it serves.
/// </summary>
public class UIControlReaction : MonoBehaviour
{
	protected GameObject myItem;

	public virtual void SetMyItem(GameObject obj)
	{
		myItem = obj;
	}
}
