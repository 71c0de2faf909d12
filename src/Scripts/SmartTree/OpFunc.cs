/*
 * Delegate taking two ValData values and a ValType, and returning a bool.
 */
namespace SmartTree
{
	public delegate bool OpFunc( ValData v1, ValData v2, ValType type );
}
