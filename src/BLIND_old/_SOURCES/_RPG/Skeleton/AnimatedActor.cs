/*
 * A Unity component that builds a character skeleton as a tree of GameObjects, poses it, and
 * drives it each frame with two animation layer players, global and arms. loadSkeleton tears down
 * the old bones and adds each bone under its father's GameObject. It then applies an optional
 * default pose and computes layers. Animations are built from AnimData into Anim objects, which
 * are collected in a bank and registered in the game's data tree by key. Update first handles the
 * one-shot editor flags, then, unless the game is paused or loading, advances both players and
 * writes the combined pose onto bone transforms. Awake creates the player array and must run
 * before any layer or AnimPlay call.
 */
using System;
using System.Collections;
using UnityEngine;

public class AnimatedActor : Actor
{

    // Params --------------------------------------
    private const int c_AnimLayerCount = 2;
    
    // DATA ------------------------------------------
    [NonSerialized]
    public bool dbg_loadPose;
    [NonSerialized]
    public bool dbg_savePose;

    /// <summary>
    /// Shared by saveCurrentPose and loadCurrentPose, so saving then loading with the same name
    /// round-trips the pose.
    /// </summary>
    [NonSerialized]
    public string poseName = string.Empty;
    /// <summary>
    /// Private and not marked for serialization, so Unity does not keep it; it is rebuilt from
    /// skeletonData by loadSkeleton.
    /// </summary>
    Skeleton skeleton = new Skeleton();
    /// <summary>
    /// Replaced by loadSkeleton(string) and by the file-load flag, and written out by saveSkeleton.
    /// </summary>
    public SkeletonData skeletonData;

    [NonSerialized]
    public bool dbg_loadSkeletonDataFile;
    [NonSerialized]
    public bool dbg_saveSkeletonData;
    [NonSerialized]
    public bool dbg_reloadSkeletonData;
    [NonSerialized]
    public bool dbg_resizeSkeletonPatch;
    [NonSerialized]
    public bool dbg_loadSkeletonPatch;
    [NonSerialized]
    public bool dbg_saveSkeletonPatch;
   
    /// <summary>
    /// Used both to load and to save the skeleton file, and as the base of the dependency asset
    /// path in saveSkeleton.
    /// </summary>
    [NonSerialized]
    public string skeletonName = string.Empty;
    /// <summary>
    /// Patches are looked up by bone data index during loadSkeleton, so a patch that is loaded or
    /// resized only takes effect on the next skeleton load.
    /// </summary>
    public SkeletonPatch skeletonPatch = new SkeletonPatch();
    [NonSerialized]
    public string skeletonPatchName = string.Empty;
    
    /// <summary>
    /// Holds one Anim per bank item in item order, so an entry can be null when its anim data
    /// failed to load.
    /// </summary>
    [NonSerialized]
    public ArrayList animBank = new ArrayList();
    /// <summary>
    /// The play and loop flags build a fresh Anim from this data each time, so edits show without a
    /// reload step.
    /// </summary>
    public AnimData animEditData = new AnimData();
    [NonSerialized]
    public bool dbg_loadAnim;
    [NonSerialized]
    public bool dbg_saveAnim;
    [NonSerialized]
    public bool dbg_playAnim;
    [NonSerialized]
    public bool dbg_loopAnim;
    [NonSerialized]
    public bool dbg_stopAnim;
    [NonSerialized]
    public string animEditName = string.Empty;

    // bank editor
    public AnimBankData animBankData = new AnimBankData();
    [NonSerialized]
    public bool dbg_loadBankData;
    [NonSerialized]
    public bool dbg_saveBankData;
    [NonSerialized]
    public bool dbg_updateBank;
    [NonSerialized]
    public string animBankName = string.Empty;

    // New Skeleton
    [NonSerialized]
    public bool gui_showNewSklDialog;
    [NonSerialized]
    public string gui_NewSkl_SourceName = string.Empty;
    [NonSerialized]
    public string gui_NewSkl_Name = string.Empty;
    [NonSerialized]
    public bool gui_NewSkl_DuplicateAllBoneMaps;

