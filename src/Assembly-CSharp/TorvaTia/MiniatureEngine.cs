/*
 * Declares an engine type that has only a parameterless constructor and no state.
 */
namespace TorvaTia
{
    public class MiniatureEngine
    {
        #region Variables

        #endregion

        #region Constructors

        public MiniatureEngine()
        {
        }

        #endregion
    }
}
