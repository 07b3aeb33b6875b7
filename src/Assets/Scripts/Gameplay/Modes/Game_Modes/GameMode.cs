/*
 * Base game-mode component that holds stage state and routes hits into the combo system. Start
 * finds the Gameplay component on the same object. Initialize creates a fresh ComboSystem, which
 * UpdateGameMode then advances by the time step, so Initialize has to run before the first update.
 * A stage's outcome is recorded through SetStageEnded and cleared by AdvanceToNextStage, and
 * derived modes override the virtual hooks for stages, hits and misses. AddKillToCombo and
 * CheckForBonusObjectComboAction turn a shot object's hit flags and challenge tag into combo
 * actions, and OnBonusObjectShot passes seasonal tags to co-op challenge events.
 */
using UnityEngine;

public class GameMode : MonoBehaviour
{	
	public GameMode()
	{
	}
	
    public virtual void Start()
    {
		// SwitchCamera dereferences the m_Gameplay found here, so Start must run before any camera
		// switch.
		m_Gameplay = GetComponent<Gameplay>();
		DebugUtil.Assert(m_Gameplay != null, "Couldn't find Gameplay script!");
    }
	  
    public virtual void Initialize()
    {
		m_ComboSystem = new ComboSystem();
		m_ComboSystem.Init();
		
		// Clearing the current camera makes the next SwitchCamera call go through, even for the
		// camera that was active before.
		m_CurrentCam = null;
    }

    public virtual void CleanUp()
    {
    }
    
    public virtual void UpdateGameMode(float fTimeStep)
    {
		m_ComboSystem.Update(fTimeStep);
    }
	
	protected void SwitchCamera(GameObject cam, ECameraAnimation eCameraAnimate)
	{
		// Asking for the camera that is already current does nothing, so the player is not told to
		// switch or animate again.
		if(cam != m_CurrentCam)
		{
			m_CurrentCam = cam;
			m_Gameplay.GetPlayer().SwitchCamera(cam, eCameraAnimate);
		}
	}
	
	/// <summary>
	/// Clears the stage flags and result and sets targets up to -1. The stage index itself is left
	/// for overrides to change.
	/// </summary>
	public virtual void AdvanceToNextStage()
	{
		m_bStageFinished = false;
		m_bLevelFinished = false;
		m_eStageResult = EStageResult.None;
		m_iTargetsUp = -1;
	}

	protected virtual void InitStage(bool bFirstTime)
	{
		// Seed the stage so the spawners are consistent.
		SpawnablePrefabManager.GetInstance().SeedRNG(m_iCurrentStage);
	}
	
	public bool IsStageFinished()
	{
		return m_bStageFinished;
	}

	public bool IsLevelFinished()
	{
		return m_bLevelFinished;
	}

	public bool IsLevelFailed()
	{
		// Any result other than Success counts as failed, including None while the stage is still
		// running.
		return m_eStageResult != EStageResult.Success;
	}
	
	public int GetCurrentStage()
	{
		return m_iCurrentStage;
	}
	
	public int GetNumStages()
	{
		return m_iNumStages;
	}
	
	public int GetNumTargetsUp()
	{
		return m_iTargetsUp;
	}

	public virtual bool SetStageEnded(EStageResult eResult, bool bForce = false)
	{
		// Only the first result of a stage is kept; later calls return false and change nothing
		// unless bForce is set. For example, TargetsMissed after OutOfTime is ignored.
		if(m_eStageResult == EStageResult.None || bForce)
		{
			m_eStageResult = eResult;
			return true;
		}
		return false;
	}

	public bool HasStageEnded()
	{
		return m_eStageResult != EStageResult.None;
	}
	
	public virtual bool AllowKillCam()
	{
		return true;
	}
	
