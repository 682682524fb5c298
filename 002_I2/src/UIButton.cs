/*
 * Button in a group: on select it runs a handler delegate, or a method looked up by name on
 * UI.FPI. It tests its own Collider2D against touch points each frame. A hit is not selected at
 * once: it is queued, and when the deferred ActualSelect runs, the queued button with the lowest z
 * is selected and the queue is cleared. Availability follows the DisableAll, DisableAllBut and
 * RecoverFromDisable events on UI.caller and is shown to other components through SendMessage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class UIButton : UIGrouped
{
	/// <summary>
	/// Names that stay selectable while their control is not fully active.
	/// </summary>
	public static List<string> specialPermissions = new List<string>();
	private UnityEngine.Object fpi;
	protected UIControl myControl;

	protected MethodInfo SF;

	protected Action<UIItem> toInvoke;

	public string function;

	private bool highlit;

	protected Collider2D myCollider;

	private bool _available = true;
	
	private bool wasOnDisable;

	/// <summary>
	/// Shared by all buttons: holds the buttons hit by touches until ActualSelect clears it.
	/// </summary>
	private static List<UIButton> selecteds = new List<UIButton>();

	private Camera myCamera;

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is false when the control is inactive and the name
	/// has no permission, or when the button is unavailable.
	/// </summary>
	private bool canBeSelected
	{ 
		get
		{
			if(myControl != null)
			{
				if(!myControl.isAllActive && !specialPermissions.Contains(name) || !_available)
				{
					return false;
				}
			}
			else if(!_available)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// SF stays null if function names no public method on the FPI object. Layers 5 and 15 use the
	/// UI camera; other layers use the object named "gameCamera".
	/// </summary>
	protected override void Awake2()
	{
		base.Awake2();

		fpi = UI.FPI;
		SF = fpi.GetType().GetMethod(function);

		myCollider = GetComponentInChildren<Collider2D>(true);

		UI.caller.Listen("DisableAll", OnDisableAll);
		UI.caller.Listen<string[]>("DisableAllBut", OnDisableAllBut);

		if(gameObject.layer == 5 || gameObject.layer == 15)
		{
			myCamera = UI.camera;
		}
		else
		{
			myCamera = GameObject.Find("gameCamera").GetComponent<Camera>();
		}
	}
	
	
	/// <summary>
	/// Waits for RecoverFromDisable only after being disabled by the event.
	/// </summary>
	private void OnDisableAll()
	{
		available = false;
		wasOnDisable = true;
		
		UI.caller.Listen("RecoverFromDisable", OnRecoverFromDisable);
	}
	
	/// <summary>
	/// Listed buttons become available and stop waiting for recovery. Others are disabled only if
	/// they are available now, so a button that was already unavailable stays as it is after
	/// recovery.
	/// </summary>
	private void OnDisableAllBut(string[] name)
	{
		if(Array.IndexOf(name, base.name) == -1 && available && !wasOnDisable)
		{
			available = false;
			wasOnDisable = true;
			
			UI.caller.Listen("RecoverFromDisable", OnRecoverFromDisable);
		}
		else if(Array.IndexOf(name, base.name) > -1)
		{
			available = true;
			wasOnDisable = false;
			
			UI.caller.CancelListen("RecoverFromDisable", OnRecoverFromDisable);
		}
	}
	
	private void OnRecoverFromDisable()
	{
		UI.caller.CancelListen("RecoverFromDisable", OnRecoverFromDisable);
		
		wasOnDisable = false;
		available = true;
	}

	public virtual void SetMyControl(UIControl myControl)
	{
		this.myControl = myControl;
		if(string.IsNullOrEmpty(group))
		{
			group = myControl.name;
			RegisterToGroup(group);
		}
	}

	/// <summary>
	/// Passing instant bypasses the canBeSelected check.
	/// </summary>
	public virtual bool Select(bool instant = false)
	{
		if(!canBeSelected && !instant)
		{
			return false;
		}
		
		CleanSelect(instant);
		
		return true;
	}
	
	protected virtual void CleanSelect(bool instant)
	{
		SendMessage("OnSelect", instant, SendMessageOptions.DontRequireReceiver);
		GroupSelectMe(instant);
		if(myControl != null)
		{
			myControl.selectedButton = this;
		}
		Invoke();
	}

	/// <summary>
	/// A delegate set through SetInvoke takes priority. The reflected method receives this button
	/// as its only argument.
	/// </summary>
	protected void Invoke()
	{
		if(toInvoke != null)
		{
			toInvoke(this);
			return;
		}

		if(SF == null)
		{
			return;
		}
		SF.Invoke(fpi, new object[]{this});
	}
	
	/// <summary>
	/// Unless instant, the call is skipped when the control is inactive, the button is unavailable
	/// or it is already highlighted. Without a control it always proceeds. The highlight also
	/// selects when highlightMeansSelect is yes, or is controller while UI.usesControllers is set.
	/// </summary>
	internal virtual void Highlight(bool instant = false)
	{
		if(myControl != null && (!myControl.isAllActive || !_available || highlit) && !instant)
		{
			return;
		}
		
		SendMessage("OnHighlight", instant, SendMessageOptions.DontRequireReceiver);
		
		if(myControl != null && (myControl.highlightMeansSelect == HighlightToSelectType.yes
		                         || (UI.usesControllers && myControl.highlightMeansSelect == HighlightToSelectType.controller)))
		{
			Select(instant);
		}
		highlit = true;
	}

	internal virtual void UnHighlight(bool instant = false)
	{
		if(myControl != null && (!myControl.isAllActive || !_available || !highlit) && !instant)
		{
			return;
		}
		SendMessage("OnUnHighlight", instant, SendMessageOptions.DontRequireReceiver);
		highlit = false;
	}
	
	/// <summary>
	/// Leaving the group selection also clears this button's selected and highlighted state.
	/// </summary>
	protected override void UnGroupSelect(bool instant = false)
	{
		base.UnGroupSelect(instant);
		
		UnSelect(instant);
		UnHighlight(instant);
	}

	public void SetInvoke(Action<UIItem> toInvoke)
	{
		this.toInvoke = toInvoke;
	}

	void OnEnable()
	{
	}
	
	public virtual void UnSelect(bool instant = false)
	{
		SendMessage("OnUnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only touches in the Began phase count. The screen point takes this button's z before it is
	/// mapped to world space through the chosen camera.
	/// </summary>
	void Update()
	{
		if(myCollider != null)
		{
			int tCount;
			if((tCount = Input.touchCount) > 0)
			{
				while(tCount-->0)
				{
					var touch = Input.GetTouch(tCount);
					if(touch.phase == TouchPhase.Began)
					{
						var pos = (Vector3) touch.position;
						pos.z = transform.position.z;
						pos = myCamera.ScreenToWorldPoint(pos);
						var overClick = myCollider.OverlapPoint(pos);
						if(overClick)
						{
							MouseSelect();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Suspends Inputs for this frame and queues the button. The choice among buttons hit at the
	/// same time is made later in ActualSelect.
	/// </summary>
	private void MouseSelect()
	{
		if(!canBeSelected)
		{
			return;
		}

		Inputs.SuspendThisFrame();
		selecteds.Add(this);

		PuppetMaster.WaitToDo(ActualSelect, 0, "actualSelectButton", GameState.Player1);
	}

	/// <summary>
	/// True while a touch selection is queued and not yet run.
	/// </summary>
	public static bool intercepted
	{
		get
		{
			return selecteds.Count > 0;
		}
	}

	/// <summary>
	/// The lowest z wins: with queued buttons at z 5 and -3, the one at -3 is selected. The queue
	/// is cleared in finally even if Select throws.
	/// </summary>
	private void ActualSelect()
	{
		try
		{
			int i = selecteds.Count;
			var target = selecteds[0];
			while(i-->0)
			{
				var temp = selecteds[i];
				if(temp.transform.position.z < target.transform.position.z)
				{
					target = temp;
				}
			}
			target.Select();
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
		finally
		{
			selecteds.Clear();
		}
	}
	
	/// <summary>
	/// SendMessage does not reach inactive objects. The button is therefore switched on and, under
	/// an inactive ancestor, detached to the root while the message is sent, then restored.
	/// _available changes last, so receivers still read the old value.
	/// </summary>
	public bool available
	{
        get
        {
            return _available; 
        }
        set
        {
			if(value != _available)
			{
				var isActive = gameObject.activeSelf;
				if (!isActive)
				{
					gameObject.SetActive(true);
				}
				var isReallyActive = gameObject.activeInHierarchy;
				Transform parent = transform.parent;
				if(!isReallyActive)
				{
					transform.parent = null;
				}
				if(value)
				{
					SendMessage("OnAvailable", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					SendMessage("OnUnavailable", SendMessageOptions.DontRequireReceiver);
				}
				gameObject.SetActive(isActive);
				if(!isReallyActive)
				{
					transform.parent = parent;
				}
				_available = value; 
			}
        }
	}
	
	/// <summary>
	/// Lets the control refresh its behaviours, then drops all three event subscriptions before
	/// base cleanup.
	/// </summary>
	protected override void OnDestroy()
	{
		if(myControl != null)
		{
			myControl.UpdateBehaviours();
		}

		UI.caller.CancelListen("DisableAll", OnDisableAll);
		UI.caller.CancelListen<string[]>("DisableAllBut", OnDisableAllBut);
		UI.caller.CancelListen("RecoverFromDisable", OnRecoverFromDisable);
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Broadcasts to every listening button; the buttons named stay available and all others are
	/// disabled.
	/// </summary>
	public static void DisableAllBut(params string[] name)
	{
		UI.caller.Call<string[]>("DisableAllBut", name);
	}
	
	public static void RecoverFromDisableAll()
	{
		UI.caller.Call("RecoverFromDisable");
	}
}
