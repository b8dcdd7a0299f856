/*
 * Adds nothing to Storage_Unity; only forwards the behaviour to its constructor.
 */
using UnityEngine;

namespace ZalraDor
{
	public class Storage_Android : Storage_Unity
	{
		public Storage_Android( StorageBehaviour_Unity storageBehaviour ) : base( storageBehaviour ){}
	}
}