	/// <summary>
	/// Cases are checked in order and only the first match adds an action. A flabulous kill beats a
	/// giga duck part, which beats a perfect hit or head shot, and a head shot beats a perfect hit.
	/// So only perfect hits that are not head shots raise the pixel-perfect counter.
	/// </summary>
	public void AddKillToCombo(PTShootableGameObject shootable, int iScore)
	{
		bool wasPerfect = shootable.WasPerfectHit();
		bool wasHeadShot = shootable.WasHeadShot();
		
		Vector3 worldPos = shootable.GetCenterPosInWorldCoords();
		
		// Special cases.
		if(shootable.WasKillFlabulous())
		{
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Flabulous, worldPos, iScore);
		}
		else if(shootable.GetChallengeTag() == "GigaDuckHead")
		{
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.GigaDuckHead, worldPos, iScore);
		}
		else if(shootable.GetChallengeTag() == "GigaDuckWing")
		{
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.GigaDuckWing, worldPos, iScore);
		}
		else if(wasPerfect || wasHeadShot)
		{
			bool wasAimed = shootable.WasAimedHit();
			
			if(wasHeadShot)
			{
				if (wasAimed)
					Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.AimedHeadShot, worldPos, iScore);
				else
					Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.HeadShot, worldPos, iScore);
			}
			else
			{
				if (wasAimed)
					Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.AimedBullsEye, worldPos, iScore);
				else
					Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.BullsEye, worldPos, iScore);
				
				//increment perfect hitting achievement
				{
					Achievement_Counter achievement = PTAchievements.GetInstance().GetAchievement("Achievement_PixelPerfect") as Achievement_Counter;
					achievement.Increment(1);
				}
			}
		}
		else if(shootable as PTShootableWaypointedCharacter != null)
		{
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Kill, worldPos, iScore);
		}
		else
		{
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Target, worldPos, iScore);
		}
	}
	
	public virtual void OnTargetMissed(PTShootableGameObject shootable, bool bSpecialDespawn)
	{
	}

	public virtual void OnTargetHit(PTShootableGameObject shootable)
	{
	}
	
	public virtual void OnBonusObjectShot(PTShootableGameObject obj)
	{
		// Pumpkin and Quackula each register one Halloween event, and Snowduck and Gift each
		// register one Xmas event. Any other tag registers nothing.
		string strTag = obj.GetChallengeTag();
		switch (strTag) 
		{
		case "Pumpkin":
			GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.Halloween,1);			
			break;
		
		case "Quackula":
			GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.Halloween,1);			
			break;

		case "Snowduck":
			GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.Xmas,1);
			break;

		case "Gift":
			GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.Xmas,1);
			break;
		}
	}

	
	/// <summary>
	/// Unlike AddKillToCombo, this adds to the mode's own m_ComboSystem. The tag tests are separate
	/// ifs, but a tag can match only one of them. GooTube gives AceGooTube on a perfect hit, and
	/// tags not listed add no action.
	/// </summary>
	protected void CheckForBonusObjectComboAction(PTShootableGameObject obj, int iScore)
	{
		bool bWasPerfectHit = obj.WasPerfectHit();
		string strTag = obj.GetChallengeTag();
		
		if(strTag == "Duck")
		{
			m_ComboSystem.AddComboAction(EComboAction.Duck, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Duckling")
		{
			m_ComboSystem.AddComboAction(EComboAction.Duckling, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Bottle")
		{
			m_ComboSystem.AddComboAction(EComboAction.Bottle, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Bucket")
		{
			m_ComboSystem.AddComboAction(EComboAction.Bucket, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "TinCan")
		{
			m_ComboSystem.AddComboAction(EComboAction.TinCan, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Rat")
		{
			m_ComboSystem.AddComboAction(EComboAction.Rat, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Pumpkin")
		{
			m_ComboSystem.AddComboAction(EComboAction.Pumpkin, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Quackula")
		{
			m_ComboSystem.AddComboAction(EComboAction.Quackula, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Snowduck")
		{
			m_ComboSystem.AddComboAction(EComboAction.Snowduck, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "Gift")
		{
			m_ComboSystem.AddComboAction(EComboAction.Gift, obj.GetCenterPosInWorldCoords(), iScore);
		}
		if(strTag == "GooTube")
		{
			if (bWasPerfectHit)
			{
				m_ComboSystem.AddComboAction(EComboAction.AceGooTube, obj.GetCenterPosInWorldCoords(), iScore);
			}
			else
			{
				m_ComboSystem.AddComboAction(EComboAction.GooTube, obj.GetCenterPosInWorldCoords(), iScore);
			}			
		}
	}

    public string GetStageFailureReason()
    {
		// Maps the recorded result to localized text. FailureTrigger looks up the ID held in
		// m_strFailureTriggerTextID, and Success or None fall through to the error string.
		switch(m_eStageResult)
		{
		case EStageResult.OutOfTime:
			return Text.Get("STR_FAILURE_OUTOFTIME");
		case EStageResult.TargetsMissed:
			return Text.Get("STR_FAILURE_TARGETSMISSED");
		case EStageResult.BadTargetsHit:
			return Text.Get("STR_FAILURE_BADTARGETSHIT");
		case EStageResult.CivilianHit:
			return Text.Get("STR_FAILURE_CIVILIANHIT");
		case EStageResult.CivilianDead:
			return Text.Get("STR_FAILURE_CIVILIANDEAD");
		case EStageResult.OutOfAmmo:
			return Text.Get("STR_FAILURE_OUTOFAMMO");
		case EStageResult.PlayerDead:
			return Text.Get("STR_FAILURE_PLAYERDEAD");
		case EStageResult.ChallengeFailed:
			return Text.Get("STR_FAILURE_CHALLENGEFAILED");
		case EStageResult.ZomBombShot:
			return Text.Get("STR_FAILURE_ZOMBOMBSHOT");
		case EStageResult.ZomBombFuse:
			return Text.Get("STR_FAILURE_ZOMBOMBFUSE");
		case EStageResult.FailureTrigger:
			return Text.Get(m_strFailureTriggerTextID);
		default:
			return "[Error: Stage wasn't failed!]";
		}
    }
	
    public EStageResult GetStageResult()
    {
        return m_eStageResult;
    }
	
	public void EnableSceneNode(GameObject node, bool bEnable)
	{
		node.SetActive(bEnable);
		// Children are looked up under both capitalizations, so a node may name them spawners or
		// Spawners and Targets or targets. Children that are not found are skipped.
		GameObject spawners = SceneUtil.FindChildGameObject(node, "spawners", false);
		if(spawners != null)
		{
			spawners.SetActive(bEnable);
		}
		spawners = SceneUtil.FindChildGameObject(node, "Spawners", false);
		if(spawners != null)
		{
			spawners.SetActive(bEnable);
		}
		GameObject targets = SceneUtil.FindChildGameObject(node, "Targets", false);
		if(targets != null)
		{
			targets.SetActive(bEnable);
		}
		targets = SceneUtil.FindChildGameObject(node, "targets", false);
		if(targets != null)
		{
			targets.SetActive(bEnable);
		}
	}

	protected float ModifyEndOfWaveDelayForCoins(float fDelay)
	{
		// While coins are still active the delay is raised to at least 1.5, so 0.5 becomes 1.5
		// while 3 stays 3.
		if(Gameplay.GetInstance().GetEntityManager().GetNumActiveCoins() > 0)
			return Mathf.Max(1.5f, fDelay);
		else
			return fDelay;
	}
	
	public ComboSystem GetComboSystem()
	{
		return m_ComboSystem;
	}
	
	public virtual bool ForceManualReload()
	{
		return false;
	}
	
	protected Gameplay m_Gameplay;
	protected ComboSystem m_ComboSystem;
	protected GameObject m_CurrentCam;
	
	// State of game modes.
	protected int m_iCurrentStage = -1;
	protected int m_iNumStages = 1;
	protected EStageResult m_eStageResult;
	protected bool m_bStageFinished;
	protected bool m_bLevelFinished;
	
	// Stage info
	protected int m_iTargetsUp;
	protected string m_strFailureTriggerTextID;
}
