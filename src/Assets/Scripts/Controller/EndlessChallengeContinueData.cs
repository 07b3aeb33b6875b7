using System;

/// <summary>
/// A convenient class to encapsulate the info about endless challenge continue data.
/// It contain the progress data on stage continued.
/// </summary>

public struct EndlessChallengeContinueData
{
	/// <summary>
	/// As a struct, each copy is independent; editing one leaves the others unchanged.
	/// </summary>
	public Int32	m_iStage;
	public Int32	m_iStageWave;
	public Int32	m_iWavesCleared;
	public Int32	m_iCurrentWaveSet;
	public Int32	m_iCurrentWaveSetCluster;
	public Int32	m_iStageNumWaves;
	public Int32	m_iNumContinues;
};
