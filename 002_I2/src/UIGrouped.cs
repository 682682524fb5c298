using System.Collections.Generic;

/// <summary>
/// An item in a named group of UI.instance.groups; selecting one (GroupSelectMe) unselects the
/// others of the group, so a page hides its group's other pages and a button clears the others.
/// </summary>
public class UIGrouped : UIReacting
{
	public string group;

	protected override void Awake2()
	{
		base.Awake2();
		if (!string.IsNullOrEmpty(group))
		{
			RegisterToGroup(group);
		}
	}

	public void RegisterToGroup(string group)
	{
		this.group = group;
		List<string> names;
		if (!UI.instance.groups.TryGetValue(group, out names))
		{
			names = new List<string>();
			UI.instance.groups.Add(group, names);
		}
		if (!names.Contains(name))
		{
			names.Add(name);
		}
	}

	public void GroupSelectMe(bool instant)
	{
		List<string> names;
		if (string.IsNullOrEmpty(group) || !UI.instance.groups.TryGetValue(group, out names))
		{
			return;
		}
		int i = names.Count;
		while (i-- > 0)
		{
			// Members not loaded are left alone; they are not selected either.
			var other = UI.Get(names[i], false) as UIGrouped;
			if (other != null && other != this)
			{
				other.UnGroupSelect(instant);
			}
		}
	}

	protected virtual void UnGroupSelect(bool instant = false)
	{
	}
}
