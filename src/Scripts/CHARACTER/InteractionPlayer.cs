/*
 * Tracks what the player can interact with and drives the matching prompts. Each fixed update
 * clears the interact flag and pickup list, then probes the floor for walk-on triggers; trigger
 * checks and SetCharacterToTalkTo supply candidates during the frame. InteractionPlayerUpdate
 * spends pending action input on the talk target and latches the talk prompt, and
 * InteractionPlayerOnGUI draws the prompts and the pickup message from that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionPlayer : Player
{
	public const float c_PickUpDisplayTime = 2f;

	/// <summary>
	/// Reset every fixed update and set again by each OnAction check, so the interact prompt lasts
	/// only while checks keep arriving.
	/// </summary>
	private bool mb_ActionTriggerAvailable;

	private bool mb_ActionInput;

	private bool m_CharacterToTalkTo_GUIFlag;

	private Character m_CharacterToTalkTo;

	private float m_CharacterPriority;

	private bool m_EnemyAvailable;

	public float m_PickUpGUITimer;

	public GUIStyle hudGUIStyle = new GUIStyle();

	public List<PickUp> ma_PickUp = new List<PickUp>();

	public string m_LastPickUpLocalizedName = string.Empty;

	public void CleanFixedUpdateVar()
	{
		mb_ActionTriggerAvailable = false;
		ma_PickUp.Clear();
	}

	public void InteractionPlayerFixedUpdate()
	{
		CleanFixedUpdateVar();
		WalkOnTriggerUpdate();
	}

	/// <summary>
	/// A later candidate replaces the held one only with a strictly higher priority: offers at 1,
	/// 3, 3 keep the first one at 3. The choice is dropped each Update, so callers must offer again
	/// every frame.
	/// </summary>
	public void SetCharacterToTalkTo(Character character, float priority)
	{
		bool takeCharacter = true;
		if (m_CharacterToTalkTo)
		{
			takeCharacter = false;
			if (priority > m_CharacterPriority)
			{
				takeCharacter = true;
			}
		}
		if (takeCharacter)
		{
			m_CharacterToTalkTo = character;
			m_CharacterPriority = priority;
		}
	}

	public void InteractionPlayerUpdate()
	{
		if (m_CharacterToTalkTo && mb_ActionInput)
		{
			m_CharacterToTalkTo.Talk();
			mb_ActionInput = false;
		}
		// Latch the prompt for OnGUI and empty the slot for the next frame's selection.
		if (m_CharacterToTalkTo)
		{
			m_CharacterToTalkTo_GUIFlag = true;
			m_CharacterToTalkTo = null;
		}
		else
		{
			m_CharacterToTalkTo_GUIFlag = false;
		}
		if (m_PickUpGUITimer > 0f)
		{
			m_PickUpGUITimer -= Time.deltaTime;
		}
	}

	public void SetEnemyAvailable(bool available)
	{
		m_EnemyAvailable = available;
	}

	public void InteractionPlayerOnGUI()
	{
		Color textColor = Color.white;
		if (m_EnemyAvailable)
		{
			textColor = hudGUIStyle.normal.textColor;
			hudGUIStyle.normal.textColor = Color.red;
		}
		if (m_EnemyAvailable)
		{
			hudGUIStyle.normal.textColor = textColor;
		}
		if (m_CharacterToTalkTo_GUIFlag)
		{
			string text = Game.getDataTree().getText("TEXT.GAMESYSTEM.ActionToTalk");
			Game.GUI_GameInfoDisplay(text);
		}
		else if (mb_ActionTriggerAvailable)
		{
			string text = Game.getDataTree().getText("TEXT.GAMESYSTEM.ActionToInteract");
			Game.GUI_GameInfoDisplay(text);
		}
		if (m_PickUpGUITimer > 0f)
		{
			string text = Game.getDataTree().getText("TEXT.GAMESYSTEM.PickUp");
			text += m_LastPickUpLocalizedName;
			Game.GUI_GameInfoDisplay(text);
		}
	}

	public void InteractionPlayerSetActionInput(bool actionInput)
	{
		mb_ActionInput = actionInput;
	}

	/// <summary>
	/// Returns false while physics triggers are disabled. Otherwise it passes when there is no
	/// condition, or for OnAction only when action input is pending, and it shows the interact
	/// prompt either way.
	/// </summary>
	public bool Trigger_ValidateCondition(ColliderTrigger colliderTrigger, ColliderTriggerEvent colTriggerEvent, Stimulus stimulus)
	{
		if (!Game.ArePhysicsTriggerEnabled())
		{
			return false;
		}
		ColliderTriggerCondition validationCondition = colliderTrigger.GetValidationCondition();
		bool result = false;
		if (validationCondition == ColliderTriggerCondition.None)
		{
			result = true;
		}
		else if (validationCondition == ColliderTriggerCondition.OnAction && colliderTrigger.HasValidAction(stimulus))
		{
			result = mb_ActionInput;
			mb_ActionTriggerAvailable = true;
			// Consume the press here and in InputManager, so GetActionButtonDown also reports
			// false for the rest of this frame.
			if (mb_ActionInput)
			{
				InputManager.ConsumeActionButtonDown();
				mb_ActionInput = false;
			}
		}
		return result;
	}

	public void WalkOnTriggerUpdate()
	{
		Vector3 origin = getPosition();
		Vector3 down = -Vector3.up;
		float rayLength = 0.025f;
		// Start half the 0.025 length above the position, so the ray spans 0.0125 above to 0.0125
		// below it.
		origin -= down * (rayLength / 2f);
		Debug.DrawRay(origin, down * rayLength, Color.red);
		RaycastHit hitInfo;
		if (Physics.Raycast(origin, down, out hitInfo, rayLength, WalkOnTrigger.c_LayerMask))
		{
			WalkOnTrigger walkOnTrigger = hitInfo.collider.gameObject.GetComponent<WalkOnTrigger>();
			if (walkOnTrigger != null)
			{
				walkOnTrigger.AckPlayer(this, hitInfo);
			}
			else
			{
				Debug.LogWarning("Found object " + hitInfo.collider.gameObject + " in layer WalkOnTrigger, but without the component");
			}
		}
	}

	/// <summary>
	/// Adds count to the total stored under the pickup key, e.g. 3 plus 2 gives 5, then calls
	/// OnPickUp.
	/// </summary>
	public bool PickUp(string item, int variant, int count)
	{
		if (!Game.ArePhysicsTriggerEnabled())
		{
			return false;
		}
		string pickupKey = Item.GetPickupKey(item, variant);
		DataTree dataTree = Game.getDataTree();
		TreeNode nodeAtPath = dataTree.getNodeAtPath(pickupKey, true);
		int intData = nodeAtPath.getIntData();
		nodeAtPath.setData(intData + count);
		OnPickUp(item, variant, count);
		return true;
	}

	public static bool StringIsNullOrWhiteSpace(string value)
	{
		return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
	}

	public void DisplayPickupEvent(string item, int variant, int count)
	{
		DataTree dataTree = Game.getDataTree();
		string text = dataTree.getText(Item.GetPickupTextKey(item, variant));
		// Blank text falls back to the item name, plus the variant when it is nonzero, e.g. key
		// and 3 give key.3.
		if (StringIsNullOrWhiteSpace(text))
		{
			text = item;
			if (variant != 0)
			{
				text = text + "." + variant;
			}
		}
		m_LastPickUpLocalizedName = text;
		m_PickUpGUITimer = 2f;
	}

	public virtual void OnPickUp(string item, int variant, int count)
	{
		DisplayPickupEvent(item, variant, count);
	}
}
