/*
 * Plays dialogs, timed cutscene event chains and one-off event actions, and draws the dialog box
 * with IMGUI. A Dialog is walked node by node: setCurrentNode resets the page reveal, loads page
 * and choice counts and switches the current CutsceneNode by the node's sub key. Update advances
 * the reveal timer and handles clicks, while OnGUI draws the revealed text and choice buttons.
 * Cutscene events form chains that eventChainPlayback replays from their head each frame with a
 * node-relative timer, and switching or clearing the current node first flushes the old one with a
 * very large timer.
 */
using UnityEngine;
using System.Collections;

public class DialogPlayer :  MonoBehaviour
{
	/// <summary>
	/// The current Cutscene supplies rule branches, per-node cutscene events and an end node; null
	/// means a plain dialog started by key.
	/// </summary>
	private Cutscene				mCurCutscene=null;
	private Dialog					mCurDialog=null;
	private DialogNode				mCurDialogNode=null;
	/// <summary>
	/// Set only while a time-blocking event action waits for a click; while set, Update ignores
	/// dialog input and CutsceneIsPlaying returns false.
	/// </summary>
	private EventAction				mCurEventAction = null;
	private CutsceneNode			mCurCutsceneNode = null;
	
	/// <summary>
	/// Index into the current node's text pages, reset to 0 on every node change.
	/// </summary>
	private int					    mCurTextPage=0;
	private int						mCurTextPageCount=0;
	private int						mCurPlayerChoiceCount=0;
	
	/// <summary>
	/// Time.time when the current page was set; the reveal in Update measures elapsed time from
	/// here.
	/// </summary>
	private float					mPageSetTime = 0.0f;
	/// <summary>
	/// Time.time when the current cutscene node was set; node timers are Time.time minus this.
	/// </summary>
	private float					mCutsceneNodeStartTime = -1.0f;
	
	/// <summary>
	/// Reveal speed shared by every instance; a 70-character page is fully shown after 0.5 s.
	/// </summary>
	private static float			mCharDisplayPerSecond = 140.0f;
	
	/// <summary>
	/// Fraction of the current page revealed, kept in 0..1; choices are drawn and clicks advance
	/// only once it reaches 1.
	/// </summary>
	private float					mPageDisplayRatio = 0;
	
	public GUIStyle					speakerGuiStyle;
	public Color					playerSpeakerColor;
	public Color					otherSpeakerColor;
	public GUIStyle					textGuiStyle;
	public GUIStyle					playerChoiceGUIStyle;

	public Texture					dialogBoxTexture;
	
	private GameObject				mLookAtTarget = null;
	/// <summary>
	/// Target position captured once at play time, so UpdateLookAt turns toward where the target
	/// was then, not where it moves later.
	/// </summary>
	private Vector3					mLookAtTargetPosOnPlay = Vector3.zero;

	public Spectacular				m_Spectacular = null;
	
	/// <summary>
	/// Compared with each node's speaker key, not its translated text, to pick the speaker colour.
	/// </summary>
	public string 					mPlayerSpeakerKey = "TEXT.NAME.Heron";

	private GameMode				m_PigKillaGameMode = null;
	private Player					m_PigKillaPlayer = null;
	
	public void Awake()
	{
		// Awake runs before any play call, so the Spectacular and the cached player exist before
		// Update and OnGUI use them.
		m_Spectacular = new Spectacular();
		
		m_PigKillaGameMode = Game.getInstance().getMode( typeof(GameMode_PigKilla) );
		m_PigKillaPlayer = m_PigKillaGameMode.GetPlayer();
	}
	
	public Spectacular GetSpectacular() { return m_Spectacular; }

	public void play(EventAction eventAction)
	{		
		// Blocking actions stay on screen until a click in Update ends them; other actions run all
		// their events at once.
		bool hasTimeBlockingEvent = eventAction.HasTimeBlockingEvent();
		
		if( hasTimeBlockingEvent == true )
		{
			mCurEventAction = eventAction;			
			OnCutsceneStart(false);
			// The node timer then runs from now, so its chains play over time in Update.
			SetCurrentCutsceneNode(eventAction.GetCutsceneNode());
		}
		else
		{
			CutsceneNode cutsceneNode = eventAction.GetCutsceneNode();
		
			if( cutsceneNode != null )
			{
				InitializeCutsceneNodeForPlayback(cutsceneNode);
				// A timer of 10000 s reaches every event of any chain shorter than that, so timed
				// events run to their end pose and terminate in one call.
				UpdateCutsceneNodePlayback(cutsceneNode, 10000.0f);
			}
			else
			{
				Debug.LogWarning("Trying to play an eventAction that has no cutscene node !!!");
			}
		}
	}
	
