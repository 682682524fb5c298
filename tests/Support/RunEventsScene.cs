// Scene parts for the run's helpers, pause, time attack and tutorials (beside RunScene's).
using System;
using System.Linq;
using UnityEngine;

public static class RunEventsScene
{
	public static readonly string[] Pages = { "FocusLost", "pop_tutoStomp", "sc_mainBG", "sc_debriefTimeAttack" };

	// registers a prefab unless the run's scene has it already
	static GameObject Prefab(string path, params Type[] types)
	{
		return Resources.Load(path) == null ? RunScene.Prefab(path, types) : null;
	}

	/// <summary>RunScene.Boot with the pages, helpers and time-attack parts below.</summary>
	public static void Boot(params string[] more)
	{
		RunScene.Boot(Pages.Concat(more).Except(RunScene.Pages).ToArray());
		// the debrief pages come as prefabs, after the start has dropped the scene's copies
		foreach (string page in new[] { "sc_debrief", "sc_debrief2" }) RunScene.Add(UI.instance.transform, page, typeof(UIPage));
		// the wrestlers show and hide as a whole (MainChar's own renderer)
		foreach (string w in new[] { "burritoBison", "pineapple", "pollo", "beast" })
			if (!((GameObject)Resources.Load(w)).GetComponent<Renderer>()) ((GameObject)Resources.Load(w)).AddComponent<MeshRenderer>();
		var field = Resources.Load("Backgrounds/HiDistanceField") as GameObject;
		if (!field.GetComponentInChildren<tk2dTextMesh>()) RunScene.Add(field.transform, "text", typeof(tk2dTextMesh));
		foreach (string e in new[] { "01_base/policeHurtMC", "escalator", "EscalatorSingleEnemy", "PunchGlove", "BarrelForBonus", "BalloonDeflate" })
			Prefab("enemies/" + e);
		RunScene.Add(null, "stageSymb");
		Prefab("fairies/Tacorazzi", typeof(Chronos.Timeline), typeof(MeshRenderer), typeof(Tacorazzi));
		Prefab("fairies/Smack", typeof(tk2dSprite), typeof(Smack));
		Prefab("fairies/ChiliBomb", typeof(ChiliBomb));
		Prefab("fairies/RocketFuel", typeof(Fairy));
		var pals = Prefab("fairies/Paypals");
		if (pals)
		{
			RunScene.Add(pals.transform, "pal").transform.localPosition = new Vector3(30, 0, 0);
			RunScene.Add(pals.transform, "palBehind");
			pals.AddComponent<PayPals>();
		}
		// the star a reached peg sends up, and the tray it parks in
		Prefab("ui/notificationStar", typeof(tk2dSprite), typeof(Chronos.Timeline), typeof(NotificationStar));
		if (!UI.Get("starTray", false)) RunScene.Add(UI.instance.transform, "starTray", typeof(UIItem), typeof(CenterMe));
		// time attack: the launch screen's toggle and banner
		RunScene.Add(RunScene.Add(null, "timeAttackChrono").transform, "timeAttack", typeof(tk2dSprite));
		var ta = RunScene.Add(null, "timeAttackDisplay");
		var banner = RunScene.Add(RunScene.Add(ta.transform, "inside").transform, "banner", typeof(tk2dClippedSprite));
		RunScene.Add(banner.transform, "scrollTop");
		RunScene.Add(banner.transform, "text", typeof(tk2dTextMesh));
		ta.AddComponent<TimeAttackPortalDisplay>();
	}
}
