// Replaces DOTween's Transform shortcuts (DG.Tweening.ShortcutExtensions): move, scale, rotate, jump; shake and punch follow a fixed (not random) wave that fades back to the start.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener On(Transform t, Tweener tw) { tw.target = t; return tw; }

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// The snapping argument of every move shortcut is ignored here, while DOTween rounds
			// the values to whole numbers when it is true.
			return On(target, DOTween.To(() => target.position, x => target.position = x, endValue, duration));
		}
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return On(target, DOTween.To(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration));
		}
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return On(target, DOTween.To(() => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration));
		}
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return On(target, DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration));
		}
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return On(target, DOTween.To(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration));
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return On(target, DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration));
		}
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return On(target, DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration));
		}
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, false, endValue, duration, mode);
		}
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, true, endValue, duration, mode);
		}
		// Fast takes the shortest way per axis, FastBeyond360 goes the whole way to the given angles, LocalAxisAdd turns by them
		static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
		{
			Quaternion q0 = Quaternion.identity;
			Vector3 e0 = Vector3.zero, d = end;
			return DOTween.Add(new Tweener(duration, t, () =>
			{
				q0 = local ? t.localRotation : t.rotation;
				e0 = q0.eulerAngles;
				if (mode == RotateMode.LocalAxisAdd) return;
				d = end - e0;
				if (mode == RotateMode.Fast) d = new Vector3(Short(d.x), Short(d.y), Short(d.z));
			}, f =>
			{
				Quaternion q = mode == RotateMode.LocalAxisAdd ? q0 * Quaternion.Euler(end * f) : Quaternion.Euler(e0 + d * f);
				if (local) t.localRotation = q; else t.rotation = q;
			}));
		}
		static float Short(float a) { a = Mathf.Repeat(a + 180, 360) - 180; return a; }

		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			Vector3 p0 = Vector3.zero;
			Tweener jump = DOTween.Add(new Tweener(duration, target, () => p0 = target.position, f =>
			{
				float h = f * numJumps % 1;
				target.position = p0 + (endValue - p0) * f + new Vector3(0, jumpPower * 4 * h * (1 - h), 0);
			})).SetEase(Ease.Linear);
			Sequence seq = DOTween.Sequence().Append(jump);
			seq.target = target;
			return seq;
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return Wave(target, 0, duration, new Vector3(strength, strength, 0), vibrato, fadeOut);
		}
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return Wave(target, 0, duration, strength, vibrato, fadeOut);
		}
		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
		{
			return Wave(target, 1, duration, strength, vibrato, fadeOut);
		}
		/// <summary>
		/// Elasticity is ignored and the offset is one sine swing per cycle that fades to zero;
		/// DOTween uses elasticity to set how far the punch swings back past the start.
		/// </summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			return Wave(target, 2, duration, punch, vibrato, true);
		}
		// kind 0: shake position, 1: shake rotation, 2: punch position; local, and back at the start at the end
		static Tweener Wave(Transform t, int kind, float duration, Vector3 s, int vibrato, bool fadeOut)
		{
			Vector3 p0 = Vector3.zero;
			Quaternion r0 = Quaternion.identity;
			return DOTween.Add(new Tweener(duration, t, () => { p0 = t.localPosition; r0 = t.localRotation; }, f =>
			{
				// Here vibrato counts the cycles over the whole tween, while DOTween multiplies it
				// by the duration, so a 2-second shake with vibrato 10 makes 10 cycles here but
				// about 20 steps in DOTween.
				float a = vibrato * 2 * Mathf.PI * f, k = fadeOut ? 1 - f : 1;
				Vector3 o = kind == 2 ? s * (Mathf.Sin(a / 2) * k) : new Vector3(s.x * Mathf.Sin(a), s.y * Mathf.Sin(a * 1.5f), s.z * Mathf.Sin(a * 2)) * k;
				if (kind == 1) t.localRotation = r0 * Quaternion.Euler(o);
				else t.localPosition = p0 + o;
			}));
		}
	}
}