    // AnimPlayer

    protected ActorAnimPlayer[] ma_AnimPlayer;

    //-------------------------------------------------

    public GameObject getGameObjectByBoneId(BoneId boneId)
    {
        GameObject gao = null;
        // Root resolves to the actor's own GameObject, so a bone whose father is Root is parented
        // directly under the actor.
        if (boneId.boneRole == BoneRole.Root)
        {
            gao = gameObject;
        }
        else
        {
            // Null when no bone with this id is in the skeleton yet, for example a father listed
            // after its child.
            Bone bone = skeleton.getBone(boneId);
            if (bone != null)
                gao = bone.gao;
        }
        return gao;
    }

    // Add Bone ---------------------------------------------------------------

    public void addBone(BoneId _boneId, BoneId _fatherBoneId, string _mapFile, BonePatch _patch)
    {
        // Stays -1 when there is no map file or the renderer could not be added; the value is
        // stored in the Bone either way.
        int mrHandle = -1;
        MapRenderer mr = null;
        GameObject gao = null;
        // The father must already have been added, which means bone data must list parents before
        // children.
        GameObject fatherGao = getGameObjectByBoneId(_fatherBoneId);
        // For example, role Head with occurence 0 gives "Bone : Head 0".
        string name = "Bone : " + _boneId.boneRole + " " + _boneId.occurence;

        // An empty map file gives a plain empty GameObject; otherwise the map renderer's own
        // GameObject becomes the bone object.
        if (_mapFile != string.Empty)
        {
            // The occurrence key variant is used only when a patch exists and asks for it.
            bool useOccurenceKey = ((_patch != null) && _patch.m_UseOccurenceKey);
            if (useOccurenceKey)
            {
                mrHandle = addMapRenderer(name, _mapFile, _patch.m_OccurenceKey);
            }
            else
            {
                mrHandle = addMapRenderer(name, _mapFile);
            }

            // A negative handle leaves gao null, so the bone is still recorded but has no object
            // and is not parented.
            if (mrHandle >= 0)
            {
                mr = getMapRenderer(mrHandle);
                if (mr)
                {
                    gao = mr.gameObject;

                    if (_patch != null)
                    {
                        // Only a warning is logged; the alternate atlas is not applied here.
                        if (_patch.usesAltTextureAtlas())
                        {
                            Debug.LogWarning("Alt texture atlas key used in bone patch, should be an alternate occurence instead ain't it ?");
                        }
                    }
                }
            }
        }
        else
        {
            gao = new GameObject(name);
        }
        if (gao)
        {
            if (fatherGao)
            {
                // Copying the father's world position and rotation before parenting gives the bone
                // a zero local offset from its father.
                gao.transform.position = fatherGao.transform.position;
                gao.transform.rotation = fatherGao.transform.rotation;
                gao.transform.parent = fatherGao.transform;
            }
            else
            {
                // The bone keeps its place in the skeleton even without a parent.
                Debug.Log("Error: No parent object found for bone, will end up somewhere random");
            }
        }

        // Pushed even when gao is null, so the bone can still be looked up by id.
        Bone bone = new Bone(_boneId, _fatherBoneId, gao, _mapFile, mrHandle);
        skeleton.pushBone(bone);
    }

    public void cleanSkeleton()
    {
        // Renderers are deleted first, then the remaining bone objects. Unity's Destroy takes
        // effect at the end of the frame, so the old objects still exist during this frame.
        if (skeleton.a_Bone != null)
        {
            DeleteAllMapRenderers();
            foreach (Bone bone in skeleton.a_Bone)
            {
                if (bone != null)
                {
                    if (bone.gao)
                    {
                        Destroy(bone.gao);
                    }
                }
            }
            // Clearing the list stops getBone from returning destroyed bones.
            skeleton.a_Bone.Clear();
        }
    }

    public Skeleton getSkeleton()
    {
        return skeleton;
    }

    // load ---------------------------------------------------------------