	public void play(Cutscene cutscene)
	{
		mCurCutscene = cutscene;
		
		string key = mCurCutscene.GetDialogKey();
		
		playStart(key);
	}

	/// <summary>
	/// Starts a dialog with no Cutscene, which makes it first person and lets UpdateLookAt turn the
	/// camera toward the target.
	/// </summary>
	public void play(string dialogKey, GameObject lookAtTarget)
	{
		mCurCutscene = null;
		
		// Called before the target is stored; with mCurCutscene null, setCurrentNode switches no
		// cutscene node.
		playStart(dialogKey);
		
		mLookAtTarget = lookAtTarget;
		
		if( mLookAtTarget != null )
		{
			mLookAtTargetPosOnPlay = mLookAtTarget.transform.position;
		}
	}

	public void playStart(string dialogKey)
	{
		DataTree dataTree = Game.getDataTree();
		
		if(dataTree!=null)
		{
			Dialog dialog = dataTree.getDialog(dialogKey);
			
			if( dialog!=null )
			{
				// Only dialogs with no Cutscene count as first person; OnCutsceneStart sets a 60
				// degree FOV for all others.
				bool firstPersonCutscene = ( mCurCutscene == null );
				OnCutsceneStart(firstPersonCutscene);
				
				mCurDialog = dialog;
				setCurrentNode(dialog.getFirstNode());
			}
			else
			{
				// On a missing key nothing changes; with a null data tree the call returns
				// silently.
				Debug.LogError("[DialogPlayer] Failed at playing dialog with key {"+dialogKey+"}");
			}
		}
	}
	
	public void setCurrentPage(int page)
	{
		mCurTextPage = page;		
		// Restarts the reveal: the next Update computes the ratio from this time.
		mPageSetTime = Time.time;
		mPageDisplayRatio = 0;
	}
	
	public void setCurrentNode(DialogNode dialogNode)
	{
		mCurDialogNode = dialogNode;
		// Reset before the counts are read, so a new node always begins on page 0 with nothing
		// revealed.
		setCurrentPage(0);
		
		if(mCurDialogNode != null)
		{
			mCurTextPageCount = dialogNode.getTextCount();
			mCurPlayerChoiceCount = dialogNode.getPlayerChoiceCount();
			
			// Switches the cutscene node to the one for this node's sub key, flushing the previous
			// node's events first.
			playCutsceneEvents(mCurDialogNode.getSubKey());
		}
		else
		{
			// A null node ends playback; the camera reset flag is true only for look-at dialogs
			// with no Cutscene.
			bool ackCameraReset = false;

			if( mCurCutscene )
			{
				CutsceneNode endNode = mCurCutscene.GetEndNode();
				
				if( endNode != null )
				{
					// The end node is set, but OnCutsceneEnd below clears the node again, which
					// flushes the end node's events at once with a 1000000 s timer.
					SetCurrentCutsceneNode(endNode);
				}				
			}
			else if( mLookAtTarget )
			{
				ackCameraReset = true;
			}
			
			mCurDialog = null;
			mCurCutscene = null;
			
			OnCutsceneEnd(ackCameraReset);
		}
	}
	
	public DialogNode GetNextNode_EvaluateRules()
	{
		DialogNode result = null;
		
		if( mCurCutscene )
		{
			// The Cutscene evaluates its rules to choose the child of the current node; null ends
			// the dialog.
			result = mCurCutscene.getChildByRuleEvaluation(mCurDialogNode);
		}
		else
		{
			Debug.LogError("DialogPlayer ERROR : Playing a dialog with branches without a cutscenes (and therefore without rules). Rage quitting or something.");
		}
		
		return result;
	}
	
	public DialogNode GetNextNode() {

		DialogNode result = null;

		if (mCurDialog != null && mCurDialogNode != null)
		{
			ChildSelectionType childSelectionType = mCurDialogNode.getChildSelectionType();
			
			// Node-key children are looked up in the dialog; rule branches go to the cutscene; any
			// other selection type leaves the result null.
			switch(childSelectionType)
			{
				case ChildSelectionType.NodeSubKey:
				{
					result = mCurDialog.getNode(mCurDialogNode.getChild());
				}
				break;
			
				case ChildSelectionType.RuleBranch:
				{
					result = GetNextNode_EvaluateRules();
				}
				break;
			}
		}
		
		return result;
	}

