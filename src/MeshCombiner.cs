/*
 * Groups the combinable child MapRenderers by texture atlas and merges each group's meshes into
 * one new GameObject that renders with that atlas's material. The source MeshFilters lose their
 * meshes in the process. Combine runs whenever the inspector flag mb_dbg_CombineNow is set, and
 * Update clears the flag after one run.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Mesh Combiner")]
[RequireComponent(typeof(LevelObject))]
public class MeshCombiner : LevelObjectComponent
{
    public bool mb_dbg_CombineNow = false;
    /// <summary>
    /// Grouping used by Combine, keyed by atlas; it is cleared at the start of every call and
    /// rebuilt from the current children.
    /// </summary>
    Dictionary<TextureAtlas, List<MapRenderer>> md_CombinedMapRenderers = new Dictionary<TextureAtlas, List<MapRenderer>>();
    /// <summary>
    /// Combiner objects created by each Combine call are appended here.
    /// </summary>
    List<GameObject> ma_Combiners = new List<GameObject>();

    public override string[] ComponentDataSaveMembers()
    {
        return new string[]
        {
        };
    }

    public void Combine()
    {
        MapRenderer[] mapRenderers = GetComponentsInChildren<MapRenderer>();
        md_CombinedMapRenderers.Clear();

        foreach (var mr in mapRenderers)
        {
            // a renderer combined before has handed its mesh to its combiner
            if(mr.CanBeCombined() && mr.GetComponent<MeshFilter>().sharedMesh != null)
            {
                var mrTextureAtlas = mr.getTextureAtlas();
                if (mrTextureAtlas != null)
                {
                    List<MapRenderer> mapRendererList = null;
                    bool exists = md_CombinedMapRenderers.TryGetValue(mrTextureAtlas, out mapRendererList);
                    if (!exists)
                    {
                        md_CombinedMapRenderers.Add(mrTextureAtlas, new List<MapRenderer>());
                    }
                    md_CombinedMapRenderers[mrTextureAtlas].Add(mr);
                }
            }
        }

        foreach (var kvp in md_CombinedMapRenderers)
        {
            int n = kvp.Value.Count;
            
            var combineInstances = new CombineInstance[n];
            for (int i = 0; i < n; ++i)
            {
                var mf = kvp.Value[i].GetComponent<MeshFilter>();
                combineInstances[i].mesh = mf.sharedMesh;
                // localToWorldMatrix bakes each piece into world space. The new GameObject sits at
                // the origin with an identity transform, so the merged vertices land where the
                // originals were.
                combineInstances[i].transform = mf.transform.localToWorldMatrix;
                // Clearing the mesh stops the original from drawing a second copy over the
                // combined mesh.
                mf.sharedMesh = null;
            }

            var gao = new GameObject("Combiner (tmp)");
            var meshRenderer = gao.AddComponent<MeshRenderer>();
            var meshFilter = gao.AddComponent<MeshFilter>();

            meshFilter.mesh = new Mesh();
            meshFilter.mesh.CombineMeshes(combineInstances);

            meshRenderer.material = kvp.Key.GetMaterial();

            ma_Combiners.Add(gao);
        }
    }

    public void Uncombine()
    {
        md_CombinedMapRenderers.Clear();
        Debug.LogError("Not implemented, need to clean up better and call mesh bank to regenerate all");
    }

    public void Update()
    {
        if(mb_dbg_CombineNow)
        {
            Combine();
            mb_dbg_CombineNow = false;
        }
    }
}
