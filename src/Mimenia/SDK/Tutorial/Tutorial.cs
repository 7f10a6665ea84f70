using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// A scripted scene: runs its steps one after another; each step's Complete ends it and begins the next.
	/// </summary>
	public class Tutorial : ScriptableObject
	{
		public List<TutorialAction> Steps = new List<TutorialAction>();

		[NonSerialized]
		public List<GameObject> UITargets = new List<GameObject>();

		[NonSerialized]
		private int index = -1;
		[NonSerialized]
		private bool running, advancing;

		public bool IsComplete { get; private set; }

		public void Begin()
		{
			BeginAt(0);
		}

		/// <summary>
		/// Steps before _index count as already done (a loaded quest resumes where it was saved).
		/// </summary>
		internal void BeginAt(int _index)
		{
			Stop();
			IsComplete = false;
			UITargets.Clear();
			Bind(_index);
			running = true;
			index = _index - 1;
			Next();
		}

		internal void Bind(int _doneCount)
		{
			for (int i = 0; i < Steps.Count; i++)
				Steps[i].Bind(this, i < _doneCount);
		}

		internal int StepIndex { get { return IsComplete ? Steps.Count : Mathf.Max(0, index); } }

		internal void Next()
		{
			// A step completing inside its own Begin returns here through the loop, not by recursion.
			if (advancing) return;
			advancing = true;
			while (running && ++index < Steps.Count)
			{
				Debug.Log("Tutorial " + name + ": " + Steps[index]);
				Steps[index].Run();
				if (!Steps[index].IsComplete)
				{
					advancing = false;
					return;
				}
			}
			advancing = false;
			if (running)
			{
				running = false;
				IsComplete = true;
				foreach (TutorialAction step in Steps)
					step.OwnerEnded();
				Finished();
			}
		}

		/// <summary>
		/// Ends the running step without completing it.
		/// </summary>
		internal void Stop()
		{
			if (!running) return;
			running = false;
			if (index >= 0 && index < Steps.Count)
				Steps[index].Stop();
			foreach (TutorialAction step in Steps)
				step.OwnerEnded();
		}

		protected virtual void Finished()
		{
			FloatingGUI.SetVisible(this, false);
		}
	}

	/// <summary>
	/// One step of a tutorial. Begin starts it, Complete finishes it (End is called) and moves the owner on.
	/// </summary>
	[Serializable]
	public abstract class TutorialAction
	{
		[NonSerialized]
		private Tutorial owner;
		[NonSerialized]
		private bool active, starting;

		public Tutorial Owner { get { return owner; } }

		public Tutorial Root { get { return owner; } }

		public bool IsComplete { get; private set; }

		internal void Bind(Tutorial _owner, bool _complete)
		{
			owner = _owner;
			IsComplete = _complete;
			active = false;
		}

		internal void Run()
		{
			active = true;
			starting = true;
			Begin();
			starting = false;
		}

		internal void Stop()
		{
			if (!active) return;
			active = false;
			End();
		}

		public void Complete()
		{
			if (!active) return;
			active = false;
			IsComplete = true;
			End();
			if (!starting && owner != null)
				owner.Next();
		}

		protected abstract void Begin();

		protected virtual void End() { }

		internal virtual void OwnerEnded() { }

		internal virtual TutorialAction Clone()
		{
			return (TutorialAction)MemberwiseClone();
		}

		/// <summary>
		/// The step's Name constant (e.g. "Misc/ArrowsEnable"), or its class name.
		/// </summary>
		protected virtual string Autoname()
		{
			FieldInfo f = GetType().GetField("Name", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			return f != null && f.IsLiteral ? (string)f.GetValue(null) : GetType().Name;
		}

		public override string ToString()
		{
			return Autoname();
		}
	}

	[Serializable]
	public abstract class TutorialCondition : TutorialAction
	{
	}

	/// <summary>
	/// Floating arrows that point at a tutorial's UITargets; only their visibility is kept here.
	/// </summary>
	public static class FloatingGUI
	{
		private static readonly Dictionary<Tutorial, bool> visible = new Dictionary<Tutorial, bool>();

		public static void SetVisible(Tutorial _tutorial, bool _visible)
		{
			if (_tutorial == null) return;
			visible[_tutorial] = _visible;
		}

		public static bool IsVisible(Tutorial _tutorial)
		{
			bool v;
			return _tutorial != null && visible.TryGetValue(_tutorial, out v) && v;
		}
	}
}
