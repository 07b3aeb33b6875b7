/*
 * Drives the player's timed perks each frame, reacts when a perk starts, ticks and ends, and turns
 * hits on the shield into lost shield time. Perk state lives in the GameDataPerks object fetched
 * from GameData. UpdatePerks ticks each active perk, calls OnPerkUpdate, and then calls OnPerkEnd
 * on the frame a perk stops. The energy drink perk slows global time and speeds weapons up to
 * match, and the shield perk switches the HUD shield on and off.
 */
using UnityEngine;

public class PlayerPerks
{
	private Player m_Player;
	private GameDataPerks m_Perks;

	// calc damage
	private float m_RocketDamage = 6.0f;
	/// <summary>
	/// Together with the rocket value above, these are the amounts ApplyShieldDamage takes off
	/// shield time per hit, scaled by m_BlockSize (1.0), so a melee hit removes 15.0.
	/// </summary>
	private float m_SpitDamage = 3.0f;
	private float m_MeleeDamage = 15.0f;

	// shield vars
	float m_BlockSize = 1.0f;

	
	public PlayerPerks(Player plr)
	{
		m_Player = plr;

		m_Perks = GameData.GetInstance().GetPerkData();
	}
	
	public bool IsPerkActive( EPerk ePerk )
	{
		return m_Perks.GetPerk(ePerk).IsActive();
	}

	public GameDataPerk GetPerk( EPerk ePerk )
	{
		return m_Perks.GetPerk(ePerk);
	}
	
	public void ActivatePerk( EPerk ePerk )
	{
		GameDataPerk newPerk = m_Perks.GetPerk(ePerk);
		newPerk.Activate();

		OnPerkBegin( ePerk );
	}
	
	public void UpdatePerks( float fUnscaledDeltaTime )
	{
		bool bInGameplayState = Gameplay.GetInstance().IsInGameplayState();
		bool bKillCamPlaying = Gameplay.GetInstance().GetPlayer().KillCam_IsActive();

		// Zeroing the step while the kill cam plays or outside gameplay freezes perk timers but
		// still runs the per-perk updates, so the energy drink's time scale keeps being reapplied.
		if (bKillCamPlaying || !bInGameplayState)
        {
			fUnscaledDeltaTime = 0.0f;
		}

		// Walks EPerk values 0 through 6 by casting the loop index.
		for(int iPerkIter = 0; iPerkIter < 7; ++iPerkIter)
		{
			EPerk ePerk = (EPerk)iPerkIter;
			GameDataPerk perk = m_Perks.GetPerk( ePerk );
			
			bool bPerkActive = perk.IsActive();
			if (bPerkActive)
			{
				// The perk's own Update takes the step and reports whether the perk is still
				// active; OnPerkUpdate still runs on the frame it stops, before OnPerkEnd restores
				// the defaults.
				bPerkActive = perk.Update( fUnscaledDeltaTime );
				
				OnPerkUpdate( ePerk, fUnscaledDeltaTime );

				if (!bPerkActive)
				{
					OnPerkEnd( ePerk );
				}
			}
		}
	}

	private void OnPerkUpdate( EPerk ePerk, float fUnscaledDeltaTime )
	{
		switch (ePerk)
		{
		case EPerk.EnergyDrinks:
			UpdateEnergyDrink( fUnscaledDeltaTime );
			break;
		case EPerk.Shield:
			UpdateShield( fUnscaledDeltaTime );
			break;
		default:
			break;
		}
	}
	
	void OnPerkBegin( EPerk ePerk )
	{
		switch (ePerk)
		{
		case EPerk.Shield:
			ActivateShield();
			break;
		}
	}
	
	void OnPerkEnd( EPerk ePerk )
	{
		switch (ePerk)
		{
		case EPerk.EnergyDrinks:
			m_Player.SetWeaponSpeedMultiplier( 1.0f );

			ThemeTune.SetEnergyDrinkFX( 0.0f );
			break;
		default:
			break;
		}
	}
	
	public void UpdateEnergyDrink( float fTimeStep )
	{
		const float c_fChillScale = 0.35f;
		float fChill = 0.0f;
		
		GameDataPerk drinkPerk = m_Perks.GetPerk( EPerk.EnergyDrinks );
		float fDuration = drinkPerk.GetDuration();
		float fTimeLeft = drinkPerk.GetTimeLeft();
		float fTimeScale = 1.0f;
		
		if (fTimeLeft <= 0.0f)
		{
			fTimeScale = 1.0f;
		}
		else
		{
			fChill = 1.0f;
			if (fTimeLeft < 1.0f)
			{
				// In the last second, chill follows time left down to 0, so the slowdown eases
				// out.
				fChill = fTimeLeft * 1.0f;
			}
			// In the first half second, chill ramps up at twice real time; e.g. duration 10 and
			// time left 9.8 give chill 0.4 and time scale Lerp(1, 0.35, 0.4) = 0.74.
			if (fTimeLeft > fDuration - 0.5f)
			{
				fChill = (fDuration - fTimeLeft) * 2.0f;
			}
			
			fTimeScale = Mathf.Lerp( 1.0f, c_fChillScale, fChill );
		}
		
		Time.timeScale = fTimeScale;

		// Weapons get three quarters of the slowdown's inverse: at time scale 0.35 the multiplier
		// is 1 + (2.857 - 1) * 0.75 ≈ 2.39, and at time scale 1.0 it is exactly 1.
		float fWeaponScale = 1.0f + ((1.0f / fTimeScale) - 1.0f) * 0.75f;
		m_Player.SetWeaponSpeedMultiplier( fWeaponScale );

		ThemeTune.SetEnergyDrinkFX( fChill );
	}


	private void ActivateShield()
	{
		Gameplay.GetInstance().GetHUD().ActivateShield( );
	}

	public void UpdateShield( float fTimeStep )
	{
		GameDataPerk shieldPerk = m_Perks.GetPerk( EPerk.Shield );
		float fTimeLeft = shieldPerk.GetTimeLeft();

		// Runs each frame while the shield perk is active, so the HUD shield goes off once hits or
		// the countdown bring time left to zero or below.
		if( fTimeLeft <= 0.0f)
		{
			Gameplay.GetInstance().GetHUD().DeactivateShield( );
		}
	}

	public void ApplyShieldDamage( EPlayerDamageType eType )
	{
		// Apply damage to shield
		GameDataPerk shieldPerk = m_Perks.GetPerk( EPerk.Shield );
		float fTimeLeft = shieldPerk.GetTimeLeft();

		float fDamage = 0.0f;
		// Spit and rocket have their own amounts; every other damage type costs the melee amount.
		switch( eType )
		{
		case EPlayerDamageType.Spit:
			fDamage = m_SpitDamage * m_BlockSize;
			break;
		case EPlayerDamageType.Rocket:
			fDamage = m_RocketDamage * m_BlockSize;
			break;
		default:
			fDamage = m_MeleeDamage * m_BlockSize;
			break;
		}

		// Time left can go below zero here; UpdateShield treats any value at or below zero as an
		// empty shield.
		shieldPerk.SetTimeLeft( fTimeLeft - fDamage );
	}

}
