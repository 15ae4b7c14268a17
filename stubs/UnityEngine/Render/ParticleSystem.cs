// Stand-in for Unity's engine (UnityEngine): ParticleSystem, drawing nothing but emitting, moving and ageing its particles in frame time, so callers that wait for them to drain see them go.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity, angularVelocity3D;
			public float size, rotation, angularVelocity, lifetime, startLifetime, randomValue;
			public Color32 color;
		}

		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public float startDelay;
		public Color startColor = Color.white;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float playbackSpeed = 1f;
		public int maxParticles = 1000;

		// The running state belongs to one system: a clone by Instantiate starts afresh.
		sealed class Sim
		{
			internal ParticleSystem owner;
			internal readonly List<Particle> live = new List<Particle>();
			internal bool playing, paused, begun;
			internal float clock, elapsed, owed;
		}
		Sim sim;
		Sim S { get { if (sim == null || !ReferenceEquals(sim.owner, this)) sim = new Sim { owner = this }; return sim; } }

		public new Renderer renderer
		{
			// Unity gives every particle system a ParticleSystemRenderer of its own. Here one is
			// added on the first read if the object has no Renderer.
			get { Renderer r = GetComponent<Renderer>(); return r != null ? r : gameObject.AddComponent<ParticleSystemRenderer>(); }
		}

		// Emission starts on first look when playOnAwake; then the simulation catches up with the frame clock.
		Sim Step()
		{
			Sim s = S;
			if (!s.begun) { s.begun = true; s.playing = playOnAwake; s.clock = Time.time; }
			// The simulation runs only when a member is read, covering all the time since the last
			// read. Unity simulates every frame by itself.
			float dt = (Time.time - s.clock) * playbackSpeed;
			s.clock = Time.time;
			if (s.paused || dt <= 0f) return s;
			List<Particle> live = s.live;
			for (int i = live.Count - 1; i >= 0; i--)
			{
				Particle p = live[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f) { live.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				live[i] = p;
			}
			if (!s.playing) return s;
			float from = s.elapsed, elapsed = s.elapsed += dt;
			float active = loop ? dt : Mathf.Max(0f, Mathf.Min(elapsed, duration + startDelay) - Mathf.Max(from, startDelay));
			if (enableEmission)
			{
				s.owed += emissionRate * active;
				int n = (int)s.owed;
				s.owed -= n;
				// Spread over the span just run: the earliest have aged most.
				int first = live.Count;
				Emit(n);
				for (int i = live.Count - 1; i >= first; i--)
				{
					float age = active * (live.Count - i - 0.5f) / n;
					Particle p = live[i];
					p.lifetime -= age;
					p.position += p.velocity * age;
					if (p.lifetime <= 0f) live.RemoveAt(i); else live[i] = p;
				}
			}
			if (!loop && elapsed >= duration + startDelay) s.playing = false;
			return s;
		}

		public int particleCount { get { return Step().live.Count; } }
		public bool isPlaying { get { Sim s = Step(); return s.playing && !s.paused; } }
		public float time { get { float e = Step().elapsed; return loop ? e % duration : Mathf.Min(e, duration); } set { S.elapsed = value; } }

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>();
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				Sim s = ps.Step();
				if (s.paused) { s.paused = false; continue; }
				if (!s.playing) { s.playing = true; s.elapsed = 0f; s.owed = 0f; }
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) { Sim s = ps.Step(); s.playing = false; s.paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) { Sim s = ps.Step(); if (s.playing || s.live.Count > 0) s.paused = true; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) ps.Step().live.Clear(); }

		public void Emit(int count)
		{
			List<Particle> live = S.live;
			for (int i = 0; i < count && live.Count < maxParticles; i++)
			{
				var p = new Particle();
				// Each particle starts at the origin heading along +z at startSpeed, with nothing
				// random. Unity places and aims them by the system's shape.
				p.velocity = Vector3.forward * startSpeed;
				p.size = startSize;
				p.color = startColor;
				p.lifetime = p.startLifetime = startLifetime;
				live.Add(p);
			}
		}

		public int GetParticles(Particle[] particles)
		{
			List<Particle> live = Step().live;
			int n = System.Math.Min(particles.Length, live.Count);
			live.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			List<Particle> live = Step().live;
			live.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) live.Add(particles[i]);
		}
	}
}
