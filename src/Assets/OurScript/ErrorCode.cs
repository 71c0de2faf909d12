using UnityEngine;

// The server's reply status.
public enum ErrorCode
{
	SUCCESS = 0,
}

// The guide ids and steps that VisitRoom checks (the guide table's).
public enum GuildEnum
{
	BeFriend = 8,
}

public enum GuildEnumStep
{
	HANGE_IN_THIRD_VISIT = 8,
}
