// Stand-in for ParadoxNotion's OperationTools (not the real library): comparisons chosen by CompareMethod.
namespace ParadoxNotion
{
    public static class OperationTools
    {
        public static string GetCompareString(CompareMethod cm)
        {
            if (cm == CompareMethod.GreaterThan)
            {
                return ">";
            }
            if (cm == CompareMethod.LessThan)
            {
                return "<";
            }
            return "==";
        }

        public static bool Compare(int a, int b, CompareMethod cm)
        {
            if (cm == CompareMethod.GreaterThan)
            {
                return a > b;
            }
            if (cm == CompareMethod.LessThan)
            {
                return a < b;
            }
            return a == b;
        }
    }
}
