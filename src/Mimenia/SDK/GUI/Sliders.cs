using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A progress bar of value out of max.
	/// </summary>
	public class UIValueSlider : MonoBehaviour
	{
		[SerializeField]
		protected Image fill;

		private int max;

		public int Value { get; protected set; }

		public void SetWithoutAnimation(int _value, int _max)
		{
			max = _max;
			Show(_value);
		}

		protected virtual void Show(int _value)
		{
			Value = _value;
			fill.fillAmount = max > 0 ? (float)_value / max : 0f;
		}
	}

	/// <summary>
	/// A countdown bar: seconds left out of the whole time, with the time as text.
	/// </summary>
	public class UITimeSlider : UIValueSlider
	{
		[SerializeField]
		private Text timeText;

		public new int Value
		{
			get { return base.Value; }
			set { Show(value); }
		}

		protected override void Show(int _value)
		{
			base.Show(_value);
			timeText.text = Clocks.SecToTime(_value);
		}
	}

	/// <summary>
	/// A 0..1 bar that can move to a value over a time with an easing.
	/// </summary>
	public class MainSlider : MonoBehaviour
	{
		[SerializeField]
		private Image fill;
		private float current;
		private Coroutine routine;

		public float value
		{
			get { return current; }
			set
			{
				if (routine != null)
					StopCoroutine(routine);
				routine = null;
				Set(value);
			}
		}

		private void Set(float _value)
		{
			current = _value;
			fill.fillAmount = _value;
		}

		public void SetAnimated(float _value, float _time, Easing _easing)
		{
			if (!isActiveAndEnabled || _time <= 0f)
			{
				value = _value;
				return;
			}
			if (routine != null)
				StopCoroutine(routine);
			routine = StartCoroutine(Animate(current, _value, _time, _easing));
		}

		private IEnumerator Animate(float _from, float _to, float _time, Easing _easing)
		{
			for (float t = 0f; t < _time; t += UnityEngine.Time.deltaTime)
			{
				Set(_from + (_to - _from) * _easing.Evaluate(t / _time));
				yield return null;
			}
			Set(_to);
			routine = null;
		}
	}
}