    public void loadSkeleton(string name)
    {
        // The name is stored before loading so a later saveSkeleton writes back to the same file.
        // If the load fails, the current skeleton is left as it was.
        skeletonName = name;
        skeletonData = loadSkeletonData(skeletonName);
        if (skeletonData != null)
        {
            loadSkeleton(skeletonData);
        }
    }

    public void loadSkeleton(SkeletonData skeletonData)
    {
        // Cleaning runs even when the data is null, which leaves an empty skeleton.
        cleanSkeleton();

        if (skeletonData != null)
        {
            int boneCount = skeletonData.getBoneCount();
            for (int i = 0; i < boneCount; ++i)
            {
                BoneData bd = skeletonData.getBoneData(i);
                BonePatch bonePatch = null;
                if (skeletonPatch != null)
                {
                    // The patch is taken by the same index as the bone data, so the patch order
                    // must follow the bone data order.
                    bonePatch = skeletonPatch.GetPatch(i);
                }

                if (bd != null)
                {
                    addBone(bd.boneId, bd.fatherBoneId, bd.mapFile, bonePatch);
                }
            }
            // The default pose is applied after all bones exist, because setPose resolves each
            // node by bone id.
            if (skeletonData.defaultPoseFile != string.Empty)
            {
                Pose pose = loadPose(skeletonData.defaultPoseFile);
                if (pose != null)
                    setPose(pose);
            }

            // Runs last, once the full bone list is in place.
            skeleton.computeLayers(AnimLayer.Arms);
        }
    }

    // Equip ------------------------------------------

    public void equip(GameObject gao, BoneId boneId, Vector3 localPosition, Vector3 localEulerAngles)
    {
        if (skeleton != null)
        {
            Bone bone = skeleton.getBone(boneId);
            if (bone != null)
            {
                GameObject ownerGO = bone.GetGao();
                if (ownerGO != null)
                {
                    // The equipped object is parented first, so the local position and angles that
                    // follow are relative to the bone.
                    gao.transform.parent = ownerGO.transform;
                    gao.transform.localPosition = localPosition;
                    gao.transform.localEulerAngles = localEulerAngles;
                }
                else
                {
                    Debug.LogError("AnimatedCharacter.equip failed because bone " + boneId + " has no GameObject. On " + gameObject);
                }
            }
            else
            {
                Debug.LogError("AnimatedCharacter.equip failed because no bone " + boneId + " is found for " + gameObject);
            }
        }
        else
        {
            Debug.LogError("AnimatedCharacter.equip failed because no skeleton is found for " + gameObject);
        }
    }

    // Resize Skeleton Patch ---------------------------------------------------

    public void resizeSkeletonPatch()
    {
        // With no skeleton the patch is resized to zero entries.
        int bonecount = 0;
        if (skeleton != null)
        {
            bonecount = skeleton.getBoneCount();
        }

        skeletonPatch.Resize(bonecount);

        if (skeleton != null)
        {
            // The naming needs a skeleton, so it is skipped when none exists.
            skeletonPatch.DebugNameBones(skeleton);
        }
    }

    // Load Skeleton Patch ---------------------------------------------------

    public void loadSkeletonPatch(string patchName)
    {
        // The current patch is replaced only when loading succeeds; a failed load keeps the
        // existing patch.
        SkeletonPatchData skelPatchData = FileIOManager.LoadAsset_Legacy<SkeletonPatchData>(patchName);

        if (skelPatchData != null)
        {
            skeletonPatch = new SkeletonPatch();
            skeletonPatch.setVars(skelPatchData);
        }
    }

    public void saveSkeletonPatch()
    {
        // Written under skeletonPatchName, the same name the load flag reads from.
        SkeletonPatchData skelPatchData = new SkeletonPatchData(skeletonPatch);

        FileIOManager.SaveAsset_Legacy<SkeletonPatchData>(skelPatchData, skeletonPatchName);
    }

    // Set Pose ---------------------------------------

