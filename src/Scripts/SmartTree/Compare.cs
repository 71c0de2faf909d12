/*
 * Static predicates that compare two ValData operands on the field that ValType selects and return
 * the result without writing anything. Strings support only equality and inequality. Every
 * ordering test on strings returns false, and so does any test on a type outside the three handled
 * ones.
 */
namespace SmartTree
{
    public class Compare
    {
        public Compare()
        {
        }

        // V1 = V2
        public static bool Equal(ValData v1, ValData v2, ValType type)
        {
            // Strings compare by value with ==. Floats compare by exact equality, so values that
            // differ only by rounding, such as 0.1f + 0.2f and 0.3f, may not count as equal.
            switch (type)
            {
                case ValType.String:
                    return v1.StrVal == v2.StrVal;
                case ValType.Integer:
                    return v1.IntVal == v2.IntVal;
                case ValType.Float:
                    return v1.FltVal == v2.FltVal;
            }
            return false;
        }

        // V1 != V2
        public static bool NotEqual(ValData v1, ValData v2, ValType type)
        {
            // Defined as the negation of Equal, so an unhandled type makes NotEqual return true.
            return !Equal(v1, v2, type);
        }

        // V1 < V2
        public static bool Less(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                // Falling out of the switch for strings makes every ordering test return false, so
                // neither Less nor GreaterEqual holds for any pair of strings.
                case ValType.String:
                    break;
                case ValType.Integer:
                    return v1.IntVal < v2.IntVal;
                case ValType.Float:
                    return v1.FltVal < v2.FltVal;
            }
            return false;
        }

        // V1 > V2
        public static bool Greater(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    break;
                case ValType.Integer:
                    return v1.IntVal > v2.IntVal;
                case ValType.Float:
                    return v1.FltVal > v2.FltVal;
            }
            return false;
        }

        // V1 <= V2
        public static bool LessEqual(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    break;
                case ValType.Integer:
                    return v1.IntVal <= v2.IntVal;
                case ValType.Float:
                    return v1.FltVal <= v2.FltVal;
            }
            return false;
        }

        // V1 >= V2
        public static bool GreaterEqual(ValData v1, ValData v2, ValType type)
        {
            switch (type)
            {
                case ValType.String:
                    break;
                case ValType.Integer:
                    return v1.IntVal >= v2.IntVal;
                case ValType.Float:
                    return v1.FltVal >= v2.FltVal;
            }
            return false;
        }
    }
}
