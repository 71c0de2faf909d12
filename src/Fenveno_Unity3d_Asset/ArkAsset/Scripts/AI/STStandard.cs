/*
 * Declares an audio result callback and enums for camera state, movement mode and type, pet
 * action, feeding, hearing, posture and smell. Every member has an explicit value counting up from
 * 0, so integer casts stay stable if members are reordered.
 */
using UnityEngine;

using SmartTree;

/// <summary>
/// Receives a success flag and the clip it applies to.
/// </summary>
public delegate void AudioCallback(bool ok, AudioClip clip);

public enum ECamState
{
	CAMSTAT_FREE = 0,
	CAMSTAT_SCREEN = 1,
	CAMSTAT_TOUCH = 2,
	CAMSTAT_FEED = 3,
}

public enum EMoveMode
{
	MOVEMODE_VIEW = 0,
	MOVEMODE_WALK = 1,
	MOVEMODE_RUN = 2,
	MOVEMODE_ROLL = 3,
	MOVEMODE_JUMP = 4,
	MOVEMODE_SCREEN = 5,
}

public enum EMoveType
{
	MOVETYPE_DIR = 0,
	MOVETYPE_ROT = 1,
	MOVETYPE_CUV = 2,
	MOVETYPE_ROTDIR = 3,
	MOVETYPE_ROTCUV = 4,
}

public enum EPetAction
{
	PetSleep = 0,
	PetRest = 1,
	PetWalk = 2,
	PetRun = 3,
	PetPlay = 4,
	PetPlayVSPet = 5,
	PetPlayVSMan = 6,
	PetPlayVSMe = 7,
	PetPrepare = 8,
	PetFeed = 9,
}

public enum EPetFeed
{
	FeedEat = 0,
	FeedDrink = 1,
}

public enum EPetHear
{
	HearNone = 0,
	HearCall = 1,
	HearFeed = 2,
	HearOther = 3,
}

public enum EPetMode
{
	PETMODE_STAND = 0,
	PETMODE_SIT = 1,
	PETMODE_LIE = 2,
	PETMODE_SLEEP = 3,
	PETMODE_FLY = 4,
}

public enum EPetSmell
{
	SmellNone = 0,
	SmellFood = 1,
	SmellDog = 2,
	SmellOther = 3,
}
