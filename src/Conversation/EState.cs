using SmartTree;

// The end of a child state, as the role behaviours test it.
public class EState
{
	public const EBehaviorState ES_SUCC = EBehaviorState.BS_IDLE;
}
