/*
 * Four behavior phases with explicit values 0 to 3; BS_IDLE is zero.
 */
namespace SmartTree
{
    public enum EBehaviorState
    {
        BS_IDLE     = 0,
        BS_START    = 1,
        BS_DO       = 2,
        BS_END      = 3,
    }
}
