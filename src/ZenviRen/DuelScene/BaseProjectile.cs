/*
 * Shared lifecycle for projectiles. Initialize picks the data, prefab path and duration. Fire
 * places the pooled object, clears its trails, lets the subclass build the motion through MakePath
 * and plays sounds. The object is spawned lazily on first use, and Despawn returns it either
 * through its ProjectileController or straight to the effect pool. Initialize must run before
 * Fire, because MakePath reads ProjectileData and Duration.
 */
using UnityEngine;
using System;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using DG.Tweening;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
	public abstract partial class BaseProjectile
	{
		protected ProjectileType CurrentType;
		protected string PrefabPath;
		protected ProjectileBaseData ProjectileData;
		public float Duration { get; set; }
		/// <summary>
		/// Called once the projectile arrives, after onArrive; may be set after Fire.
		/// </summary>
		public Action FireCompleteAction;
		
		public GameObject GameObject => GetObject();
		public Transform Transform => GameObject.transform;

		protected BaseProjectile(ProjectileType type)
		{
			CurrentType = type;
		}
		
		protected void Despawn()
		{
			var gameObject = GetObject();
			var cntlr = gameObject.GetComponent<ProjectileController>();
			if (cntlr != null) 			cntlr.CompleteAction();
			else						EffectPrefabPool.Despawn(gameObject);
		}
		
		protected void SetTrailRendererStartPosition(GameObject obj, Vector3 fromPosition)
		{
			obj.transform.position = fromPosition;
			// Trails are cleared after the move to the start so they do not streak from the
			// object's previous position. The true argument includes inactive children.
			var trailRederers = obj.GetComponentsInChildren<TrailRenderer>(true);
			foreach (var render in trailRederers)
			{
				render.Clear();
			}
		}
		
		public void Initialize(string prefabPath, ProjectileBaseData data = null)
		{
			// Null data falls back to the repository entry for the type given at construction, and
			// a null path falls back to that data's prefab.
			ProjectileData = data ?? GetDefaultProjectileData(CurrentType);
			PrefabPath = prefabPath ?? ProjectileData.ProjectilePrefab;
			Duration = ProjectileData.Duration;
		}

		public void Fire(Vector3 fromPosition, Vector3 toPosition, Action onArrive = null)
		{
			var obj = GetObject();
			SetTrailRendererStartPosition(obj, fromPosition);
			// The wrapper reads FireCompleteAction when the projectile arrives, not at the moment
			// Fire is called.
			MakePath(obj, fromPosition, toPosition, () => { onArrive?.Invoke(); FireCompleteAction?.Invoke(); }, Duration);
			SoundModule.PlayTagSound(obj);
			if (!string.IsNullOrEmpty(SoundID))
			{
				SoundModule.PlaySoundGroup(SoundID);
			}
		}

		/// <summary>
		/// Any existing object goes back to the pool before a new one is spawned, so each
		/// projectile keeps at most one live object.
		/// </summary>
		public GameObject CreateObject(Transform spawnPosition = null)
		{
			if (gameObject != null)
			{
				EffectPrefabPool.Despawn(gameObject);
			}
			gameObject = EffectPrefabPool.Spawn(PrefabPath, spawnPosition);
			EffectPolisher.Process(ref gameObject);
			return gameObject;
		}
		
		private GameObject GetObject()
		{
			return gameObject == null? CreateObject() : gameObject;
		}
		
		private ProjectileBaseData GetDefaultProjectileData(ProjectileType type)
		{
			return PresentationDataRepository.Data.ProjectileData.GetData(type);
		}
	}
}
