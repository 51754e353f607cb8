using System;

/// <summary>
/// Steps of the first-time flow, stored as GameRecordStateModel.curGuideIndex: the first star
/// gives 1, the saved first dance 2, the first show GameGuideIndex.Dance_EnterStore (3). Steps
/// only move forward, so each compares by number.
/// </summary>
public enum GuideProcessType
{
	StartChat = 0,
	Exchange1 = 1,
	Exchange2 = 2,
	RankRunningMan = 3,
	CheckRegisterNotify = 4,
	Goto17 = 5,
	GotoKJAnimation = 6,
}

/// <summary>
/// The guide step set when the first show is finished; the main scene then runs the rank
/// tutorial (GuideProcessType.RankRunningMan).
/// </summary>
public enum GameGuideIndex
{
	Dance_EnterStore = 3,
}

/// <summary>
/// The story told in the main scene after the show completed that many times.
/// </summary>
public enum CharacterShowType
{
	Basketball = 2,
	Cook = 3,
	Dance = 4,
	RunningMan = 5,
	Judge = 6,
}

/// <summary>
/// Bits of GameRecordStateModel.PermissionRequestFlag: the permissions asked for before.
/// </summary>
[Flags]
public enum RecordReqCheckFlags
{
	None = 0,
	RequestCamera = 1 << 0,
	RequestReadSD = 1 << 1,
	RequestWriteSD = 1 << 2,
}
