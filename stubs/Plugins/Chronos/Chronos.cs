// Replaces Chronos (time control): a global clock with its own time scale, and a Timeline per object whose timeScale is its own scale times the global clock's.
using UnityEngine;

namespace Chronos
{
	public abstract class Clock : MonoBehaviour
	{
		public float localTimeScale = 1;
		public virtual float timeScale { get { return localTimeScale; } }
	}

	public class GlobalClock : Clock
	{
		static GlobalClock root;
		// the root clock every Timeline follows; made on first use when the scene has none
		public static GlobalClock theClock
		{
			get
			{
				if (!root) root = new GameObject("Timekeeper").AddComponent<GlobalClock>();
				return root;
			}
		}
		void Awake() { if (!root) root = this; }
	}

	public class Timeline : MonoBehaviour
	{
		float local = 1;
		// reads as this object's scale times the global clock's; a write sets this object's own scale
		public float timeScale
		{
			get { return local * GlobalClock.theClock.timeScale; }
			set { local = value; }
		}
		// ends any time-scale change of this object: it runs at the global clock's pace again
		public void FinishTimeScale() { local = 1; }
	}
}
