using System.Collections.Generic;
using UnityEngine;

// Object which has a sheet of data associated with it.
[AddComponentMenu("Manifest/Level Object")]
public class LevelObject : TaggedBehaviour
{
	// Normally false, this means this object is "owned" by the Engine. SystemObjects are not saved or loaded by the manifest engine serialization system.
	public bool mb_IsSystemObject;
	
	// ID number given to this LO when it is serialized
	public int                mi_ID = -1;

	// Defines whether we should use this object's InitPose to set its position when loading, instead of using its transform.
	public bool mb_hasInitPose;

	// We save the object's initial pose but not necessarily the pose of its children. We can force it with this bool.
	public bool m_ForceSaveChildrenInitPos;
	
	// The initial pose of this object.
	public MoverPose          m_initPose   = new MoverPose();

	// Toggles whether this object will be outlined in the editor.
	public bool               mb_ShowEditorVisual;
	
	private bool              mb_PreviousShowValue; // To track changes in mb_ShowEditorVisual
    private MapRenderer       mr_Visual;
    public float              mf_EditorVisualScale = 0.25f;

	// The absolute position/rotation of the object.
	public Vector3            mv_Position;
	public Quaternion         mq_Rotation;

	// The name of the object.
	public string             ms_Name;
	
	// The layer assigned to this object.
	public int                m_Layer;
	
	#region Serialization methods and assisting functions.
	public override void BeforeSave(SaveType saveType)
	{
		// Save position and rotation in world coordinates.
		mv_Position = transform.position;
		mq_Rotation = transform.rotation;
		
		if (saveType == SaveType.Data)
		{
			ms_Name     = name;
			m_Layer     = gameObject.layer;
		}
	}
	
	public override void AfterLoading(SaveType saveType)
	{
			Transform parent = transform.parent;
			transform.parent = null;
			
			List<Transform> children = new List<Transform>();
			foreach (Transform child in transform)
			{
				children.Add(child);
			}
			
			transform.DetachChildren();
		
		if (saveType == SaveType.Data)
		{
			name           = ms_Name;
			if (mb_hasInitPose == true)
			{
				m_initPose.loadAbsolutePose(this.transform);
			}
			else
			{
				transform.position     = mv_Position;
				transform.rotation     = mq_Rotation;
			}
			gameObject.layer = m_Layer;
		}
		else
		{
			transform.position     = mv_Position;
			transform.rotation     = mq_Rotation;
		}
		
		transform.parent = parent;
		foreach(Transform t in children)
		{
			t.parent = transform;
		}
	}

	// Creates a new LevelObject in game. Incomplete: Parenting, adding to tag engine...
	public static LevelObject Factory_CreateLO(string gaoName, GameObject optionalParent = null, bool saveEnabled = true)
	{
		GameObject newGao = new GameObject(gaoName);
		if (optionalParent != null)
		{
			newGao.transform.position = optionalParent.transform.position;
			newGao.transform.rotation = optionalParent.transform.rotation;
			newGao.transform.parent   = optionalParent.transform;
		}
		LevelObject newLo = newGao.AddComponent<LevelObject>();
		newLo.SetSaveEnabled(saveEnabled);
		
		return newLo;
	}

	// Used by serialization systems to know which variables to save/load.
	public override string [] DataSaveMembers()
	{
		string [] dataSaveMembers = null;
		if (
			(mb_IsSystemObject == false)
			 && (mb_SaveEnabled == true)
			 )
		{
			dataSaveMembers = new string []
			{
				"m_ParentTag",
				"m_ParentPrefab",
				"m_TagInPrefab",
				"mb_hasInitPose",
				"m_initPose",
				"mv_Position",
				"mq_Rotation",
				"ms_Name",
				"m_Layer",
				
			};
		}
		
		return dataSaveMembers;
	}

	// Won't be used for Levels.
	public override string [] PlayerSaveMembers()
	{
		string [] playerSaveMembers = null;
		if (
			(mb_IsSystemObject == false)
			 && (mb_SaveEnabled == true)
			 && (mb_hasInitPose == true)
			 )
		{
			playerSaveMembers = new string []
			{
				"mv_Position",
				"mq_Rotation",
			};
			
		}
		return playerSaveMembers;
	}

	public void setIsSystemObject(bool b_IsSystemObject)
	{
		mb_IsSystemObject = b_IsSystemObject;
	}
	
	public bool getIsSystemObject()
	{
		return mb_IsSystemObject;
	}
	
	// Sets this object's identification number
	public void setID(int _ID)
	{
		mi_ID = _ID;
	}

	public int getID()
	{
		return mi_ID;
	}
	
	// Sets the init pose to the object's transform.
	public void setupInitPose()
	{
		if (!mb_hasInitPose)
		{
			mb_hasInitPose = true;
			m_initPose.saveAbsolutePose(this.transform);
		}
	}

	// Creates the editor visual (an outline of the object).
	public void createEditorVisual()
	{
	}

	// Shows or hides the object's outline (disables its renderer). Outline must be created with createEditorVisual();
	public void showEditorVisual(bool _show)
	{
        if (!mb_IsSystemObject)
		{
			if (mr_Visual == null)
			{
				createEditorVisual();
			}
			if (mr_Visual)
			{
				mr_Visual.gameObject.renderer.enabled = _show;
			}
		}
    }
	#endregion Serialization methods and assisting functions

	// Keeps the init pose in sync with the transform and applies editor visual changes.
	public void Update()
	{
		if (mb_hasInitPose)
		{
			m_initPose.UpdateAsAbsolute(this.transform);
		}

		if (mb_PreviousShowValue != mb_ShowEditorVisual)
		{
			showEditorVisual(mb_ShowEditorVisual);
			mb_PreviousShowValue = mb_ShowEditorVisual;
		}
		
		if (mb_ShowEditorVisual && mr_Visual)
		{
			mr_Visual.gameObject.transform.localScale = new Vector3 (mf_EditorVisualScale, mf_EditorVisualScale, mf_EditorVisualScale);
		}
		
		if (m_ForceSaveChildrenInitPos)
		{
			SaveChildrenInitPos();
			m_ForceSaveChildrenInitPos = false;
		}
	}

	// All Manifests include some element of graphic design. This function helps spot potential collision errors if any element of the scene is representing levelobjects that can't collide with each other. But generally shouldn't be required in release...
	public void destroyMRCollidersInChildren()
	{
		MapRenderer [] MRs = GetComponentsInChildren<MapRenderer>();
		foreach (MapRenderer mr in MRs)
		{
			mr.destroyCollider();
		}
	}

	public void SaveChildrenInitPos()
	{
		SaveChildrenInitPos(gameObject);
	}

	public static void SaveChildrenInitPos(GameObject gao)
	{
		LevelObject lo = gao.GetComponent<LevelObject>();
		if (
			lo
			&& lo.hasInitPose()
		)
		{
			lo.saveInitPose();
		}
		foreach (Transform child in gao.transform)
		{
			SaveChildrenInitPos(child.gameObject);
		}
	}

	public bool hasInitPose()
	{
		return mb_hasInitPose;
	}
	
	public void saveInitPose()
	{
		if (mb_hasInitPose)
		{
			m_initPose.saveAbsolutePose(transform);
		}
	}
}
