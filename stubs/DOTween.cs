// Stand-in for DOTween (tween library): tweens on scaled time, advanced by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear, OutQuad
	}

	public enum LoopType
	{
		Restart, Yoyo
	}

	public delegate void TweenCallback();

	public class Tween
	{
		internal object target;
		internal float dur, elapsed;
		internal int loops = 1, lastLoop = -1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool killed, begun;

		internal float Full => loops < 0 ? float.MaxValue : dur * loops;
		internal virtual bool Dead => target is UnityEngine.Object o && o == null;

		// Puts the tween at time t (loops included): the loop index, its direction, the eased progress.
		internal void Goto(float t)
		{
			if (!begun)
			{
				begun = true;
				Begin();
			}
			int k = dur > 0 ? (int)(t / dur) : 0;
			float p = dur > 0 ? t / dur - k : 1;
			if (loops >= 0 && k >= loops)
			{
				k = loops - 1;
				p = 1;
			}
			if (loopType == LoopType.Yoyo && k % 2 == 1)
				p = 1 - p;
			Apply(k, ease == Ease.Linear ? p : p * (2 - p));
		}

		internal virtual void Begin()
		{
		}

		internal virtual void Apply(int loop, float p)
		{
		}

		// The game only kills without completing.
		public void Kill(bool complete = false) => killed = true;
	}

	// A tween of a few floats from their values at its first update to the end values.
	public class Tweener : Tween
	{
		Func<float[]> get;
		Action<float[]> set;
		float[] a, b;

		internal Tweener(object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
		{
			this.target = target;
			this.get = get;
			this.set = set;
			b = end;
			dur = duration;
		}

		internal override void Begin() => a = get();

		internal override void Apply(int loop, float p)
		{
			var v = new float[b.Length];
			for (int i = 0; i < v.Length; i++)
				v[i] = a[i] + (b[i] - a[i]) * p;
			set(v);
		}
	}

	public class Sequence : Tween
	{
		List<(float at, Tween t)> items = new List<(float, Tween)>();

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			DOTween.live.Remove(t);
			items.Add((dur, t));
			dur += t.Full;
			return this;
		}

		internal override bool Dead => items.Exists(i => i.t.Dead);

		internal override void Apply(int loop, float p)
		{
			if (loop != lastLoop && lastLoop >= 0)
				Seek(dur);
			lastLoop = loop;
			Seek(p * dur);
		}

		void Seek(float time)
		{
			foreach (var (at, t) in items)
				if (time >= at)
					t.Goto(Math.Min(time - at, t.Full));
		}
	}

	public static class DOTween
	{
		internal static List<Tween> live = new List<Tween>();

		internal static T Add<T>(T t) where T : Tween
		{
			live.Add(t);
			return t;
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
			=> Add(new Tweener(null, () => new[] { getter() }, v => setter(v[0]), new[] { endValue }, duration));

		public static Sequence Sequence() => Add(new Sequence());

		/// <summary>
		/// This advances every live tween by deltaTime and ignores unscaledDeltaTime, while
		/// DOTween's ManualUpdate moves only tweens set to manual updates.
		/// </summary>
		public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
		{
			foreach (var t in live.ToArray())
			{
				if (t.killed || t.Dead)
				{
					live.Remove(t);
					continue;
				}
				t.elapsed += deltaTime;
				if (t.loops < 0 && t.dur > 0)
					t.elapsed %= 2 * t.dur;
				if (t.elapsed > t.Full - 1e-4f)
					t.elapsed = t.Full;
				t.Goto(t.elapsed);
				if (t.elapsed == t.Full)
				{
					live.Remove(t);
					t.killed = true;
					t.onComplete?.Invoke();
				}
			}
		}

		internal static int Kill(object target, bool complete)
		{
			var l = live.FindAll(t => t.target == target && !t.killed);
			foreach (var t in l)
				t.Kill(complete);
			return l.Count;
		}

		/// <summary>
		/// complete is ignored here, while DOTween's KillAll completes each tween before killing it
		/// when complete is true.
		/// </summary>
		public static int KillAll(bool complete = false)
		{
			int n = live.Count;
			live.Clear();
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener To(object target, Func<float[]> get, Action<float[]> set, float[] end, float d)
			=> DOTween.Add(new Tweener(target, get, set, end, d));

		public static Tweener DOMoveX(this Transform t, float endValue, float duration)
			=> To(t, () => new[] { t.position.x }, v => { var p = t.position; p.x = v[0]; t.position = p; }, new[] { endValue }, duration);

		// 2D: the start angle is read around z only.
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
			=> To(t, () => new[] { 0, 0, 2 * MathF.Atan2(t.rotation.z, t.rotation.w) * 57.29578f },
				v => t.rotation = Quaternion.Euler(v[0], v[1], v[2]), new[] { endValue.x, endValue.y, endValue.z }, duration);

		public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
			=> To(r, () => new[] { r.color.r, r.color.g, r.color.b, r.color.a }, v => r.color = new Color(v[0], v[1], v[2], v[3]),
				new[] { endValue.r, endValue.g, endValue.b, endValue.a }, duration);

		public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
			=> To(r, () => new[] { r.color.a }, v => { var c = r.color; c.a = v[0]; r.color = c; }, new[] { endValue }, duration);

		/// <summary>
		/// complete reaches Tween.Kill, which drops it, so tweens are killed without completing,
		/// unlike DOTween when complete is true.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
	}
}
