/*
 * Returns the constant 3 and holds no state.
 */
namespace DraleVik
{
    public class MyClassInLib
    {
        public MyClassInLib()
        { }

        public int DoSomethingThree()
        {
            return 3;
        }
    }
}
