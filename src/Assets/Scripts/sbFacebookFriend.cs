/*
 * A mutable value struct of seven public fields; assigning it copies every field.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
	public struct sbFacebookFriend
	{
		public string id;
		public string name;
		public string profilePicURL;
		public int timesHelped;
		public int timesAsHelper;
		public DateTime timeOfHelp;
		public DateTime lastInviteTime;
	}
}
