// Stand-in for DOTween (DG.Tweening): each tween moves its value frame by frame through a hidden runner behaviour
// and calls OnComplete when it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Unset, InBack, OutBack }

	public class Tweener
	{
		internal float duration, delay, elapsed;
		internal Func<Action<float>> begin;
		Action<float> apply;
		Ease ease;
		Action onComplete;

		public Tweener SetDelay(float seconds) { delay = seconds; return this; }
		public Tweener SetEase(Ease e) { ease = e; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }

		internal bool Tick()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return false;
			apply = apply ?? begin();
			float k = Math.Min(1, (elapsed - delay) / duration), s = k - 1;
			apply(ease == Ease.OutBack ? 1 + 2.70158f * s * s * s + 1.70158f * s * s : ease == Ease.InBack ? 2.70158f * k * k * k - 1.70158f * k * k : k);
			if (k < 1) return false;
			onComplete?.Invoke();
			return true;
		}
	}

	class TweenRunner : MonoBehaviour
	{
		internal static TweenRunner Instance;
		internal List<Tweener> tweens = new List<Tweener>();

		void Update() { foreach (Tweener t in tweens.ToArray()) if (t.Tick()) tweens.Remove(t); }
	}

	public static class ShortcutExtensions
	{
		static Tweener Run(float duration, Func<Action<float>> begin)
		{
			if (TweenRunner.Instance == null) TweenRunner.Instance = new GameObject("DOTween").AddComponent<TweenRunner>();
			var tween = new Tweener { duration = duration, begin = begin };
			TweenRunner.Instance.tweens.Add(tween);
			return tween;
		}

		public static Tweener DOLocalMoveX(this Transform t, float x, float duration) => Run(duration, () => { Vector3 a = t.localPosition; return k => t.localPosition = new Vector3(a.x + (x - a.x) * k, a.y, a.z); });
		public static Tweener DOMove(this Transform t, Vector3 to, float duration) => Run(duration, () => { Vector3 a = t.position; return k => t.position = a + (to - a) * k; });
		public static Tweener DOScale(this Transform t, float scale, float duration) => Run(duration, () => { Vector3 a = t.localScale; return k => t.localScale = a + (Vector3.one * scale - a) * k; });
		public static Tweener DOFade(this CanvasGroup g, float alpha, float duration) => Run(duration, () => { float a = g.alpha; return k => g.alpha = a + (alpha - a) * k; });
	}
}