    public void setPose(Pose pose)
    {
        // Only nodes whose bone resolves are applied; unknown ids are skipped silently, and a Root
        // node moves the actor's own transform. Values are local, so they are relative to each
        // bone's parent.
        if (pose != null)
        {
            if (pose.a_PoseNode != null)
            {
                foreach (PoseNode node in pose.a_PoseNode)
                {
                    if (node != null)
                    {
                        GameObject targetGO = getGameObjectByBoneId(node.boneId);
                        if (targetGO)
                        {
                            targetGO.transform.localPosition = node.localPosition;
                            targetGO.transform.localRotation = node.localRotation;
                        }
                    }
                }
            }
        }
    }

    // Create Anim -----------------------------------------------------------------

    public Anim createAnim(AnimData animData, string key)
    {
        // Returns null when animData is null.
        Anim anim = null;

        if (animData != null)
        {
            int stepCount = 0;
            if (animData.a_animStepData != null)
            {
                stepCount = animData.a_animStepData.Length;
            }
            Pose initPose = null;
            // An empty initPose name means the Anim starts with no initial pose.
            if (animData.initPose != string.Empty)
            {
                initPose = loadPose(animData.initPose);
            }
            anim = new Anim(initPose, animData.initPoseDuration, stepCount, key);
            
            for (int i = 0; i < stepCount; ++i)
            {
                AnimStepData poseData = animData.a_animStepData[i];
                // Null step data yields a null step at index i, so step indices stay aligned with
                // the data array.
                AnimStep animStep = null;
                if (poseData != null)
                {
                    animStep = new AnimStep();
                    // loadPose may return null, and that null is stored as the step's pose.
                    animStep.pose = loadPose(poseData.pose);
                    animStep.blendToPoseDuration = poseData.blendToPoseDuration;
                    animStep.poseDuration = poseData.poseDuration;
                }
                anim.setStep(i, animStep);
            }
        }
        return anim;
    }

    // Load AnimBank -----------------------------------------------------------------

    public void loadAnimBank(string name)
    {
        animBankName = name;
        animBankData = loadAnimBankData(animBankName);
        if (animBankData != null)
        {
            loadAnimBank(animBankData);
        }
    }

    public void loadAnimBank(AnimBankData _animBankData)
    {
        // Only the list is cleared: data tree nodes set by an earlier bank are overwritten only
        // when the same key appears again.
        animBank.Clear();
        DataTree dt = Game.getDataTree();
        if (_animBankData != null)
        {
            if (_animBankData.ma_AnimBankItem != null)
            {
                int count = _animBankData.ma_AnimBankItem.Length;
                for (int i = 0; i < count; ++i)
                {
                    string animDataPath = _animBankData.ma_AnimBankItem[i].m_Anim;
                    string key = _animBankData.ma_AnimBankItem[i].m_Key;
                    AnimData ad = loadAnimData(animDataPath);
                    Anim anim = createAnim(ad, key);
                    if (key != string.Empty)
                    {
                        // The Anim is registered under its key path so other code can reach it
                        // through the data tree; an empty key skips registration.
                        TreeNode node = dt.getNodeAtPath(key, true);
                        if (node != null)
                        {
                            node.setData(anim);
                        }
                    }

                    // Added even when null, so rank in animBank equals item index in the bank
                    // data.
                    animBank.Add(anim);
                }
            }
        }
    }

    public Anim animBankGetAnim(int rank)
    {
        Anim anim = null;
        // Negative or out-of-range ranks return null; with 3 anims, rank 3 returns null.
        if (rank >= 0)
        {
            if (animBank != null)
            {
                if (animBank.Count > rank)
                {
                    anim = animBank[rank] as Anim;
                }
            }
        }
        return anim;
    }

    // Animation management / AnimPlayer

    public ActorAnimPlayer GetLayerPlayer(AnimLayer layer)
    {
        // Global maps to player 0 and Arms to player 1; any other layer has no player and returns
        // null.
        if (layer == AnimLayer.Global)
        {
            return ma_AnimPlayer[0];
        }
        else if (layer == AnimLayer.Arms)
        {
            return ma_AnimPlayer[1];
        }

        return null;
    }

