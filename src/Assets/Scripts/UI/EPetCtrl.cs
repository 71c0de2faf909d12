using SmartTree;

// The end of a child state, as the Bev* behaviours test it.
public class EPetCtrl
{
	public const EBehaviorState PETCTRL_STOP = EBehaviorState.BS_IDLE;
}
