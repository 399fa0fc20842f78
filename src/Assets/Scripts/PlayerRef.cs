/*
 * Links a game object to its InteractionPlayer and forwards CharacterController collision
 * callbacks to an optional helper.
 */
using UnityEngine;

public class PlayerRef : MonoBehaviour
{
	public InteractionPlayer m_Player;
	public CharacterControllerHelper m_CtrlHelper;
	public bool m_IsMainPlayerRef;
	
	public PlayerRef()
	{
	}

	// Use this for initialization
	public void Start ()
	{
	
	}
	
	// Update is called once per frame
	public void Update ()
	{	
	}
	
	public void SetPlayer(InteractionPlayer player, bool isMainPlayerRef)
	{
		m_Player = player;
		m_IsMainPlayerRef = isMainPlayerRef;
	}
	
	public InteractionPlayer GetPlayer()
	{
		return m_Player;
	}
	
	public bool IsMainPlayerRef()
	{
		return m_IsMainPlayerRef;
	}
	
	public void SetCharacterControllerHelper(CharacterControllerHelper ctrlHelper)
	{
		m_CtrlHelper = ctrlHelper;
	}
	
	/// <summary>
	/// Collisions are ignored until SetCharacterControllerHelper supplies a helper.
	/// </summary>
	public void OnControllerColliderHit(ControllerColliderHit hit)
    {
		if ( m_CtrlHelper != null )
		{
			m_CtrlHelper.OnControllerColliderHitCallback(hit);
		}
    }
}
