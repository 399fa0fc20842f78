using System;
using System.Collections.Generic;
using UnityEngine;

// Base of every actor (AnimatedActor, Character...).
// Owns the map renderers of its bones: one MapRenderer on its own GameObject per bone.
// No saved member of its own, and no Awake/Start/Update: the subclasses declare them.
public class Actor : LevelObjectComponent
{
	// Map renderers created by addMapRenderer, a handle is a rank in this list.
	[NonSerialized]
	protected List<MapRenderer> ma_ActorMapRenderer = new List<MapRenderer>();

	public Actor()
	: base()
	{
	}

	// Map Renderers ---------------------------------------------------------

	public int addMapRenderer(string name, string mapFile)
	{
		return addMapRenderer(name, mapFile, null);
	}

	// Returns a handle for getMapRenderer, or -1 if there is no map file or the renderer could not be made.
	public int addMapRenderer(string name, string mapFile, string occurenceKey)
	{
		int handle = -1;

		if (mapFile != null && mapFile != string.Empty)
		{
			GameObject gao = null;
			Game game = Game.getInstance();
			if (game)
			{
				gao = game.createNewActorMapRenderer();
			}

			MapRenderer mr = null;
			if (gao)
			{
				mr = gao.GetComponent<MapRenderer>();
			}

			if (mr)
			{
				gao.name = name;
				gao.transform.parent = transform;

				if (occurenceKey != null)
				{
					mr.m_UseOccurenceKey = true;
					mr.m_OccurenceKey = occurenceKey;
				}

				mr.SetFileName(mapFile);
				mr.LoadMapDataFromDiskOrReuseLoadedAsset();
				mr.setCollisionHandlerActor(this);

				if (ma_ActorMapRenderer == null)
				{
					ma_ActorMapRenderer = new List<MapRenderer>();
				}
				ma_ActorMapRenderer.Add(mr);
				handle = ma_ActorMapRenderer.Count - 1;
			}
			else
			{
				Debug.LogError("Actor.addMapRenderer failed to create a map renderer for " + mapFile + " on " + gameObject);
				if (gao)
				{
					Destroy(gao);
				}
			}
		}

		return handle;
	}

	public MapRenderer getMapRenderer(int handle)
	{
		MapRenderer mr = null;
		if (ma_ActorMapRenderer != null && handle >= 0 && handle < ma_ActorMapRenderer.Count)
		{
			mr = ma_ActorMapRenderer[handle];
		}
		return mr;
	}

	public void DeleteAllMapRenderers()
	{
		if (ma_ActorMapRenderer != null)
		{
			foreach (MapRenderer mr in ma_ActorMapRenderer)
			{
				if (mr)
				{
					Destroy(mr.gameObject);
				}
			}
			ma_ActorMapRenderer.Clear();
		}
	}

	// The actor's own body must not collide with its character controllers.
	public void destroyMRColmaps()
	{
		if (ma_ActorMapRenderer != null)
		{
			foreach (MapRenderer mr in ma_ActorMapRenderer)
			{
				if (mr)
				{
					mr.destroyCollider();
				}
			}
		}
	}

	// Hooks -----------------------------------------------------------------

	public virtual void OnSpawn()
	{
	}

	// Called before the actor component is destroyed.
	public virtual void OnUnspawn()
	{
		DeleteAllMapRenderers();
	}

	public virtual void OnMapRendererCharacterControllerHit(MapRenderer mr, ControllerColliderHit hit)
	{
	}
}
