// Replacement for the HOTween tween library, which no registry serves: moves a Vector3 property, by name, over the engine's frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
	public class TweenParms {
		internal string property;
		internal Vector3 endValue;
		internal Action onComplete;

		public TweenParms Prop(string propertyName, object endValue) {
			property = propertyName;
			this.endValue = (Vector3)endValue;
			return this;
		}

		public TweenParms OnComplete(Action function) {
			onComplete = function;
			return this;
		}

		/// <summary>
		/// Ignores its argument: a finished tween is always dropped here, whereas in HOTween
		/// AutoKill(false) keeps a completed tween alive.
		/// </summary>
		public TweenParms AutoKill(bool active) {
			return this;
		}
	}

	public static class HOTween {
		private static Tweens tweens;

		public static void To(object target, float duration, TweenParms parms) {
			if(tweens == null || Engine.objects.Contains(tweens.gameObject) == false) {
				tweens = new GameObject("HOTween").AddComponent<Tweens>();
			}
			PropertyInfo property = target.GetType().GetProperty(parms.property);
			tweens.running.Add(new Tween { target = target, property = property, from = (Vector3)property.GetValue(target), parms = parms, duration = duration });
		}
	}

	internal class Tween {
		public object target;
		public PropertyInfo property;
		public Vector3 from;
		public TweenParms parms;
		public float duration;
		public float time;
	}

	internal class Tweens : MonoBehaviour {
		public List<Tween> running = new List<Tween>();

		void Update() {
			foreach(Tween tween in running.ToArray()) {
				tween.time += Time.deltaTime;
				float t = Math.Min(tween.time / tween.duration, 1);
				Vector3 to = tween.parms.endValue;
				tween.property.SetValue(tween.target, new Vector3(tween.from.x * (1 - t) + to.x * t, tween.from.y * (1 - t) + to.y * t, tween.from.z * (1 - t) + to.z * t));

				if(t >= 1) {
					running.Remove(tween);
					tween.parms.onComplete?.Invoke();
				}
			}
		}
	}
}
