using System;

// Steps of the first-time flow (GameRecordStateModel.curGuideIndex); they only move forward.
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

// The guide step set when the first show is finished.
public enum GameGuideIndex
{
	Dance_EnterStore = 3,
}

// The story told in the main scene after the show completed that many times.
public enum CharacterShowType
{
	Basketball = 2,
	Cook = 3,
	Dance = 4,
	RunningMan = 5,
	Judge = 6,
}

// Bits of GameRecordStateModel.PermissionRequestFlag: the permissions asked for before.
[Flags]
public enum RecordReqCheckFlags
{
	None = 0,
	RequestCamera = 1 << 0,
	RequestReadSD = 1 << 1,
	RequestWriteSD = 1 << 2,
}
