namespace TELSALIA
{
	/// <summary>
	/// State of the invite list's select-all toggle; its handler is empty and no value is used.
	/// </summary>
	public enum ToggleState { }
}
