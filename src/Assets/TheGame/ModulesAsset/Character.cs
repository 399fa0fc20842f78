/*
 * Loads a skinned character from its skeleton, animation bank and optional skeleton patch names,
 * plays a default looping animation and registers the character in the game's data tree under its
 * key. Setup and common-load AfterLoading both go through Reload, which loads these assets in a
 * fixed order and registers the key again. Each Update offers the character as a talk target when
 * the interaction player is close, in front of it and facing it. Talk then plays the first dialog
 * item that is currently available. Player saves keep only the pose and the animation player
 * state.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Character")]
[RequireComponent(typeof(LevelObject))]
public class Character : AnimatedActor
{
	// Animations
	[System.NonSerialized] public string	m_Anim_DefaultLoop_Key = string.Empty;
	/// <summary>
	/// Resolved from m_Anim_DefaultLoop_Key in Reload; it stays null when the key is empty or the
	/// data tree returns nothing.
	/// </summary>
	[System.NonSerialized] public Anim		m_Anim_DefaultLoop = null;

	// Datatree key
	[System.NonSerialized] public string	m_Key = string.Empty;

	// Identification.
	[System.NonSerialized] public DialogSet m_DialogSet = new DialogSet();

	/// <summary>
	/// Filled by BeforeSave for player saves and copied back to the transform in AfterLoading.
	/// </summary>
	private Vector3 m_Save_Position;
	private Quaternion m_Save_Rotation;

	public bool m_Dbg_EquipSponge = false;
	/// <summary>
	/// Makes the debug equip happen once, even if the flag is set again later.
	/// </summary>
	private bool m_Dbg_SpongeEquipped = false;

	// Constructor
	public Character()
	: base()
	{
	}
	
	// Register save members.
	public override string[] ComponentDataSaveMembers() { return new string[] {
		"m_Key", 
		"skeletonName", 
		"animBankName",
		"skeletonPatchName",
		"m_Anim_DefaultLoop_Key",
		"m_DialogSet"}; }

	public override string[] ComponentPlayerSaveMembers() { return new string[] {
		"m_Save_Position", 
		"m_Save_Rotation", 
		"ma_AnimPlayer"}; }

	public override System.Collections.Generic.List<string> GetDependencies()
	{
		System.Collections.Generic.List<string> deps = new System.Collections.Generic.List<string>();
		// Empty names are left out, so only assets that are set up are requested.
		if (skeletonName != string.Empty)
		{
			deps.Add(skeletonName);
		}
		if (animBankName != string.Empty)
		{
			deps.Add(animBankName);
		}
		if (skeletonPatchName != string.Empty)
		{
			deps.Add(skeletonPatchName);
		}
		
		return deps;
	}
	
	public override void BeforeSave(SaveType saveType)
	{
		if (saveType == SaveType.Player)
		{
			m_Save_Position = transform.position;
			m_Save_Rotation = transform.rotation;
		}
	}
	
	public override void AfterLoading(SaveType saveType)
	{
		// The placeholder patch name is cleared before path conversion, so Reload skips loading a
		// patch.
		if (skeletonPatchName == "unnamedSkeletonPatch")
		{
			skeletonPatchName = string.Empty;
		}
		
		skeletonName = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Skeleton, skeletonName);
		animBankName = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonAnimBank, animBankName);
		skeletonPatchName = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonPatch, skeletonPatchName);
		
		if (saveType == SaveType.Common)
		{
			// Common loads rebuild the assets and the data-tree entry, while player loads only
			// restore the pose.
			Reload();
		}
		else if (saveType == SaveType.Player)
		{
			transform.position = m_Save_Position;
			transform.rotation = m_Save_Rotation;
		}
	}

	// Client methods.
	public void Setup(string _skeletonName, string _animBankName, string _skeletonPatchName, string _key, string _defaultAnimKey)
	{
		skeletonName = _skeletonName;
		animBankName = _animBankName;
		skeletonPatchName = _skeletonPatchName;
		SetKey(_key);
		m_Anim_DefaultLoop_Key = _defaultAnimKey;
		Reload();
	}

	// Update
	public override void Update()
	{
		base.Update();
		
		TalkableUpdate();

		if (m_Dbg_EquipSponge == true && m_Dbg_SpongeEquipped == false)
		{
			DbgEquipSponge();
			m_Dbg_EquipSponge = false;
			m_Dbg_SpongeEquipped = true;
		}
	}

	public void DbgEquipSponge()
	{
		LevelObject lo = LevelObject.Factory_CreateLO("DBG Heron's wild sponge", null, false);
		MapRenderer mr = MapRenderer.Factory_FromMap(lo, "UPDG:Map:Sponge", false, false);
		// The sponge goes on hand bone 0 and the bottle on hand bone 1, each with a fixed local
		// offset and Euler rotation.
		equip(lo.gameObject, new BoneId(BoneRole.Hand, 0), new Vector3(0.1f, -0.16f, 0.135f), new Vector3(2, 280, 270));

		LevelObject lo2 = LevelObject.Factory_CreateLO("DBG  Heron's awesome sauce", null, false);
		MapRenderer mr2 = MapRenderer.Factory_FromMap(lo2, "UPDG:Map:MassageOilBottle", false, false);
		equip(lo2.gameObject, new BoneId(BoneRole.Hand, 1), new Vector3(0.19f ,-0.15f, 0.13f), new Vector3(270,90, 0));
	}

	public void TalkableUpdate()
	{
		if (m_DialogSet != null)
		{
			int dialogSetCount = m_DialogSet.GetItemCount();
			// Only characters that have dialog items offer themselves as talk targets.
			if (dialogSetCount > 0)
			{
				GameMode_PigKilla gameModePK = (GameMode_PigKilla)Game.getInstance().getMode(typeof(GameMode_PigKilla));
				if (gameModePK)
				{
					InteractionPlayer player = gameModePK.GetInteractionPlayer();
					if (player)
					{
						// looking at stuff
						Vector3 playerPos = player.getPosition();
						Vector3 playerSight = player.getSight();
						
						Vector3 myPos = transform.position;
						Vector3 mySightFwd = transform.forward;
						
						// distance to me
						float distToMe = Vector3.Distance(playerPos, myPos);

						// dist of player to my plane cast on my normal
						float distToPlaneCastOnNormal = Utils.GetSignedDistanceToPlane(myPos, -mySightFwd, playerPos);
					
						// talk logic
						float talkableDistance = 4.0f;
						// This is the distance handed to the player: 4 minus the plane distance,
						// so a plane distance of 1 gives 3.
						float playerCharacterDistance = talkableDistance - distToPlaneCastOnNormal;
						// Three tests must pass: a plane distance over 0.25, a straight-line
						// distance under 4, and a dot product below -0.5 between the player's
						// sight and the character's forward, meaning they point more than 120
						// degrees apart.
						if (distToPlaneCastOnNormal > 0.25f && distToMe < talkableDistance && Vector3.Dot(playerSight, mySightFwd) < -0.5f)
						{	
							// tell gameplay cutscene we can be talked to
							player.SetCharacterToTalkTo(this, playerCharacterDistance);
						}
					}
				}
			}
		}
	}

	// Reload everything, so that a character object can be created in the Editor only
	// using its default constructor.
	public void Reload()
	{
		// Loads the patch, then the skeleton, then the animation bank, skipping each one whose
		// name is empty; the placeholder patch name is skipped here too, for callers such as
		// Setup.
		if (skeletonPatchName != string.Empty)
		{
			if (skeletonPatchName != "unnamedSkeletonPatch")
			{
				loadSkeletonPatch (skeletonPatchName);
			}
			
		}
		
		if (skeletonName != string.Empty)
		{
			loadSkeleton (skeletonName);
		}
		
		if (animBankName != string.Empty)
		{
			loadAnimBank (animBankName);
		}

		// After the default loop starts, Reload ends with SetKey(m_Key), which clears and then
		// restores the entry under the same key.
		if (m_Anim_DefaultLoop_Key != string.Empty)
		{
			// Data.
			DataTree dataTree = Game.getDataTree();
			m_Anim_DefaultLoop = dataTree.getAnim(m_Anim_DefaultLoop_Key);

			if (m_Anim_DefaultLoop != null)
			{
				AnimPlay(m_Anim_DefaultLoop, AnimFlag.Loop);
			}
		}

		// Setup character in datatree if required.
		SetKey(m_Key);
	}

	// Talk by running actions contained in the dialogSet member.
	public void Talk()
	{
		if (m_DialogSet != null)
		{
			// Evaluated first so that the count and index 0 below reflect the current state.
			m_DialogSet.EvaluateAvailableItems();
			
			int avilableItemCount = m_DialogSet.AvailableItemCountGet();
			if (avilableItemCount > 0)
			{
				DialogItem dialogItem = m_DialogSet.AvailableItemGet(0);
				if (dialogItem != null)
				{
					dialogItem.Play(this);
				}
			}		
		}
	}
	
	public void DeleteFromDataTree()
	{
		DataTree dataTree = Game.getDataTree();
		// Looks up with false where AddToDataTree passes true, then only clears the node's data
		// and leaves the node in place.
		TreeNode node = dataTree.getNodeAtPath(m_Key, false);
		if (node != null)
		{
			node.setData((Character)null);
		}
	}
	
	public void AddToDataTree()
	{
		DataTree dataTree = Game.getDataTree();
		TreeNode node = dataTree.getNodeAtPath(m_Key, true);
		if (node != null)
		{
			node.setData(this);
		}
	}
	
	public void SetKey(string key)
	{
		// Clears the old key's entry first so that node no longer refers to this character; null
		// or empty keys are never registered.
		if ((m_Key != null) && (m_Key != string.Empty))
		{
			DeleteFromDataTree();
		}
		
		m_Key = key;
		
		if ((m_Key != null) && (m_Key != string.Empty))
		{
			AddToDataTree();
		}
	}
}
