/*
 * Spawns pooled copies of prefabs and drives DOTween tweens on every copy as a single effect.
 * DOECommit kills the current tweens, then for each DOEParticle entry reuses or creates a
 * PoolOfParticles at the same index, which builds tweens for every pooled object into the shared
 * tweens list. The longest duration becomes maxDuration, which the controller reads to time a run.
 * Play and restart go through the controller, which completes the tweens instead when the object
 * is inactive in the hierarchy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Core.Enums;

namespace DOE
{
	[AddComponentMenu("DOE/DOEParticleSystem")]
	public class DOEParticleSystem : MonoBehaviour, IDOEExecutable
	{
		[SerializeField]
		public List<DOEParticle> types = new List<DOEParticle>();
		
		float  maxDuration;
		
		List<Tween> tweens = new List<Tween>();
		
		DOEControllerOfAnimationProcess<DOEParticleSystem> controller;
		
		List<PoolOfParticles> pools = new List<PoolOfParticles>();
		
		DOEAbstractManager sourceCache;
		
		// Property block ////////////////////////////////
		
		#region IDOEExecutable implementation

		public DOEAbstractManager Source
		{ get {
				return sourceCache;
			}
			set {
				this.sourceCache = value;
			}
		}

		#endregion
		
		// Unyty method block /////////////////////////////////////////
		
		void Awake()
		{
			// Registers OnEnable as a last-priority initialization step; the controller's Duration
			// getter reads maxDuration on each call, so it always sees the latest commit.
			RC2.SequenceInitializer.AddInitialization (RC2.SequenceInitializer.Priority.last, "(658335) DOEParticleSystem name:" + name, OnEnable);
			
			controller = new DOEControllerOfAnimationProcess<DOEParticleSystem>(this);
			controller.Duration = ()=>maxDuration;
			controller.ComplateTween = DOEComplate;
		}
		
		void OnEnable() 
		{
			// Commits only while there are fewer pools than entries, e.g. on the first enable with
			// 2 entries and 0 pools; later enables keep the existing tweens.
			if(pools.Count < types.Count)
				DOECommit();
		}
		
		// Callback method block ////////////////////////////////
		
		public void DOEPlay()
		{
			// Each play starts a run through TryRun, as DOERestart does.
			if(!controller.TryRun())
				return;
			
			foreach(Tween tween in tweens)
			{
				tween.Play();
			}
		}
		
		public void DOERestart()
		{
			if(!controller.TryRun())
				return;
			
			foreach(Tween tween in tweens)
			{
				tween.Restart();
			}
		}
		
		public void DOERewind()
		{
			// Stops the pending completion coroutine before the tweens are rewound.
			controller.ForceStop();
			
			foreach(Tween tween in tweens)
			{
				tween.Rewind();
			}
		}
		
		public void DOEComplate()
		{
			foreach(Tween tween in tweens)
			{
				tween.Complete();
			}
		}
		
		public void DOEKill()
		{
			foreach(Tween tween in tweens)
			{
				// Rewinding before Kill returns each target to its start state; the list is then
				// emptied so that DOECommit can refill it.
				tween.Rewind();
				tween.Kill();
			}
			tweens.Clear();
		}
		
		// Public method block /////////////////////////////
		
		public void DOECommit()
		{
			DOEKill();
			
			maxDuration = 0;
			
			for(int j = 0; j < types.Count; j++)
			{
				DOEParticle type = types[j];
				
				PoolOfParticles pool;
				// Pools are matched to entries by index and reused across commits; an existing
				// pool keeps the DOEParticle it was constructed with.
				if(pools.Count <= j)
				{
					pool = new PoolOfParticles(type);
					pools.Add(pool);
				}
				else
					pool = pools[j];

				// maxDuration is the largest duration over all entries, prefabs and particles,
				// e.g. entries lasting 1.5 and 2 seconds give 2.
				maxDuration = Mathf.Max(maxDuration, pool.InitPools(tweens));
			}
			
			DOERewind();
		}
		
		float initPool(RC2.Pool<MonoBehaviour> pool, DOEParticle type)
		{
			float value = 0;
			
			return value;
		}

		[System.Serializable]
		public class DOEParticle : DOEListOfTweenCreators
		{
			[SerializeField]
			public uint CountOfParticles;
			[SerializeField]
			public List<MonoBehaviour> Prefabs = new List<MonoBehaviour>();

			static DOEDataReader reader;

			public override string Name {
				get {
					return Prefabs.Count == 0 || Prefabs[0] == null ? "None" : Prefabs[0].name;
				}
			}
			
			public float Init(List<Tween> tweens, MonoBehaviour obj)
			{
				float time = 0;

				// Creators are loaded once and then cached, so later changes to serializableData
				// take effect only after creators is cleared; LoadTweenCreators makes its own
				// reader when this one is null.
				if(creators == null)
					LoadTweenCreators(reader);

				foreach(DOETweenCreator tween in creators)
				{
					time = Mathf.Max(time, tween.Duration);
					// SetAutoKill(false) keeps each tween alive after it completes, so play,
					// restart and rewind can reuse it.
					tweens.Add(tween.CreateTween(obj).SetAutoKill(false));
				}
				
				return time;
			}
		}
		
		private class PoolOfParticles
		{
			DOEParticle type;
			List<RC2.Pool<MonoBehaviour>> pools = new List<RC2.Pool<MonoBehaviour>>();
			
			public PoolOfParticles(DOEParticle type)
			{
				this.type = type;
			}
			
			public float InitPools(List<Tween> tweens)
			{
				float time = 0;
				for(int i = 0; i < type.Prefabs.Count; i++)
				{
					RC2.Pool<MonoBehaviour> pool;
					MonoBehaviour desire = type.Prefabs[i];
					if(pools.Count <= i)
					{
						pool = new RC2.Pool<MonoBehaviour>(desire, true);
						pools.Add(pool);
					}
					else
						pool = pools[i];
					
					// Each prefab's pool is sized to CountOfParticles, and every object it yields
					// is moved to its parent's origin and gets its own tweens; if it yields 3
					// objects and the entry has 2 creators, 6 tweens are added.
					pool.Count = (int)type.CountOfParticles;
					
					foreach(MonoBehaviour particle in pool)
					{
						particle.transform.localPosition = Vector3.zero;
						time = Mathf.Max(time, type.Init(tweens, particle));
					}
				}
				return time;
			}
		}
	}
}
