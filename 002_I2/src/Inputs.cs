/*
 * Polls joystick buttons, joystick axes, keyboard keys and touches each frame, and calls the
 * callbacks registered for each input phase. RegisterControl resolves a controller button, axis
 * group or key into the concrete KeyCodes or axis names to read. It goes through playerbinds,
 * keybinds and axisbinds, then stores the result in a listener in that phase's list. Registering
 * the same control again adds the callback to the existing listener. Update walks every list in a
 * fixed order, and repeating phases count their cooldowns in frames, with -1000 marking a released
 * control.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inputs : MonoBehaviour
{

	public static bool useKeyboard = false;
	/// <summary>
	/// Number of upcoming Update calls to skip; each skipped frame decrements it by one.
	/// </summary>
	public static int suspend;

	/// <summary>
	/// Caches axis names under the key player*1000 + axis, so GetAxisName builds each string only
	/// once.
	/// </summary>
	private static Dictionary<int, string> lut = new Dictionary<int, string>();
	/// <summary>
	/// Maps a primary KeyCode to every KeyCode that triggers it; the first resolution creates an
	/// entry holding only the key itself. Listeners copy the list when they register, so later
	/// edits reach only new registrations.
	/// </summary>
	public static Dictionary<KeyCode, List<KeyCode>> keybinds = new Dictionary<KeyCode, List<KeyCode>>();
	/// <summary>
	/// Maps a primary axis name to every axis name whose raw values are summed for it; entries are
	/// created on first resolution, like keybinds.
	/// </summary>
	public static Dictionary<string, List<string>> axisbinds = new Dictionary<string, List<string>>();
	/// <summary>
	/// Remaps a player number before its keys are resolved; unseen players are entered as mapping
	/// to themselves, and a result of 0 expands to players 4 down to 1.
	/// </summary>
	public static Dictionary<int, int> playerbinds = new Dictionary<int, int>();
	private static List<InputListen> inputsToCheckButtonDown = new List<InputListen>();
	private static List<InputListen> inputsToCheckButton = new List<InputListen>();
	private static List<InputListen> inputsToCheckButtonUp = new List<InputListen>();
	private static List<InputListen> inputsToCheckButtonRepeat = new List<InputListen>();
	private static List<AxisListen> axisToCheckContinuous = new List<AxisListen>();
	private static List<AxisListen> axisToCheckRepeat = new List<AxisListen>();

	/// <summary>
	/// Player of the listener that fired most recently, across buttons and axes alike.
	/// </summary>
	public static int lastInputFromPlayer = 0;
	public static int lastInputType = 0;
	/// <summary>
	/// Set by CancelLastAxis and consumed by whichever axis listener fires next, even if that is a
	/// different listener.
	/// </summary>
	static bool lastAxisCancelled = false;

	public static KeyCode GetButtonKey(ControllerButton key, int player)
	{
		if (key == ControllerButton.MOUSE || key == ControllerButton.MOUSE2)
			return (KeyCode)(key);
		int num = (int)key;
		// Mouse buttons map straight to their KeyCode value; other buttons are offset by 20 codes
		// per player, e.g. player 2 with a button of value 3 gives 330 + 40 + 3 = 373.
		return (KeyCode)((330) + (player * 20) + num);
	}

	public static string GetAxisName(ControllerAxis axis, int player)
	{
		// Player 2 and axis 5 give key 2005 and the name "Joy2 Axis 5".
		int val = (player) * 1000 + (int)axis;
		string str = null;
		if(!lut.TryGetValue(val, out str))
		{
			str = "Joy" + player + " Axis " + (int)axis;
			lut.Add(val, str);
		}
		return str;
	}


	public static bool GetButton(ControllerButton button, int player)
	{
		return Input.GetKey(GetButtonKey(button, player));
	}

	public static bool GetButtonDown(ControllerButton button, int player)
	{
		return Input.GetKeyDown(GetButtonKey(button, player));
	}

	public static bool GetButtonUp(ControllerButton button, int player)
	{
		return Input.GetKeyUp(GetButtonKey(button, player));
	}

	public static float GetAxis(ControllerAxis axis, int player)
	{
		return Input.GetAxisRaw(GetAxisName(axis,player));
	}

	/// <summary>
	/// Only the four button phases have a list; any other phase yields null.
	/// </summary>
	static List<InputListen> getInputsToCheck(InputPhase phase)
	{
		switch(phase)
		{
			case InputPhase.ButtonDown: return inputsToCheckButtonDown;
			case InputPhase.Button: return inputsToCheckButton;
			case InputPhase.ButtonUp: return inputsToCheckButtonUp;
			case InputPhase.ButtonRepeat: return inputsToCheckButtonRepeat;
			default: return null;
		}
	}

	public static void CancelLastAxis()
	{
		// When set inside an axis callback, that frame's fire is not recorded: lastValidInput
		// stays and cooldown returns to its value from before the frame.
		lastAxisCancelled = true;
	}


	static List<AxisListen> getAxisToCheck(InputPhase phase)
	{
		switch (phase)
		{
			case InputPhase.AxisContinuous: return axisToCheckContinuous;
			case InputPhase.AxisRepeat: return axisToCheckRepeat;
			default: return null;
		}
	}


	void Update()
	{
		// A skipped frame polls nothing, so down and up edges that happen in that frame are never
		// seen.
		if(suspend > 0)
		{
			suspend--;
			return;
		}
		UpdateControllers();
	}

	void UpdateControllers()
	{
		// Buttons run before axes, and within each group the earlier phase's callbacks run first
		// in the same frame.
		this.UpdateControllerPhase(InputPhase.ButtonDown);
		this.UpdateControllerPhase(InputPhase.Button);
		this.UpdateControllerPhase(InputPhase.ButtonUp);
		this.UpdateControllerPhase(InputPhase.ButtonRepeat);
		this.UpdateAxises(InputPhase.AxisContinuous);
		this.UpdateAxises(InputPhase.AxisRepeat);
	}

	void UpdateAxises(InputPhase phase)
	{
		List<AxisListen> list = getAxisToCheck(phase);

		// Walking from the end means a callback that unregisters its own listener does not shift
		// entries still to be visited.
		int i = list.Count;
		while(i-- > 0)
		{
			AxisListen axisListen = list[i];
			bool try1 = false;
			Vector2 axes;

			// Triggers sum every RT name minus every LT name into x; e.g. RT 0.8 and LT 0.3 give
			// 0.5, normalised below to (1, 0).
			if(axisListen.input == AxisedControl.Triggers)
			{
				float axisY = 0;
				float axisX = 0;
				int j = axisListen.axis1.Count-1;
				for(;j >= 0;j--)
				{
					axisY += Input.GetAxisRaw(axisListen.axis1[j]);
				}

				j = axisListen.axis2.Count-1;
				for(;j >= 0;j--)
				{
					axisX += Input.GetAxisRaw(axisListen.axis2[j]);
				}
				axes = new Vector2(axisY - axisX, 0);
			}
			else if (axisListen.input == AxisedControl.ShoulderButtons)
			{
				bool pos = false;
				bool neg = false;
				int j = axisListen.input1.Count-1;
				for(;j >= 0;j--)
				{
					if(Input.GetKey(axisListen.input1[j]))
					{
						pos = true;
						break;
					}
				}
				j = axisListen.input2.Count-1;
				for (; j >= 0; j--)
				{
					if (Input.GetKey(axisListen.input2[j]))
					{
						neg = true;
						break;
					}
				}

				// RB gives +1 and LB -1 (as the triggers give RT - LT); both or none give 0.
				axes = new Vector2((pos ? 1 : 0) - (neg ? 1 : 0), 0);
			}
			else
			{
				// Sticks and the D-pad sum axis1 names into x and axis2 names into y; for the left
				// stick these include the D-pad axes added by AddOtherAxes.
				float axisY = 0;
				float axisX = 0;
				int j = 0;
				for (; j < axisListen.axis1.Count; j++)
				{
					axisY += Input.GetAxisRaw(axisListen.axis1[j]);
				}

				j = 0;
				for (; j < axisListen.axis2.Count; j++)
				{
					axisX += Input.GetAxisRaw(axisListen.axis2[j]);
				}
				axes = new Vector2(axisY, axisX);
			}

			
			// Normalize gives any non-negligible vector unit length and turns a tiny one into
			// zero, so callbacks get only a direction and the 0.5 test below only checks for
			// non-zero input.
			axes.Normalize();


			// Kept so a cancelled callback can undo this frame's cooldown change.
			int cd = axisListen.cooldown;

			if(phase == InputPhase.AxisContinuous)
			{
				// Continuous listeners fire every frame, zero vector included.
				try1 = true;
			}
			else
			{

				// With defaults 15 and 10, the first active frame fires and sets cooldown 15.
				// Later frames in a similar direction (dot above 0.1 with the last fired
				// direction) decrement it and are suppressed while it stays above 0. So the second
				// fire comes 15 frames later, then every 10.
				try1 = axes.sqrMagnitude > 0.5f;

				if (try1)
				{
					if(axisListen.lastInput.sqrMagnitude > 0.5f)
					{
						// A change of direction skips the decrement through short-circuiting and
						// fires at once, restarting the repeat count.
						if(Vector2.Dot(axes, axisListen.lastValidInput) > 0.1f && (--axisListen.cooldown) > 0)
						{
							try1 = false;
						}
						else
							axisListen.cooldown = axisListen.repeatCooldown;
					}
					else
						axisListen.cooldown = axisListen.firstRepeatCooldown;
				}
				else
				{
					axisListen.cooldown = -1000;
				}
			}

			// Stored every frame, fired or not, so the next frame can tell whether the input was
			// already held.
			axisListen.lastInput = axes;

			if (try1)
			{
				lastInputFromPlayer = axisListen.player;
				
				List<Action<Vector2>> actionsDone = axisListen.actions;
				int i2 = actionsDone.Count;
				while (i2-- > 0)
				{
					// Callbacks run newest registration first, all receiving the same vector.
					actionsDone[i2]((axes));
				}
				
				if(!lastAxisCancelled)
					axisListen.lastValidInput = axes;
				else
				{
					lastAxisCancelled = false;
					axisListen.cooldown = cd;
				}
			}
		}
	}

	void UpdateControllerPhase(InputPhase phase)
	{
		// Each listener fires at most once per frame: its keys are checked from the last, and the
		// first one that triggers runs the callbacks and ends the key loop.
		List<InputListen> list = getInputsToCheck(phase);

		int i = list.Count;
		while (i-- > 0)
		{
			// Callbacks may unregister listeners and shrink the list mid-loop; the empty check and
			// the clamped index keep the access in range.
			if (list.Count == 0)
				return;
			InputListen inputListen = list[Mathf.Min(list.Count-1, i)];
			int k = inputListen.realInput.Count;
			bool try1 = false;
			while (k-- > 0)
			{
				switch (phase)
				{
					case InputPhase.ButtonDown:
						// Mouse0 stands for touch here: a touch that began this frame counts as a
						// press.
						if (inputListen.realInput[k] == KeyCode.Mouse0)
						{
							try1 = this.TrackTouch(TouchPhase.Began);
						}
						else
						{
							try1 = Input.GetKeyDown(inputListen.realInput[k]);
						}
						break;
					case InputPhase.ButtonRepeat:
						if (inputListen.realInput[k] == KeyCode.Mouse0)
						{
							try1 = this.TrackTouches();
						}
						else
						{
							try1 = Input.GetKey(inputListen.realInput[k]);
						}

						if (try1)
						{
							// From -1000, the first held frame decrements to -1001, fires, and the
							// below -100 test picks firstRepeatCooldown. Later fires happen when
							// the count reaches 0, which then picks repeatCooldown.
							if ((--inputListen.cooldown) > 0)
							{
								try1 = false;
								// A held key ends the search, so the other keys cannot reset its cooldown.
								k = 0;
							}
							else
								inputListen.cooldown = inputListen.cooldown < -100 ? inputListen.firstRepeatCooldown : inputListen.repeatCooldown;
						}
						else if (k == 0)
						{
							// Reached only when no key of the listener is held, because a held key
							// either fires and breaks or ends the loop; the count goes back to the
							// released sentinel.
							inputListen.cooldown = -1000;
						}
						break;
					case InputPhase.Button:
						if (inputListen.realInput[k] == KeyCode.Mouse0)
						{
							// For a held touch, any touch that began, moved or stayed still
							// counts.
							try1 = this.TrackTouches();
						}
						else
						{
							try1 = Input.GetKey(inputListen.realInput[k]);
						}
						break;
					case InputPhase.ButtonUp:
						if (inputListen.realInput[k] == KeyCode.Mouse0)
						{
							try1 = this.TrackTouch(TouchPhase.Ended);
						}
						else
						{
							try1 = Input.GetKeyUp(inputListen.realInput[k]);
						}
						break;
				}
				if (try1)
				{
					lastInputFromPlayer = inputListen.player;
					
					List<Action> actionsDone = inputListen.actions;
					int i2 = actionsDone.Count;
					while (i2-- > 0)
					{
						// Callbacks may remove actions from this list; indexes past the new count
						// are skipped.
						if(i2 < actionsDone.Count)
							actionsDone[i2]();
					}

					break;
				}
			}
		}
	}

	bool TrackTouch(TouchPhase phase)
	{
		// True when any current touch is in the given phase.
		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
			int i = Input.touches.Length;
			while (i-- > 0)
			{
				Touch touch = Input.touches[i];
				if (touch.phase == phase)
					return true;
			}
		}
		return false;
	}

	bool TrackTouches()
	{
		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
			int i = Input.touches.Length;
			while (i-- > 0)
			{
				Touch touch = Input.touches[i];
				if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// There is one listener per control and player in each axis phase. A second registration adds
	/// its callback, overwrites both cooldowns for every callback on that listener and resets its
	/// repeat state. The same delegate registered twice runs twice.
	/// </summary>
	public static void RegisterControl(InputPhase phase, AxisedControl input, int player,
		Action<Vector2> action, int firstRepeatCooldown = 15,
		int repeatCooldown = 10)
	{
		List<AxisListen> list = getAxisToCheck(phase);
		AxisListen toAdd = null;

		int i = list.Count;
		while (i-- > 0)
		{
			if(list[i].input == input && list[i].player == player)
			{
				toAdd = list[i];
				break;
			}
		}

		if(toAdd == null)
		{
			// Axis names and keys are resolved once here; later changes to axisbinds or
			// playerbinds do not reach an existing listener.
			toAdd = new AxisListen() {input = input, player = player};

			switch (input)
			{
				case AxisedControl.LeftStick:
					toAdd.axis1 = AxisMatrix(ControllerAxis.LX, player);
					toAdd.axis2 = AxisMatrix(ControllerAxis.LY, player);
					break;
				case AxisedControl.RightStick:
					toAdd.axis1 = AxisMatrix(ControllerAxis.RX, player);
					toAdd.axis2 = AxisMatrix(ControllerAxis.RY, player);
					break;
				case AxisedControl.ShoulderButtons:
					toAdd.input1 = InputMatrix(ControllerButton.RB, player);
					toAdd.input2 = InputMatrix(ControllerButton.LB, player);
					break;
				case AxisedControl.Triggers:
					toAdd.axis1 = AxisMatrix(ControllerAxis.RT, player);
					toAdd.axis2 = AxisMatrix(ControllerAxis.LT, player);
					break;
				case AxisedControl.DPad:
					toAdd.axis1 = AxisMatrix(ControllerAxis.DX, player);
					toAdd.axis2 = AxisMatrix(ControllerAxis.DY, player);
					break;
			}
			list.Add(toAdd);
		}

		toAdd.firstRepeatCooldown = firstRepeatCooldown;
		toAdd.repeatCooldown = repeatCooldown;
		toAdd.cooldown = -1000;

		toAdd.actions.Add(action);
	}

	public static void RegisterControl(InputPhase phase, ControllerButton button, int player, Action action, int firstRepeatCooldown = 15,int repeatCooldown = 10)
	{
		// Listeners are matched by the resolved KeyCode, which already encodes the player.
		KeyCode realKey = GetButtonKey(button, player);
		
		List<InputListen> list = getInputsToCheck(phase);
		InputListen toAdd = null;

		int i = list.Count;
		while (i-- > 0)
		{
			if(list[i].input == realKey)
			{
				toAdd = list[i];
				break;
			}
		}
		if(toAdd == null)
		{
			toAdd = new InputListen() { input = realKey, player = player };
			toAdd.realInput = InputMatrix(button, player);
			list.Add(toAdd);
		}
		toAdd.firstRepeatCooldown = firstRepeatCooldown;
		toAdd.repeatCooldown = repeatCooldown;
		toAdd.cooldown = -1000;
		toAdd.actions.Add(action);
	}

	public static void RegisterControl(InputPhase phase, KeyCode button, Action action, int firstRepeatCooldown = 15,
		int repeatCooldown = 10)
	{
		KeyCode realKey = button;

		List<InputListen> list = getInputsToCheck(phase);
		InputListen toAdd = null;

		int i = list.Count;
		while (i-- > 0)
		{
			if (list[i].input == realKey)
			{
				toAdd = list[i];
				break;
			}
		}
		if (toAdd == null)
		{
			// Plain keys are registered as player 1, so the player only matters through a
			// playerbinds entry for 1.
			toAdd = new InputListen() { input = realKey, player = 1 };
			toAdd.realInput = InputMatrix(button, 1);
			list.Add(toAdd);
		}
		toAdd.firstRepeatCooldown = firstRepeatCooldown;
		toAdd.repeatCooldown = repeatCooldown;
		toAdd.cooldown = -1000;
		toAdd.actions.Add(action);
	}

	static List<KeyCode> InputMatrix(KeyCode button, int player)
	{
		// Builds a fresh list through playerbinds and keybinds. After remapping, player 0 recurses
		// over players 4, 3, 2 and 1, each remapped again; for a plain KeyCode this repeats the
		// same binding list, since the key does not depend on the player.
		List<KeyCode> keys = new List<KeyCode>();

		int newPlayer;
		if(!playerbinds.TryGetValue(player, out newPlayer))
		{
			playerbinds.Add(player, player);
		}
		else
		{
			player = newPlayer;
		}

		if (player == 0)
		{
			int j = 5;
			while (j-- > 1)
				keys.AddRange(InputMatrix(button, j));
			return keys;
		}
		

		List<KeyCode> justKeys;
		KeyCode mainKey = button;
		if (!keybinds.TryGetValue(mainKey, out justKeys))
		{
			justKeys = new List<KeyCode>();
			justKeys.Add(mainKey);
			keybinds.Add(mainKey, justKeys);
		}

		keys.AddRange(justKeys);

		return keys;	
	}

	static List<KeyCode> InputMatrix(ControllerButton button, int player)
	{
		// Unlike the KeyCode overload, the key depends on the player. With no remapping, player 0
		// gathers codes 413, 393, 373 and 353 for a button of value 3, each expanded through
		// keybinds.
		List<KeyCode> keys = new List<KeyCode>();

		int newPlayer;
		if (!playerbinds.TryGetValue(player, out newPlayer))
		{
			playerbinds.Add(player, player);
		}
		else
		{
			player = newPlayer;
		}

		if (player == 0)
		{
			int j = 5;
			while(j-- > 1)
				keys.AddRange(InputMatrix(button, j));
			return keys;
		}

		List<KeyCode> justKeys;
		KeyCode mainKey = GetButtonKey(button,player);
		if(!keybinds.TryGetValue(mainKey, out justKeys))
		{
			justKeys = new List<KeyCode>();
			justKeys.Add(mainKey);
			keybinds.Add(mainKey, justKeys);
		}

		// Copied into a new list, so callers can change the result without touching keybinds.
		keys.AddRange(justKeys);

		return keys;
	}

	static List<string> AxisMatrix(ControllerAxis axis, int player)
	{
		// Works like InputMatrix but for axis names. A binding created here for LX or LY also gets
		// the matching D-pad axis, so the left stick reads the D-pad too.
		List<string> keys = new List<string>();

		int newPlayer;
		if (!playerbinds.TryGetValue(player, out newPlayer))
		{
			playerbinds.Add(player, player);
		}
		else
		{
			player = newPlayer;
		}

		if (player == 0)
		{
			int j = 5;
			while (j-- > 1)
				keys.AddRange(AxisMatrix(axis, j));
			return keys;
		}

		List<string> justKeys;
		string mainKey = GetAxisName(axis, player);
		if (!axisbinds.TryGetValue(mainKey, out justKeys))
		{
			justKeys = new List<string>();
			justKeys.Add(mainKey);
			axisbinds.Add(mainKey, justKeys);

			AddOtherAxes(axis, player, justKeys);
		}

		keys.AddRange(justKeys);
		return keys;
	}

	static void AddOtherAxes(ControllerAxis axis, int player, List<string> axes)
	{
		switch (axis)
		{
			case ControllerAxis.LX:
				axes.Add(GetAxisName(ControllerAxis.DX, player));
				break;
			case ControllerAxis.LY:
				axes.Add(GetAxisName(ControllerAxis.DY, player));
				break;
		}
	}

	public static void UnRegisterControl(InputPhase phase, ControllerButton button, int player, Action action)
	{
		KeyCode realKey = GetButtonKey(button, player);

		UnRegisterControl(phase, realKey, action);
	}

	public static void UnRegisterControl(InputPhase phase, KeyCode button, Action action)
	{
		// Removes the delegate from the first listener with this key, scanning from the end. A
		// listener left with no callbacks is dropped, and with it its cooldown state.
		KeyCode realKey = button;

		List<InputListen> list = getInputsToCheck(phase);

		int i = list.Count;
		while (i-- > 0)
		{
			if (list[i].input == realKey)
			{
				list[i].actions.Remove(action);
				if (list[i].actions.Count == 0)
				{
					list.Remove(list[i]);
				}
				break;
			}
		}
	}

	public static void UnRegisterControl(InputPhase phase, AxisedControl input, int player,
		Action<Vector2> action)
	{
		// Removal works as for buttons, matching control and player.
		List<AxisListen> list = getAxisToCheck(phase);

		int i = list.Count;
		while (i-- > 0)
		{
			if (list[i].input == input && list[i].player == player)
			{
				list[i].actions.Remove(action);
				if(list[i].actions.Count == 0)
				{
					list.Remove(list[i]);
				}
				break;
			}
		}
	}

	public static void SuspendThisFrame()
	{
		// Only the next Update is skipped; calling this again within the same frame does not
		// stack.
		suspend = 1;
	}
}

/// <summary>
/// Holds per-control and per-player state for axis phases: input1 and input2 are read only for
/// shoulder buttons, axis1 and axis2 for the other controls.
/// </summary>
public class AxisListen
{
	public AxisedControl input;
	public List<KeyCode> input1;
	public List<KeyCode> input2;
	public List<string> axis1;
	public List<string> axis2;
	public int player;
	public int firstRepeatCooldown;
	public int repeatCooldown;
	public List<Action<Vector2>> actions = new List<Action<Vector2>>();
	public int cooldown = -1000;
	/// <summary>
	/// Previous frame's normalised vector, used to tell a first press from a hold.
	/// </summary>
	public Vector2 lastInput;
	/// <summary>
	/// Last direction that fired without being cancelled; repeat checks compare against it.
	/// </summary>
	internal Vector2 lastValidInput;
}

/// <summary>
/// input is the lookup key used by registration, and realInput lists every key actually polled.
/// </summary>
public class InputListen
{
	public KeyCode input;
	public int player;
	public int firstRepeatCooldown;
	public int repeatCooldown;
	internal List<KeyCode> realInput;
	public List<Action> actions = new List<Action>();
	/// <summary>
	/// Values below -100 mean released; a fire from that state starts the first repeat delay.
	/// </summary>
	public int cooldown = -1000;
}
