/*
 * Stores the IMiniatureIsolatedBehaviour passed to its constructor in a private field; it has no
 * public members besides that constructor.
 */
using ZalraDor;

namespace TorvaTia
{
    public class Miniature
    {
        #region Variables

        private IMiniatureIsolatedBehaviour isolatedBehaviour;

        #endregion

        #region Constructors

        public Miniature(IMiniatureIsolatedBehaviour isolatedBehaviour)
        {
            this.isolatedBehaviour = isolatedBehaviour;
        }

        #endregion

        #region Methods

        void OnUpdate()
        {
        }

        void OnLateUpdate()
        {
        }
        #endregion
    }
}