	public void EventActionUpdate()
	{
	}
	
	public void UpdateLookAt()
	{
		if( mLookAtTarget )
		{
			GameObject camera = getPlayerCamera();
			
			if( camera )
			{
				// Turns at most 75 degrees per second, so a 90 degree turn takes 1.2 s of frames.
				camera.transform.rotation = Quaternion.RotateTowards( camera.transform.rotation, Quaternion.LookRotation( mLookAtTargetPosOnPlay - camera.transform.position ), 75.0f*Time.deltaTime );
			}
		}
	}
	
	public bool CutsceneIsPlaying()
	{
		// True only for dialog playback, not for a waiting event action.
		return (mCurEventAction == null && mCurDialog!=null);
	}
	
	public void SkipCutscene()
	{
		if( mCurEventAction == null && mCurDialog!=null )
		{
			bool loop = true;
			// Steps through nodes until the dialog ends (null node) or a player-choice node is
			// reached, which the player must still answer.
			while( loop )
			{
				loop = false;
				if( mCurDialogNode.getChildSelectionType() != ChildSelectionType.PlayerChoice )
				{
					DialogNode node = GetNextNode();
					
					// Each step also switches cutscene node, so every skipped node's events are
					// flushed to their end.
					setCurrentNode(node);
					
					if( node != null )
					{
						loop = true;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		// While a menu is open nothing advances, but Time.time keeps running, so menu time is
		// still counted in page and node timers.
		if( Game.getInstance().MenuIsActive() == false )
		{
			m_Spectacular.Update();
			
			// Event chains advance before input is read, so a click this frame ends the action
			// after its events were updated.
			updateCurrentCutsceneNodePlayback();
		
			if( mCurEventAction != null )
			{	
				bool mouseDown = InputManager.GetActionButtonDown();
				
				if(mouseDown)
				{		
					if( mouseDown )
					{	
						InputManager.ConsumeActionButtonDown();
					}
					
					mCurEventAction = null;
					// Ending clears the cutscene node, which flushes its remaining events before
					// the player leaves the cutscene.
					OnCutsceneEnd(false);
				}
			}
			else if( mCurDialog !=null )
			{
				if(mCurDialogNode==null)
				{
					Debug.LogError("DialogPlayer has lost track of what it was saying");
				}
				
				if( !mCurCutscene && mLookAtTarget )
				{
					UpdateLookAt();
				}
					
				if( mPageDisplayRatio<1.0f && hasTextPageToDisplay() )
				{				
					DataTree dataTree = Game.getDataTree();
					
					string textKey = mCurDialogNode.getTextKey( mCurTextPage );
					string guiText = dataTree.getText(textKey);
					int charCount = guiText.Length;
					// Example: 0.25 s after the page was set, 140 × 0.25 = 35 characters; on a
					// 70-character page the ratio becomes 0.5.
					float charDisplayCount = mCharDisplayPerSecond*(Time.time-mPageSetTime);
					
					if( charCount <= 0 )
					{
						// An empty page counts as fully shown, which also avoids dividing by zero.
						mPageDisplayRatio = 1.0f;
					}
					else
					{
						mPageDisplayRatio = charDisplayCount/charCount;
						
						if( mPageDisplayRatio>1.0f )
						{
							mPageDisplayRatio = 1.0f;
						}
					}
				}
				
				bool mouseDown = InputManager.GetActionButtonDown();
				
				if(mouseDown)
				{		
					if( mouseDown )
					{	
						InputManager.ConsumeActionButtonDown();
					}
				
					// The first click completes the reveal; only a click on a fully shown page
					// moves on.
					if( mPageDisplayRatio<1.0f )
					{
						mPageDisplayRatio = 1.0f;
					}
					else
					{
						if( mCurTextPage<mCurTextPageCount-1 )					
						{
							setCurrentPage(mCurTextPage+1);					
						}
						else if( mCurPlayerChoiceCount == 0 )
						{
							setCurrentNode(GetNextNode());
						}
					}
				}
			}
		}
	}
	
	public bool hasTextPageToDisplay()
	{
		bool result = false;
		
		// True while the page index is inside 0..count-1; a node with no pages shows no text.
		if( mCurTextPageCount>0 && mCurTextPage<mCurTextPageCount )
		{
			result = true;
		}
		
		return result;
	}
	
	public bool hasPlayerChoicesToDisplay()
	{
		bool result = false;
		
		if( mCurPlayerChoiceCount > 0 )
		{
			// Choices show when the node has no pages or on its last page; OnGUI also waits for
			// the reveal ratio to reach 1, so on a text node with no pages that happens only after
			// a click.
			result = (mCurTextPageCount==0) || mCurTextPage==mCurTextPageCount-1;
		}
		
		return result;
	}

	public void SetPlayerSpeakerKey( string key )
	{ 
		mPlayerSpeakerKey = key;
	}
	
	public void OnGUI()
	{
		if( Game.getInstance().MenuIsActive() == false )
		{
			m_Spectacular.OnGameGUI();
					
			DataTree dataTree = Game.getDataTree();
			
			// DIALOG
			if(mCurDialogNode!=null && dataTree!=null)
			{
				DialogNodeType 	dialogNodeType	= mCurDialogNode.getNodeType();
				
				if(dialogNodeType == DialogNodeType.Text)
				{
					GUI.DrawTexture ( getDialogBoxRect(), dialogBoxTexture, ScaleMode.StretchToFill, true, 10.0f );
					
					// Font sizes are set from screen height every frame, so text follows the
					// current resolution.
					speakerGuiStyle.fontSize = getSpeakerTextSize();
					textGuiStyle.fontSize = getTextSize();
					
					string 			speakerTextKey	= mCurDialogNode.getSpeakerKey();
					string 			speakerText 	= dataTree.getText( speakerTextKey );
		
					if( speakerTextKey == mPlayerSpeakerKey )
					{
						speakerGuiStyle.normal.textColor = playerSpeakerColor;
					}
					else
					{
						speakerGuiStyle.normal.textColor = otherSpeakerColor;
					}
					
					Vector3			speakerTextPos	= getSpeakerTextPos();
					GUI.Label(new Rect( speakerTextPos.x, speakerTextPos.y, 800f, 75f ), speakerText, speakerGuiStyle);
		
		
					// TEXT
					if( hasTextPageToDisplay() )
					{
						string textKey = mCurDialogNode.getTextKey( mCurTextPage );
						string guiText = dataTree.getText(textKey);
						
						if(mPageDisplayRatio<1.0f)
						{		
							int length = guiText.Length;
							// Example: a 70-character page at ratio 0.5 draws its first 35
							// characters.
							guiText = guiText.Substring(0, (int)(length*mPageDisplayRatio) );
						}
						GUI.Label(getTextAreaRect(), guiText, textGuiStyle);
					}
					
					if( hasPlayerChoicesToDisplay() && mPageDisplayRatio>=1.0f )
					{
						Rect choiceRect = getTextAreaRect();
						playerChoiceGUIStyle.fontSize = getTextSize();
						
						for( int i = 0; i < mCurPlayerChoiceCount; ++i )
						{
							// Choices stack upward above the dialog box, two text sizes apart; at
							// 720 px high the size is 20 and the box top 558, so three choices sit
							// at 438, 478 and 518.
							choiceRect.y = getDialogBoxRect().y - (mCurPlayerChoiceCount-i)*getTextSize()*2.0f;
							
							if( GUI.Button( choiceRect, dataTree.getText( mCurDialogNode.getPlayerChoice_TextKey(i) ), playerChoiceGUIStyle ) )
							{
								setCurrentNode( mCurDialog.getNode( mCurDialogNode.getPlayerChoice_SubKey(i) ) );
								// The node just changed, so the remaining buttons from the old
								// node are not drawn.
								break;
							}
						}
					}
				}
				else
				{
					// Nodes that are not text show no box, so they count as fully revealed.
					mPageDisplayRatio = 1.0f;
				}
			}
		}
	}
	
	public void			OnCutsceneStart(bool firstPersonCutscene)
	{
		if( m_PigKillaPlayer != null )
		{
			m_PigKillaPlayer.StartCutscene(firstPersonCutscene);
		}
		
		if( firstPersonCutscene==false )
		{
			Game.getInstance().SetMainFOV(60.0f);
		}
	}
	
	public void			OnCutsceneEnd(bool ackCamera)
	{
		// Clears the node first so its remaining events are flushed before the player leaves the
		// cutscene.
		SetCurrentCutsceneNode(null);
		
		if( m_PigKillaPlayer != null )
		{
			m_PigKillaPlayer.EndCutscene(ackCamera);		
		}
		
		Game.getInstance().SetMainFOVFromPlayerPreferences();
	}	

	/// <summary>
	/// Resets every event to Waiting without making the node current, so play can run it once on
	/// its own.
	/// </summary>
	public void					InitializeCutsceneNodeForPlayback( CutsceneNode cutsceneNode )
	{	
		int count = cutsceneNode.GetEventCount();
		for( int i = 0; i < count; ++i )
		{
			CutsceneEvent cutsceneEvent = cutsceneNode.GetEvent(i);
			cutsceneEvent.playbackStatus = EventPlaybackStatus.Waiting;
		}
	}
	
	public void					UpdateCutsceneNodePlayback( CutsceneNode cutsceneNode, float nodeTimer )
	{	
		int count = cutsceneNode.GetEventCount();
		for( int i = 0; i < count; ++i )
		{
			CutsceneEvent cutsceneEvent = cutsceneNode.GetEvent(i);
			
			// Only chain heads start a walk; later events are reached through their chain.
			if( cutsceneEvent.Chain_HasPrevEvent() == false )
			{
				eventChainPlayback( cutsceneEvent, nodeTimer );
			}
		}
	}
	
	public void 				SetCurrentCutsceneNode( CutsceneNode cutsceneNode )
	{
		if( mCurCutsceneNode != null )
		{
			// Runs the outgoing node's chains with a huge timer so its events finish before the
			// new node starts.
			endCutsceneNodePlayback();
		}
		
		mCurCutsceneNode = cutsceneNode;
		
		if( mCurCutsceneNode != null )
		{
			int count = mCurCutsceneNode.GetEventCount();
			for( int i = 0; i < count; ++i )
			{
				CutsceneEvent cutsceneEvent = mCurCutsceneNode.GetEvent(i);
				// Waiting marks an event as not yet started; movement events record their start
				// pose on the first call in that state.
				cutsceneEvent.playbackStatus = EventPlaybackStatus.Waiting;
			}
		}
		
		// Also set when the node is null; the timer is only read while a node is current.
		mCutsceneNodeStartTime = Time.time;
	}
	
	public void					updateCurrentCutsceneNodePlayback(float nodeTimer)
	{	
		if( mCurCutsceneNode != null )
		{
			UpdateCutsceneNodePlayback( mCurCutsceneNode, nodeTimer );
		}
	}
	
	public void					updateCurrentCutsceneNodePlayback()
	{	
		if( mCurCutsceneNode != null )
		{
			float nodeTimer = Time.time - mCutsceneNodeStartTime;
			updateCurrentCutsceneNodePlayback(nodeTimer);
		}
	}
	
	public void					endCutsceneNodePlayback()
	{	
		if( mCurCutsceneNode != null )
		{
			updateCurrentCutsceneNodePlayback(1000000.0f);
		}
	}
	
	/// <summary>
	/// Each event gets the playback timer minus the durations of the events before it. Example:
	/// durations 2, 3, 1 and a timer of 4 give the first event 4 and the second 2; the chain sum
	/// then reaches 5, which is past 4, so the third is not reached yet.
	/// </summary>
	public void					eventChainPlayback( CutsceneEvent chainStartEvent, float playbackTimer )
	{		
		CutsceneEvent loopEvent = chainStartEvent;
		
		bool loopEnd = false;
		
		float eventChainTimer = 0.0f;
		while( loopEvent!=null && !loopEnd )
		{
			float eventDuration = loopEvent.GetDuration();
			
			EventPlaybackStatus playbackStatus = loopEvent.playbackStatus;
			
			// Terminated events are skipped but their duration still counts, keeping later events
			// on the same schedule.
			if( playbackStatus != EventPlaybackStatus.Terminated )
			{
				playCutsceneEvent( loopEvent, (playbackTimer-eventChainTimer) );
			}
			
			eventChainTimer += eventDuration;
			
			loopEvent = loopEvent.Chain_GetNextEvent();
			
			// The check comes after the play, so the event starting at or before the timer is
			// always played, including the first at timer 0.
			if( eventChainTimer > playbackTimer )
			{
				loopEnd = true;
			}
		}
	}
	
	public void playCutsceneEvents(string nodeSubKey)
	{	
		if( mCurCutscene != null && mCurDialogNode != null )
		{
			// Each dialog node can have a matching cutscene node under the same sub key.
			CutsceneNode cutsceneNode = mCurCutscene.GetNode( nodeSubKey );
			
			SetCurrentCutsceneNode(cutsceneNode);
		}
	}
	
	public void playCutsceneEvent_FPSLookAt(CutsceneEvent cutsceneEvent, LevelObject target)
	{
		GameObject camera = getPlayerCamera();
		
		if( target && camera )
		{
			// Snaps the camera at once and terminates in one call; the event's duration only
			// delays the rest of its chain.
			camera.transform.rotation = Quaternion.LookRotation( target.transform.position - camera.transform.position );
		}
		
		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}

	public void playCutsceneEvent_CharAnimSet(CutsceneEvent cutsceneEvent, string characterKey, string animKey, bool loop, bool noBlend, bool queue)
	{
		DataTree dataTree	= Game.getDataTree();
		
		Character	character			= dataTree.getCharacter(characterKey);
		Anim		anim				= dataTree.getAnim(animKey);

		// The flags are combined into one AnimFlag mask passed to AnimPlay.
		AnimFlag	flag = AnimFlag.None;
		if( loop ) flag |= AnimFlag.Loop;
		if( noBlend ) flag |= AnimFlag.NoBlend;
		if( queue ) flag |= AnimFlag.Queue;
		
		if(character && anim != null)
		{						
			character.AnimPlay(anim, flag);
		}
		else
		{
			// Both lookups are reported separately, and the event terminates even when it failed.
			if( character == null )
			{
				Debug.LogWarning("CutsceneEvent CharAnimSet Error:"+characterKey+" character not found");
			}
			
			if( anim == null )
			{
				Debug.LogWarning("CutsceneEvent CharAnimSet Error:"+animKey+" anim not found");
			}
		}
		
		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}
	
	public void playCutsceneEvent_MapOccurenceFaceAnimSet(CutsceneEvent cutsceneEvent, string occurenceKey, string animSlotKey,  string faceAnimKey, bool finiteAnim_Loop, bool finiteAnim_AutoStop )
	{
		Game.playMapOccurenceAnim( occurenceKey, animSlotKey, faceAnimKey, finiteAnim_Loop, finiteAnim_AutoStop );

		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}
	
	public void playCutsceneEvent_Spectacular(CutsceneEvent cutsceneEvent, string textKey, float pageTime, bool wordByWord, float wordTime, float sizeRatio )
	{		
		DataTree dataTree			= Game.getDataTree();
		
		string text = dataTree.getText(textKey);
		
		if( text != string.Empty )
		{
			// The text is parsed first, then played; Update advances it and OnGUI draws it.
			m_Spectacular.ParseAnim( text );
			
			m_Spectacular.PlayAnim( pageTime, wordByWord, wordTime, sizeRatio );
		}
		else
		{
			Debug.LogError("Cutscene Event SPC didn't find text at the indicated key");
		}
		
		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}
	
	public void playCutsceneEvent_RenderEnable(CutsceneEvent cutsceneEvent, LevelObject lo, bool renderEnabled)
	{		
		if( lo )
		{
			// Only renderers on the level object itself are toggled, not those on its children.
			MeshRenderer[] meshRendererArray = lo.GetComponents<MeshRenderer>();
			if( meshRendererArray != null )
			{
				foreach( MeshRenderer meshRenderer in meshRendererArray )
				{
					meshRenderer.enabled = renderEnabled;
				}
			}
		}
		
		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}
	
	public void playCutsceneEvent_TriggerValidate(CutsceneEvent cutsceneEvent, Trigger trigger, State stateParam)
	{
		// The stimulus carries the state parameter to the trigger's actions; without a trigger the
		// event still terminates.
		Stimulus stim = new Stimulus();
		
		stim.setParams( stateParam );
		
		if( trigger )
		{
			trigger.ValidateActions( stim  );
		}
	
		if( cutsceneEvent != null )
		{
			cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
		}
	}
	
	public GameObject getPlayerCamera()
	{
		GameObject camera = null;

		if(m_PigKillaPlayer != null)
		{
			camera = m_PigKillaPlayer.GetCamera();
		}
		
		return camera;
	}

	public void playCutsceneEvent_CamSet(CutsceneEvent cutsceneEvent, LevelObject pos, float duration, float eventTimer)
	{
		if( pos )
		{
			GameObject camera = getPlayerCamera();
	
			if(cutsceneEvent != null && duration > 0.0f)
			{			
				EventPlaybackStatus playbackStatus = cutsceneEvent.GetPlaybackStatus();
				// The start pose is stored only on the first call, while Waiting; later calls mark
				// the event Playing, so the interpolation keeps one start pose.
				if( playbackStatus == EventPlaybackStatus.Waiting )
				{
					cutsceneEvent.Move_SetInitTransform(camera.transform.position, camera.transform.rotation);
				}
				
				// Example: 0.5 s into a 2 s move gives 0.25 before SmoothRatio reshapes it.
				float ratio = eventTimer/duration;
	
				ratio = Utils.SmoothRatio(ratio);
				
				Vector3 initialPosition	= cutsceneEvent.Move_GetInitPosition();
				Quaternion initialRotation = cutsceneEvent.Move_GetInitRotation();
				
				camera.transform.position = Vector3.Lerp( initialPosition, pos.transform.position, ratio);
				camera.transform.rotation = Quaternion.Lerp( initialRotation, pos.transform.rotation, ratio);
			}
			else
			{
				// A zero duration or no event snaps straight to the target pose.
				camera.transform.position = pos.transform.position;
				camera.transform.rotation = pos.transform.rotation;
			}			
		}
		
		if(cutsceneEvent != null)
		{
			// Terminated once the event timer reaches its duration; the flush timers used when
			// nodes end always meet this.
			if( eventTimer >= duration)
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
			}
			else
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Playing);
			}
		}
	}
	
	public void playCutsceneEvent_CharMove(CutsceneEvent cutsceneEvent, string characterKey, LevelObject moveTarget, float duration, float eventTimer)
	{
		if( moveTarget )
		{	
			DataTree dataTree = Game.getDataTree();
			
			Character character = dataTree.getCharacter( characterKey );
			
			if( character )
			{
				if(cutsceneEvent != null && duration > 0.0f)
				{					
					EventPlaybackStatus playbackStatus = cutsceneEvent.GetPlaybackStatus();
					if( playbackStatus == EventPlaybackStatus.Waiting )
					{
						
						cutsceneEvent.Move_SetInitTransform(character.gameObject.transform.position, character.gameObject.transform.rotation);
					}
					
					float ratio = eventTimer/duration;
		
					// Clamped so a flushed move with a huge timer lands on the target: at 3 s of a
					// 2 s move the ratio is 1.
					if( ratio > 1.0f )
					{
						ratio = 1.0f;
					}
			
					Vector3 initialPosition		= cutsceneEvent.Move_GetInitPosition();
					Quaternion initialRotation	= cutsceneEvent.Move_GetInitRotation();
			
					character.gameObject.transform.position	= Vector3.Lerp( initialPosition, moveTarget.transform.position, ratio);
					character.gameObject.transform.rotation	= Quaternion.Lerp( initialRotation, moveTarget.transform.rotation, ratio);			
				}
				else
				{
					character.gameObject.transform.position = moveTarget.transform.position;
					character.gameObject.transform.rotation = moveTarget.transform.rotation;			
				}
			}
		}
		
		if(cutsceneEvent != null)
		{
			if( eventTimer >= duration  )
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
			}
			else
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Playing);
			}
		}
	}
	
	public void playCutsceneEvent_WaitTimer(CutsceneEvent cutsceneEvent, float duration, float eventTimer )
	{
		// Only tracks its status; the actual delay comes from its duration in eventChainPlayback
		// holding back the next event.
		if(cutsceneEvent != null)
		{
			if( eventTimer >= duration  )
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Terminated);
			}
			else
			{
				cutsceneEvent.SetPlaybackStatus(EventPlaybackStatus.Playing);
			}
		}
	}
	
	public void playCutsceneEvent(CutsceneEvent cutsceneEvent, float eventTimer)
	{
		CutsceneEventType	eventType = cutsceneEvent.GetEventType();
		
		if( eventTimer > 0.0f )
		{
		}
		
		// Maps each event type to its handler with the parameter ranks it uses; types not listed
		// here leave the event's status unchanged.
		switch(eventType)
		{
		
		case CutsceneEventType.FPSLookAt:
			playCutsceneEvent_FPSLookAt( cutsceneEvent, cutsceneEvent.GetLevelObjectParam(0) );
			break;
					
		case CutsceneEventType.CharAnimSet:
			playCutsceneEvent_CharAnimSet(
				cutsceneEvent,
				cutsceneEvent.GetStringParam(0),
				cutsceneEvent.GetStringParam(1),
				cutsceneEvent.GetBoolParam(0),
				cutsceneEvent.GetBoolParam(1),
				cutsceneEvent.GetBoolParam(2) );
			break;
			
		case CutsceneEventType.MapOccurenceFaceAnimSet:
			playCutsceneEvent_MapOccurenceFaceAnimSet(
				cutsceneEvent,
				cutsceneEvent.GetStringParam(0),
				cutsceneEvent.GetStringParam(1),
				cutsceneEvent.GetStringParam(2),
				cutsceneEvent.GetBoolParam(0),
				cutsceneEvent.GetBoolParam(1) );
			break;
			
		case CutsceneEventType.TriggerValidate:
			playCutsceneEvent_TriggerValidate(
				cutsceneEvent,
				cutsceneEvent.GetTriggerParam(0),
				cutsceneEvent.GetStateParam(0) );
			break;
			
		case CutsceneEventType.CharMove:
			playCutsceneEvent_CharMove(
				cutsceneEvent,
				cutsceneEvent.GetStringParam(0),
				cutsceneEvent.GetLevelObjectParam(0),
				cutsceneEvent.GetFloatParam(CutsceneEvent.c_CharMove_DurationFloatRank),
				eventTimer );
			break;
			
		case CutsceneEventType.CamSet:
			playCutsceneEvent_CamSet(
				cutsceneEvent,
				cutsceneEvent.GetLevelObjectParam(0),
				cutsceneEvent.GetFloatParam(CutsceneEvent.c_CamSet_DurationFloatRank),
				eventTimer );
			break;
			
		case CutsceneEventType.WaitTimer:
			playCutsceneEvent_WaitTimer(
				cutsceneEvent,
				cutsceneEvent.GetFloatParam(CutsceneEvent.c_WaitTimer_DurationFloatRank),
				eventTimer );
			break;
			
		case CutsceneEventType.Spectacular:
			playCutsceneEvent_Spectacular(
				cutsceneEvent,
				cutsceneEvent.GetStringParam(0),
				cutsceneEvent.GetFloatParam(0),
				cutsceneEvent.GetBoolParam(0),
				cutsceneEvent.GetFloatParam(1),
				cutsceneEvent.GetFloatParam(2));
			break;
		
		case CutsceneEventType.RenderEnable:
			playCutsceneEvent_RenderEnable( 
				cutsceneEvent, 
				cutsceneEvent.GetLevelObjectParam(0),
				cutsceneEvent.GetBoolParam(0) );
			break;
		}
	}


	public static Vector3 getSpeakerTextPos()
	{
		Vector3 result = Vector3.zero;
		
		// At 1280 × 720 the speaker name starts at (160, 582).
		result.x = Screen.width * 1.0f/8.0f;
		result.y = Screen.height * 4.85f/6.0f;

		return result;
	}
	
	public static int getTextSize()
	{
		// One sixth of a sixth of the screen height: 20 px at 720 px.
		int	result = (int)( Screen.height / 6f / 6f );
		
		return result;
	}
	
	public static Rect getTextAreaRect()
	{
		Rect result = new Rect();
		
		// At 1280 × 720 the text area is about 213, 630, 853 wide and 120 high.
		result.x		= Screen.width * 1.0f/6.0f;
		result.y 		= Screen.height * 7.0f/8.0f;
		result.width 	= Screen.width * 4.0f/6.0f;
		result.height 	= Screen.height * 1.0f/6.0f;
		
		return result;
	}
	
	public static int getSpeakerTextSize()
	{
		// Twice the text size: 40 px at 720 px high.
		int	result = (int)( Screen.height / 6f / 3f );
		
		return result;
	}
	
	public static Rect getDialogBoxRect()
	{
		Rect result = new Rect();
		
		// Wider than the screen by 5 px on each side; at 720 px it starts at 558 and is 198 high.
		result.x		= -5;
		result.y 		= Screen.height * 4.65f/6.0f;
		result.width 	= Screen.width + 10;
		result.height 	= Screen.height * 1.65f/6.0f;
		
		return result;
	}
}
