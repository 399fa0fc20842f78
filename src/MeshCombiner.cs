using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Mesh Combiner")]
[RequireComponent(typeof(LevelObject))]
public class MeshCombiner : LevelObjectComponent
{
    public bool mb_dbg_CombineNow = false;
    Dictionary<TextureAtlas, List<MapRenderer>> md_CombinedMapRenderers = new Dictionary<TextureAtlas, List<MapRenderer>>();
    List<GameObject> aCombiners = new List<GameObject>();

    public override string[] ComponentDataSaveMembers()
    {
        return new string[]
        {
        };
    }

    public void Combine()
    {
        MapRenderer[] MRs = GetComponentsInChildren<MapRenderer>();
        md_CombinedMapRenderers.Clear();

        foreach (var mr in MRs)
        {
            // a renderer combined before has handed its mesh to its combiner
            if(mr.CanBeCombined() && mr.GetComponent<MeshFilter>().sharedMesh != null)
            {
                var mrTextureAtlas = mr.getTextureAtlas();
                if (mrTextureAtlas != null)
                {
                    List<MapRenderer> mrCDMC_List = null;
                    bool exists = md_CombinedMapRenderers.TryGetValue(mrTextureAtlas, out mrCDMC_List);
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
            
            var comcomb = new CombineInstance[n];
            for (int i = 0; i < n; ++i)
            {
                var mf = kvp.Value[i].GetComponent<MeshFilter>();
                comcomb[i].mesh = mf.sharedMesh;
                comcomb[i].transform = mf.transform.localToWorldMatrix;
                mf.sharedMesh = null;
            }

            var gao = new GameObject("Combiner (tmp)");
            var r = gao.AddComponent<MeshRenderer>();
            var m = gao.AddComponent<MeshFilter>();

            m.mesh = new Mesh();
            m.mesh.CombineMeshes(comcomb);

            r.material = kvp.Key.GetMaterial();

            aCombiners.Add(gao);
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
