/*
 * Holds an RPC call for later use: its method name, owning Photon player and arguments, all
 * read-only outside the constructor.
 */
namespace TorvaTia
{
    public class StoredRPC
    {
        public StoredRPC(string methodName, PhotonPlayer owner, params object[] parameters)
        {
            this.MethodName = methodName;
            this.Owner = owner;
            this.Parameters = parameters;
        }

        public string MethodName { get; private set; }

        public PhotonPlayer Owner { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
