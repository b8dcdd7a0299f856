/*
 * Keeps a list of registered IHttpUseStatus users. AddHttpUser appends without checking for
 * duplicates, and HttpInUse returns a fixed false.
 */
using System.Collections.Generic;

namespace TorvaTia
{
	public class HttpUseStatus : IHttpUseStatus
	{
		private List<IHttpUseStatus> users;

		public HttpUseStatus()
		{
			this.users = new List<IHttpUseStatus>();
		}

		public bool HttpInUse
		{
			get
			{
				return false;
			}
		}

		public void AddHttpUser(IHttpUseStatus user)
		{
			this.users.Add(user);
		}
	}
}
