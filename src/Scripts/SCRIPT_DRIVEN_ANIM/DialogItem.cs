/*
 * A dialog entry that plays either a text key, looking at the speaker's head, or a cutscene
 * through the game's DialogPlayer. It is gated by a play-once flag and a rule.
 */
using UnityEngine;

public class DialogItem : ManifestSerializable
{
	public DialogItemType m_ItemType;

	public string m_Key = "DIALOG.Test";

	public Cutscene m_Cutscene;

	public bool m_PlayOnlyOnce;

	private int m_PlayCount;

	public DialogItemRule m_Rule;

	[System.NonSerialized]
	public bool gui_FlaggedForDeletion;

	public DialogItem()
	{
		m_Rule = new DialogItemRule();
	}

	public override string[] DataSaveMembers()
	{
		return new string[4] { "m_ItemType", "m_Key", "m_Cutscene", "m_Rule" };
	}

	/// <summary>
	/// False once played when m_PlayOnlyOnce is set, and false when there is no rule; otherwise the
	/// rule decides.
	/// </summary>
	public bool IsAvailable()
	{
		bool result = false;
		if (m_PlayOnlyOnce && m_PlayCount > 0)
		{
			result = false;
		}
		else if (m_Rule != null)
		{
			result = m_Rule.Test();
		}
		return result;
	}

	public void Play(Character character)
	{
		DialogPlayer dialogPlayer = Game.getInstance().getDialogPlayer();
		if (!dialogPlayer)
		{
			return;
		}
		// The count rises only when a dialog player exists and before the type switch, so any item
		// type counts as played.
		m_PlayCount++;
		switch (m_ItemType)
		{
		case DialogItemType.DialogKey:
		{
			GameObject lookAtTarget = null;
			if (character)
			{
				lookAtTarget = character.getGameObjectByBoneId(new BoneId(BoneRole.Head));
			}
			dialogPlayer.play(m_Key, lookAtTarget);
			break;
		}
		case DialogItemType.Cutscene:
			dialogPlayer.play(m_Cutscene);
			break;
		}
	}
}
