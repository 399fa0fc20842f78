/*
 * Moves a PigKillaModePlayer's state in and out of save data: BeforeSave copies its position and
 * look angles into the public fields, and AfterLoading puts them back.
 */
using UnityEngine;

public class PigKillaPlayerContent : ManifestSerializable
{
	private PigKillaModePlayer m_Player;

	public Vector3 m_Save_Position;

	public float m_Look_RotationX;

	public float m_Look_RotationY;

	public bool mb_MassageAccessoriesEquipped;

	public float m_PlayTime;

	public PigKillaPlayerContent()
	{
	}

	public PigKillaPlayerContent(PigKillaModePlayer player)
	{
		m_Player = player;
	}

	public void ResetCurrentGameData()
	{
		mb_MassageAccessoriesEquipped = false;
		m_PlayTime = 0f;
	}

	/// <summary>
	/// Needs m_Player, which only the one-argument constructor sets.
	/// </summary>
	public override void BeforeSave(SaveType saveType)
	{
		m_Save_Position = m_Player.getPosition();
		m_Look_RotationX = m_Player.GetLookRotationX();
		m_Look_RotationY = m_Player.GetLookRotationY();
	}

	/// <summary>
	/// Triggers are blocked before the teleport. The position is lifted 0.1, and massage
	/// accessories are toggled only when they differ from the saved flag.
	/// </summary>
	public override void AfterLoading(SaveType saveType)
	{
		Game.BlockPhysicsTrigger(2);
		Vector3 liftOffset = Vector3.up * 0.1f;
		m_Player.teleport(m_Save_Position + liftOffset, m_Look_RotationX, m_Look_RotationY);
		if (mb_MassageAccessoriesEquipped != m_Player.HasEquippedMassageAccessories())
		{
			m_Player.EquipMassageAccessories(mb_MassageAccessoriesEquipped);
		}
	}

	/// <summary>
	/// These strings must match the field names exactly.
	/// </summary>
	public override string[] PlayerSaveMembers_OnNewObject()
	{
		return new string[5] { "m_Save_Position", "m_Look_RotationX", "m_Look_RotationY", "mb_MassageAccessoriesEquipped", "m_PlayTime" };
	}
}
