/*
 * Setting target hands the given object to every UIReaction, UIControl and UIControlReaction on
 * this object.
 */
using UnityEngine;

public class UIClassModel : MonoBehaviour 
{
	
	/// <summary>
	/// Write-only: the value is only passed on through each component's SetMyItem and is not stored
	/// here.
	/// </summary>
	public GameObject target
	{
		set
		{
			var behaviours = GetComponents<UIReaction>();
			int i = behaviours.Length;
			while(i-->0)
			{
				behaviours[i].SetMyItem(value);
			}

			var controls = GetComponents<UIControl>();
			i = controls.Length;
			while(i-->0)
			{
				controls[i].SetMyItem(value);
			}
			
			var controlReacts = GetComponents<UIControlReaction>();
			i = controlReacts.Length;
			while(i-->0)
			{
				controlReacts[i].SetMyItem(value);
			}
		}
	}
}
