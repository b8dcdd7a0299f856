/*
 * Declares an empty class in DraleVik whose constructor does nothing.
 */
using System.Security.Cryptography;
using ZalraDor;

namespace DraleVik
{
    public class AuditTrailMaker
    {
        public AuditTrailMaker()
        {
        }
    }
}
