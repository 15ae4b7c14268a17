// Stand-in for Unity's engine (UnityEngine): legacy Animation with AnimationState and AnimationClip; moves nothing, but keeps which clips play and for how long (in frame time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public WrapMode wrapMode;
		/// <summary>
		/// A clip made in code starts as legacy here, while in Unity it does not until legacy is
		/// set.
		/// </summary>
		public bool legacy = true;
	}

	public class AnimationState
	{
		internal Animation owner;
		float baseTime, baseClock, spd = 1f;
		bool on;
		WrapMode? wrap;

		public string name;
		public AnimationClip clip;
		public float weight = 1f;
		public int layer;
		public AnimationBlendMode blendMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }

		// Time runs with the frame clock while the state is enabled.
		public float time
		{
			get { return on ? baseTime + (Time.time - baseClock) * spd : baseTime; }
			set { baseTime = value; baseClock = Time.time; }
		}
		public bool enabled
		{
			get { return on; }
			set { if (on == value) return; baseTime = time; baseClock = Time.time; on = value; }
		}
		public float speed { get { return spd; } set { baseTime = time; baseClock = Time.time; spd = value; } }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public WrapMode wrapMode
		{
			get { return wrap ?? (clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode); }
			set { wrap = value; }
		}

		// A clip that neither loops nor clamps forever stops once its length has run.
		internal bool playing
		{
			get
			{
				if (!on) return false;
				WrapMode m = wrapMode;
				if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return true;
				return spd >= 0f ? time < length : time > 0f;
			}
		}
		internal void Start(bool rewind) { if (rewind || !playing) time = spd >= 0f ? 0f : length; on = true; baseClock = Time.time; if (rewind) baseTime = spd >= 0f ? 0f : length; weight = 1f; }
		internal void Halt() { on = false; baseTime = 0f; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> list = new List<AnimationState>();
		// States belong to one Animation: a clone by Instantiate gets fresh ones for the same clips.
		List<AnimationState> states
		{
			get
			{
				if (list.Count > 0 && !ReferenceEquals(list[0].owner, this)) list = list.ConvertAll(s => new AnimationState(this, s.clip, s.name));
				return list;
			}
		}

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState(this, clip, newName));
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
		public int GetClipCount() { return states.Count; }

		public bool isPlaying { get { return states.Exists(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			AnimationState s = this[clip.name];
			if (s == null) { s = new AnimationState(this, clip, clip.name); states.Add(s); }
			return Play(s.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode) { return Begin(animation, mode, true); }

		// Blending is not modelled: the others stop and the named state takes over, keeping its time if it was already playing.
		public void CrossFade(string animation) { Begin(animation, PlayMode.StopSameLayer, false); }
		public void CrossFade(string animation, float fadeLength) { Begin(animation, PlayMode.StopSameLayer, false); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Begin(animation, mode, false); }

		bool Begin(string animation, PlayMode mode, bool rewind)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Halt();
			s.Start(rewind);
			return true;
		}

		public void Stop() { foreach (AnimationState s in states) s.Halt(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Halt(); }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
	}
}