    public Anim AnimCurrentGet()
    {
        return AnimCurrentGet(AnimLayer.Global);
    }

    public Anim AnimCurrentGet(AnimLayer layer)
    {
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        Anim currentAnim = null;
        // A stopped player reports no current anim even if it still holds one.
        if (animPlayer != null && !animPlayer.AnimIsStopped())
        {
            currentAnim = animPlayer.AnimCurrentGet();
        }

        return currentAnim;
    }

    public float AnimPitchGet()
    {
        return AnimPitchGet(AnimLayer.Global);
    }
    
    public float AnimPitchGet(AnimLayer layer)
    {
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        // Defaults to 1 when the layer has no player.
        float pitch = 1.0f;
        if (animPlayer != null)
        {
            pitch = animPlayer.AnimPitchGet();
        }

        return pitch;
    }

    public void AnimPitchSet(float pitch)
    {
        AnimPitchSet(AnimLayer.Global, pitch);
    }

    public void AnimPitchSet(AnimLayer layer, float pitch)
    {
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        if (animPlayer != null)
        {
            animPlayer.AnimPitchSet(pitch);
        }
    }

    public void AnimStop()
    {
        AnimStop(AnimLayer.Global);
    }

    /// <summary>
    /// The parameterless overload stops the global layer with blending.
    /// </summary>
    public void AnimStop(AnimLayer layer, bool blend = true)
    {
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        if (animPlayer != null)
        {
            animPlayer.AnimStop(blend);
        }
    }

    public float GetLayerCoeff(AnimLayer layer)
    {
        // Reports 0 when the layer has no player.
        float coeff = 0.0f;
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        if (animPlayer != null)
        {
            coeff = animPlayer.GetLayerCoeff();
        }
        return coeff;
    }

