using UnityEngine;

// The pet modes that BevWalkTo tests: a free pet stands.
public class PetMode
{
	public const EPetMode Free = EPetMode.PETMODE_STAND;
}
