/*
 * At Awake, clones the model prefab under a shared "Classes" object beneath the UI root and points
 * the clone at this object. Every highlight, select, show, hide, button and axis message this
 * object receives is then forwarded to the clone, which does the work.
 */
using UnityEngine;

public class UIClass : MonoBehaviour 
{
	public UIClassModel model;
	
	/// <summary>
	/// Created on first use under UI.instance, so reading it can create the UI root.
	/// </summary>
	static Transform _classParent;
	static public Transform classParent
	{
		get
		{
			if(_classParent == null)
			{
				_classParent = new GameObject().transform;
				_classParent.name = "Classes";
				_classParent.parent = UI.instance.transform;
			}
			return _classParent;
		}
	}

	#region awakening
	void Awake()
	{
		// Without a model no clone is made, and each forwarding handler below would then call
		// SendMessage on a null field.
		if(model == null)
		{
			Debug.LogWarning(name+" has no model");
			return;
		}
		GetModel();
	}
	#endregion

	#region destroying
	void OnDestroy()
	{
	}
	#endregion
	
	#region methods
	/// <summary>
	/// Replaces the field's prefab reference with the clone, so later messages go to the clone.
	/// </summary>
	void GetModel()
	{
		var newModel = Instantiate(model.gameObject) as GameObject;
		newModel.transform.parent = classParent;
		model = newModel.GetComponent<UIClassModel>();
		model.target = gameObject;
	}

	#endregion
	
	#region MessageHanlders
	void OnHighlight(bool instant)
	{
		model.SendMessage("OnHighlight", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnUnHighlight(bool instant)
	{
		model.SendMessage("OnUnHighlight", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnSelect(bool instant)
	{
		model.SendMessage("OnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnUnSelect(bool instant)
	{
		model.SendMessage("OnUnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnShow(bool instant)
	{
		model.SendMessage("OnShow", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnHide(bool instant)
	{
		model.SendMessage("OnHide", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnButton(ButtonInfo info)
	{
		model.SendMessage("OnButton", info, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnAxis(AxisInfo info)
	{
		model.SendMessage("OnAxis", info, SendMessageOptions.DontRequireReceiver);
	}

	#endregion
}
