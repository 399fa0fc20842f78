/*
 * Saves and loads a level object hierarchy as a prefab asset and records the assets it depends on.
 * Generate gathers the tagged behaviours that belong at this prefab's level and gives each a
 * stable tag: 0 for the prefab's level object, 1 for the prefab itself, and later ones from a
 * persisted seed. It then converts them into a LevelSave, which Save writes along with a
 * dependencies file. Load reads the asset back through CommonSerializer while keeping this
 * object's own place in any enclosing prefab. The m_SavePrefab and m_LoadPrefab flags act as
 * one-shot triggers polled in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Manifest/LO Component/Prefab")]
[RequireComponent(typeof(LevelObject))]
public class Prefab : LevelObjectComponent
{
    public bool m_SavePrefab = false;
    public bool m_LoadPrefab = false;
    public string m_PrefabFile = string.Empty;
    public bool m_KeepNameDuringLoading = false;

    public const int c_PrefabLOPseudoTagInPrefab = 0;
    public const int c_PrefabPseudoTagInPrefab = 1;
    public const int c_PrefabFirstNonReservedTag = 2;
    /// <summary>
    /// Persisted with the prefab, so tag numbering continues across saves instead of restarting at
    /// 2.
    /// </summary>
    private int m_PrefabTagSeed = c_PrefabFirstNonReservedTag; // used to generate prefabinprefab unique id

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
            "m_PrefabFile",
            "m_PrefabTagSeed",
        };
    }

    private void Start()
    {
    }

    public override void AfterLoading(SaveType saveType)
    {
        if (saveType == SaveType.Data)
        {
            // Only data loads pass the stored path through the legacy path converter.
            m_PrefabFile = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Prefab, m_PrefabFile);
        }
    }

    public string GetFileName()
    {
        return m_PrefabFile;
    }

    public void SetFileName(string filename)
    {
        m_PrefabFile = filename;
    }

    /// <summary>
    /// prefabDepth counts Prefab components met from the root. While it is at most 1, all tagged
    /// behaviours are collected and children are visited. On reaching a nested prefab (depth 2),
    /// only its Prefab and LevelObject are added. E.g. root Prefab gives depth 1 and a child Prefab
    /// gives depth 2, so nothing below that child is listed.
    /// </summary>
    public static void GetTopPrefabLevelTaggedBehavioursInChildren(GameObject gao, ref List<TaggedBehaviour> list, int prefabDepth)
    {
        Prefab prefab = gao.GetComponent<Prefab>();
        if (prefab)
        {
            prefabDepth++;
        }

        if (prefabDepth <= 1)
        {
            TaggedBehaviour[] tbh = gao.GetComponents<TaggedBehaviour>();
            list.AddRange(tbh);

            foreach (Transform t in gao.transform)
            {
                GetTopPrefabLevelTaggedBehavioursInChildren(t.gameObject, ref list, prefabDepth);
            }
        }
        else if (prefab)
        {
            list.Add(prefab);

            LevelObject lo = prefab.GetComponent<LevelObject>();
            list.Add(lo);

            // no need to go low level in prefab
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the behaviour is already a key; this is logged
    /// and reported as false rather than aborting Generate.
    /// </summary>
    public static bool TryAdd(Dictionary<TaggedBehaviour, int> d_tbhv, TaggedBehaviour tbhv, int tag)
    {
        bool bRes = true;

        try
        {
            d_tbhv.Add(tbhv, tag);
        }
        catch (ArgumentException e)
        {
            bRes = false;
            Debug.LogError("Adding two tbhv with the same tag : " + tag + " tried to add " + tbhv + " but it was already there  (EXCEPTION: " + e.ToString() + ")");
        }

        return bRes;
    }

    public LevelSave Generate()
    {
        LevelSave lvlsav = null;

        LevelObject lo = this.GetComponent<LevelObject>();
        lvlsav = new LevelSave();
        lvlsav.m_LevelContent = null;
        lvlsav.m_LevelFilename = "This is not a level. It's a prefab called {" + this.name + "}";
        lvlsav.ma_TaggedBehaviour = new List<ManifestData>();

        List<TaggedBehaviour> l_tbhv = new List<TaggedBehaviour>();
        GetTopPrefabLevelTaggedBehavioursInChildren(gameObject, ref l_tbhv, 0);

        //visit all TaggedBehaviour elements and save them if needed (they belong to this prefab).
        //stop when we reach a prefab with the main tag (not the top tag)
        Dictionary<TaggedBehaviour, int> d_tbhv = new Dictionary<TaggedBehaviour, int>();

        // The first pass assigns all tags before any conversion, so the ConvertToData calls below
        // see final parent links, the full tag map and the incremented seed.
        foreach (TaggedBehaviour tbhv in l_tbhv)
        {
            if (tbhv == this)
            {
                TryAdd(d_tbhv, tbhv, c_PrefabPseudoTagInPrefab);
            }
            else if (tbhv == lo)
            {
                TryAdd(d_tbhv, tbhv, c_PrefabLOPseudoTagInPrefab);
            }
            else
            {
                // Behaviours owned by another prefab get no tag here but are still converted in
                // the second pass.
                Prefab prefabAuthority = tbhv.GetParentPrefab();

                if (prefabAuthority == this)
                {
                    TryAdd(d_tbhv, tbhv, tbhv.GetTagInPrefab());
                }
                else if (prefabAuthority == null)
                {
                    // Unclaimed behaviours are adopted by this prefab under the next seed value.
                    tbhv.SetParentPrefab(this, m_PrefabTagSeed);
                    TryAdd(d_tbhv, tbhv, m_PrefabTagSeed);
                    m_PrefabTagSeed++;
                }
            }
        }

        foreach (TaggedBehaviour tbhv in l_tbhv)
        {
            ManifestData md = tbhv.ConvertToData(SaveType.Data, d_tbhv);
            if (md != null)
            {
                lvlsav.ma_TaggedBehaviour.Add(md);
            }
        }

        return lvlsav;
    }

    private void Update()
    {
        // Each flag is cleared before its action runs, so it fires once per set.
        if (m_SavePrefab)
        {
            m_SavePrefab = false;
            Save();
        }

        if (m_LoadPrefab)
        {
            m_LoadPrefab = false;
            Load();
        }
    }

    public void Load(string[] a_NestedPrefabBlackList)
    {
        // Loading overwrites the parent link and tag of this prefab and of its level object, so
        // they are captured now and restored afterwards. They are restored even when the asset
        // fails to load.
        Prefab parentprefab = m_ParentPrefab;
        int parenttag = m_TagInPrefab;

        //tweak the LO to fake Load into a batch of 1 (in the case the current object was not saved in the prefab, we can't rely on what we load)
        LevelObject lo = GetComponent<LevelObject>();
        int lotag = lo.GetTagInPrefab();

        //keep name before loading
        string tmpgoname = "prefab name error";
        if (m_KeepNameDuringLoading)
        {
            tmpgoname = gameObject.name;
        }

        LevelSave lvlSav = FileIOManager.LoadAssetResource<LevelSave>(m_PrefabFile);
        if (lvlSav != null)
        {
            //convert in case of legacy path
            lvlSav.SafeConvert();

            CommonSerializer.LoadPrefab(this, lvlSav, a_NestedPrefabBlackList);
        }

        //restore legit tag stuff
        if (m_KeepNameDuringLoading)
        {
            gameObject.name = tmpgoname;
        }

        m_ParentPrefab = parentprefab;
        m_TagInPrefab = parenttag;
        lo.SetParentPrefab(parentprefab, lotag);
    }

    public void Load()
    {
        Load(new string[] { m_PrefabFile });
    }

    public void Save()
    {
        Level lvl = Game.getInstance().getCurrentLevel();
        if (lvl != null)
        {
            LevelSave lvlSav = Generate();

            FileIOManager.SaveAssetResource(lvlSav, m_PrefabFile);

            ComputeAndSaveDependencies();

        }
    }

    public List<string> ComputeDependencies()
    {
        List<string> lDep = new List<string>();

        List<TaggedBehaviour> l_tbhv = new List<TaggedBehaviour>();
        GetTopPrefabLevelTaggedBehavioursInChildren(gameObject, ref l_tbhv, 0);

        foreach (TaggedBehaviour tbhv in l_tbhv)
        {
            List<string> tbhvDep = tbhv.GetDependencies();
            if (tbhvDep != null)
                foreach (string dep in tbhvDep)
                {
                    // IndexOf keeps the list free of duplicates while preserving first-seen order.
                    if (lDep.IndexOf(dep) == -1)
                        lDep.Add(dep);
                }
        }

        return lDep;
    }

    public void ComputeAndSaveDependencies()
    {
        // Uses the same path as the prefab but with the dependencies asset type.
        AssetPath dependenciesAssetPath = new AssetPath(m_PrefabFile);
        dependenciesAssetPath.m_AssetType = AssetType.PrefabDependencies;

        List<string> l_deps = ComputeDependencies();
        FileIOManager.SaveDependencies(dependenciesAssetPath, l_deps);
    }

}
