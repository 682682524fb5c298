/// <summary>
/// A UIButton whose Awake2 and OnDestroy are empty, so the base versions never run.
/// </summary>
public class UIUnlinkedButton : UIButton
{
	protected override void Awake2()
	{
	}

	protected override void OnDestroy()
	{
	}
}
