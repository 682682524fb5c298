/// <summary>
/// Life of a mission, saved in Mission2Data; locked is the default of fresh data.
/// </summary>
public enum Mission2State { locked, available, selected, accomplished, finished, achievement }
