/*
 * Static helpers that apply one assignment-style operator to two ValData operands. Each one writes
 * into v1 and reads v2, using the field that the ValType argument selects (StrVal, IntVal or
 * FltVal). Each returns true when the operation was applied. It returns false when the operator
 * does not support that type, or when the type is outside the three handled ones, so a caller can
 * treat the bool as success. Only the field for the given type is touched, and v1's other fields
 * keep their values.
 */
using UnityEngine;

namespace SmartTree
{
    public class Calculation
    {
        public Calculation()
        {
        }

        // V1 = V2
        public static bool Set(ValData v1, ValData v2, ValType type)
        {
            // Plain copy of the selected field from v2 into v1; v2 is not modified.
            switch( type )
            {
                case ValType.String:
                    v1.StrVal = v2.StrVal;
                    break;
                case ValType.Integer:
                    v1.IntVal = v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = V1 + V2
        public static bool AddSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    // String addition concatenates, so "ab" plus "cd" leaves "abcd" in v1.
                    v1.StrVal = v1.StrVal + v2.StrVal;
                    break;
                case ValType.Integer:
                    // Integer sums wrap on overflow in C#'s default unchecked context, so
                    // int.MaxValue + 1 becomes int.MinValue.
                    v1.IntVal = v1.IntVal + v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = v1.FltVal + v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = V1 - V2
        public static bool SubSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                // Strings have no subtraction, so this returns false and leaves v1 unchanged;
                // MulSet, DecSet, ExpSet, NegaSet and RandSet do the same for strings.
                case ValType.String:
                    return false;
                case ValType.Integer:
                    v1.IntVal = v1.IntVal - v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = v1.FltVal - v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = V1 * V2
        public static bool MulSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    return false;
                case ValType.Integer:
                    v1.IntVal = v1.IntVal * v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = v1.FltVal * v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = V1 / V2
        public static bool DecSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    return false;
                case ValType.Integer:
                    // Integer division truncates toward zero (7 / 2 gives 3, -7 / 2 gives -3) and
                    // throws DivideByZeroException when v2.IntVal is 0.
                    v1.IntVal = v1.IntVal / v2.IntVal;
                    break;
                case ValType.Float:
                    // Float division by zero does not throw; it yields positive or negative
                    // infinity, or NaN when v1.FltVal is also 0.
                    v1.FltVal = v1.FltVal / v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = V2 ^ 2
        public static bool ExpSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    return false;
                case ValType.Integer:
                    // Squares v2 rather than v1: with v2.IntVal = 3, v1.IntVal becomes 9 whatever
                    // it held before.
                    v1.IntVal = v2.IntVal * v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = v2.FltVal * v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = -V2
        public static bool NegaSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    return false;
                case ValType.Integer:
                    // Negating int.MinValue in an unchecked context gives int.MinValue again,
                    // because its positive counterpart does not fit in an int.
                    v1.IntVal = -v2.IntVal;
                    break;
                case ValType.Float:
                    v1.FltVal = -v2.FltVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = abs(V2)
        public static bool AbsSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    break;
                case ValType.Integer:
                    v1.IntVal = Mathf.Abs(v2.IntVal);
                    break;
                case ValType.Float:
                    v1.FltVal = Mathf.Abs(v2.FltVal);
                    break;
                default:
                    return false;
            }
            return true;
        }

        // V1 = rand(V2)
        public static bool RandSet(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    return false;
                case ValType.Integer:
                    // Unity's integer Random.Range excludes the upper bound, so v2.IntVal = 5
                    // gives a value from 0 to 4.
                    v1.IntVal = Random.Range(0, v2.IntVal);
                    break;
                case ValType.Float:
                    // The float overload includes both ends, so the result lies between 0 and
                    // v2.FltVal inclusive.
                    v1.FltVal = Random.Range(0f, v2.FltVal);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}
