// Play is 0: default(GameState) means gameplay. Player1 is always on, Multi uses Puppet.activeStates.
public enum GameState { Play, PlayAlternative, Player1, Multi, Pause, EnteringRift }

// The passes PuppetMaster runs; None marks "no pass running".
public enum UpdatePhase { Update, Fixed, Late, None }

public enum InputPhase { ButtonDown, Button, ButtonUp, ButtonRepeat, AxisContinuous, AxisRepeat }

// Pad buttons are joystick button numbers (Inputs.GetButtonKey adds 330 + 20 per player); the mouse ones are KeyCode.Mouse0/Mouse1.
public enum ControllerButton { A = 0, LB = 4, RB = 5, MOUSE = 323, MOUSE2 = 324 }

// Axis numbers of the "JoyN Axis M" input names.
public enum ControllerAxis { LX = 1, LY = 2, RX = 4, RY = 5, DX = 6, DY = 7, LT = 9, RT = 10 }

public enum AxisedControl { LeftStick, RightStick, ShoulderButtons, Triggers, DPad }

public enum HighlightToSelectType { no, yes, controller }

public enum ReactionTrigger { Show, Hide, ShowHide, Highlight, UnHighlight, HighlightUnHighlight, Select, UnSelect, SelectUnselect }

public enum ReactionCondition { Always, Instant, NonInstant }

public enum ChangeSceneReaction { None, Destroy, Pool }