    public float GetLayerMaxCoeff(AnimLayer layer)
    {
        float coeff = 0.0f;
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);
        if (animPlayer != null)
        {
            coeff = animPlayer.GetLayerMaxCoeff();
        }
        return coeff;
    }

    public void AnimPlay(Anim anim, AnimFlag flags)
    {
        AnimPlay(AnimLayer.Global, anim, flags);
    }

    public void AnimPlay(AnimLayer layer, Anim anim, AnimFlag flags)
    {
        ActorAnimPlayer animPlayer = GetLayerPlayer(layer);

        // Forwards straight to the layer's player.
        animPlayer.AnimPlay(anim, flags);
    }

    public void GlobalLayerAnimForceFrame0()
    {
        ActorAnimPlayer globalLayer = GetGlobalLayer();
        Anim armAnim = globalLayer.AnimCurrentGet();
        if (armAnim != null)
        {
            // Applies the computed pose at index 0 of the global layer's current anim directly to
            // the bones.
            Pose firstPose = armAnim.getComputedPose(0);
            if (firstPose != null)
            {
                setPose(firstPose);
            }
        }
    }

    public ActorAnimPlayer GetGlobalLayer()
    {
        return ma_AnimPlayer[0];
    }

    public Pose AnimCombineLayers(Pose globalPose)
    {
        Pose updatePose = null;
        // Only index 1, the arms layer, is blended; index 0 is the global base pose passed in.
        for (int i = 1; i < 2; ++i)
        {
            ActorAnimPlayer animPlayer = ma_AnimPlayer[i];
            if (animPlayer != null && animPlayer.IsLayerActive())
            {
                AnimLayer animLayer = animPlayer.GetLayer();

                float coeff = animPlayer.GetLayerCoeff();

                Pose targetPose = animPlayer.GetLayerPose();
                if (targetPose != null)
                {
                    if (updatePose == null)
                    {
                        // The clone is made lazily, only once an active layer has a pose, so
                        // globalPose itself is never passed as the base to Combine.
                        updatePose = globalPose.clone();
                    }

                    updatePose = Pose.Combine(this.skeleton, updatePose, targetPose, coeff, animLayer);
                }
                else
                {
                    Debug.LogWarning("TargetPose is null");
                }
            }
        }

        // Null means no layer contributed, and the caller falls back to the global pose.
        return updatePose;
    }

    public void AnimLayersUpdate()
    {
        // Both players advance every frame, whether or not their layer is active.
        for (int i = 0; i < 2; ++i)
        {
            ma_AnimPlayer[i].Update();
        }

        {
            Pose globalPose = ma_AnimPlayer[0].GetLayerPose();
            // Nothing is written when the global layer is inactive or has no pose, so the arms
            // layer alone never moves the bones.
            if (globalPose != null && ma_AnimPlayer[0].IsLayerActive())
            {
                Pose updatedPose = AnimCombineLayers(globalPose);
                if (updatedPose == null)
                {
                    updatedPose = globalPose;
                }

                if (updatedPose != null)
                {
                    setPose(updatedPose);
                }

                // The tilt correction runs after the pose is written, so it works on the final
                // bone transforms.
                if (skeleton.bodyAwareHeadTiltCompensationIsActive())
                {
                    skeleton.bodyAwareArmsTilt();
                }
            }
        }
    }

    public void Awake()
    {
        // Index 0 is global and 1 is arms; this must match GetLayerPlayer and c_AnimLayerCount.
        ma_AnimPlayer = new ActorAnimPlayer[2]; // global, arms
        for (int i = 0; i < 2; ++i)
        {
            ma_AnimPlayer[i] = new ActorAnimPlayer();
        }

        ma_AnimPlayer[0].InitGlobalLayer();
        ma_AnimPlayer[1].InitLayer(AnimLayer.Arms, 1.0f);
    }

    // Pose Editor

    public void saveCurrentPose()
    {
        Pose pose = new Pose();
        // Captures the current bone transforms, including any animation applied this frame.
        pose.snap(skeleton);

        FileIOManager.SaveAsset_Legacy<Pose>(pose, poseName);
    }

    public void forceStopResetLayers()
    {
        // Stops both layers and clears their poses, so AnimLayersUpdate does not overwrite a pose
        // set by hand on the next frame.
        for (int i = 0; i < c_AnimLayerCount; ++i)
        {
            ma_AnimPlayer[i].AnimStopAndClearPose();
        }
    }

    public void loadCurrentPose()
    {
        Pose pose = loadPose(poseName);
        // setPose ignores a null pose, so a missing file leaves the bones as they were.
        setPose(pose);
    }

    public Pose loadPose(string _poseName)
    {
        Pose pose = FileIOManager.LoadAsset_Legacy<Pose>(_poseName);
        return pose;
    }

    public void dbg_PoseEditionUpdate()
    {
        if (dbg_savePose)
        {
            saveCurrentPose();
            dbg_savePose = false;
        }

        if (dbg_loadPose)
        {
            // Layers must be reset before loading; otherwise the next animation update would
            // replace the loaded pose.
            forceStopResetLayers();
            loadCurrentPose();
            dbg_loadPose = false;
        }
    }

    public void saveSkeleton()
    {
        // The data is saved first, then its dependencies are exported to a path with the same name
        // but the SkeletonDependencies asset type.
        FileIOManager.SaveAsset_Legacy<SkeletonData>(skeletonData, skeletonName);
        AssetPath skeletonAssetPath = new AssetPath(skeletonName);
        skeletonAssetPath.m_AssetType = AssetType.SkeletonDependencies;
        skeletonData.ExportDependencies(skeletonAssetPath);
    }

    public SkeletonData loadSkeletonData(string _skeletonData)
    {
        SkeletonData sd = FileIOManager.LoadAsset_Legacy<SkeletonData>(_skeletonData);
        if (sd != null)
        {
            // Every loader here (skeleton, anim, bank) runs SafeConvert before handing the data
            // out.
            sd.SafeConvert();
        }
        return sd;
    }

    public void dbg_SkeletonEditionUpdate()
    {
        if (dbg_reloadSkeletonData)
        {
            // Rebuilds from the in-memory data, so inspector edits show without touching files.
            this.loadSkeleton(skeletonData);
            dbg_reloadSkeletonData = false;
        }

        if (dbg_saveSkeletonData)
        {
            saveSkeleton();
            dbg_saveSkeletonData = false;
        }

        if (dbg_loadSkeletonDataFile)
        {
            // Reads from skeletonName, replacing any unsaved in-memory edits.
            skeletonData = loadSkeletonData(skeletonName);
            loadSkeleton(skeletonData);
            dbg_loadSkeletonDataFile = false;
        }
    }

    public void saveCurrentAnimData()
    {
        FileIOManager.SaveAsset_Legacy<AnimData>(animEditData, animEditName);
    }

    public AnimData loadAnimData(string _animData)
    {
        AnimData ad = FileIOManager.LoadAsset_Legacy<AnimData>(_animData);
        if (ad != null)
        {
            ad.SafeConvert();
        }
        return ad;
    }

    public void dbg_AnimEditionUpdate()
    {
        if (dbg_loadAnim)
        {
            animEditData = loadAnimData(animEditName);
            dbg_loadAnim = false;
        }

        if (dbg_saveAnim)
        {
            saveCurrentAnimData();
            dbg_saveAnim = false;
        }

        if (dbg_playAnim || dbg_loopAnim)
        {
            // A new Anim is built for each request under a fixed dummy key. When play and loop are
            // both set, loop is called second and wins.
            Anim anim = createAnim(animEditData, "AnimEditorDummyKey");
            if (dbg_playAnim)
            {
                dbg_playAnim = false;
                AnimPlay(anim, AnimFlag.None);
            }

            if (dbg_loopAnim)
            {
                dbg_loopAnim = false;
                AnimPlay(anim, AnimFlag.Loop);
            }
        }

        if (dbg_stopAnim)
        {
            dbg_stopAnim = false;
            AnimStop();
        }
    }

    public void saveCurrentAnimBankData()
    {
        FileIOManager.SaveAsset_Legacy<AnimBankData>(animBankData, animBankName);
    }

    public AnimBankData loadAnimBankData(string _animBankFile)
    {
        AnimBankData abd = FileIOManager.LoadAsset_Legacy<AnimBankData>(_animBankFile);
        if (abd != null)
        {
            abd.SafeConvert();
        }
        return abd;
    }

    public void dbg_AnimBankEditionUpdate()
    {
        if (dbg_loadBankData)
        {
            animBankData = loadAnimBankData(animBankName);
            dbg_loadBankData = false;
        }

        if (dbg_saveBankData)
        {
            saveCurrentAnimBankData();
            dbg_saveBankData = false;
        }

        if (dbg_updateBank)
        {
            // Rebuilds the bank from the in-memory bank data, so unsaved edits are used.
            loadAnimBank(animBankData);
            dbg_updateBank = false;
        }
    }

    // Skeleton Patch Editor 

    public void dbg_SkeletonPatchEditionUpdate()
    {
        if (dbg_resizeSkeletonPatch)
        {
            resizeSkeletonPatch();
            dbg_resizeSkeletonPatch = false;
        }

        if (dbg_loadSkeletonPatch)
        {
            loadSkeletonPatch(skeletonPatchName);
            dbg_loadSkeletonPatch = false;
        }

        if (dbg_saveSkeletonPatch)
        {
            saveSkeletonPatch();
            dbg_saveSkeletonPatch = false;
        }
    }

    public virtual void Update()
    {
        // Editor flags are handled before animation, so a change shows in the same frame.
        dbg_PoseEditionUpdate();
        dbg_SkeletonEditionUpdate();
        dbg_AnimEditionUpdate();
        dbg_AnimBankEditionUpdate();
        dbg_SkeletonPatchEditionUpdate();

        Game game = Game.getInstance();
        // While paused or loading the editor flags still run, but the bones are not animated.
        if (!game.IsPausedOrLoading())
        {
            AnimLayersUpdate();
        }
    }
}
