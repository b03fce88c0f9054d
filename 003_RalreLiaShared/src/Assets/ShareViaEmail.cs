/*
 * Holds what is needed to email recipients a message about some instance ids, with an optional
 * shortcut file.
 */
using System.Collections.Generic;
using RalreLia.Shared.Project.Common;

namespace RalreLia.Shared.Assets
{
	public class ShareViaEmail
	{
		public List<string> SendToUsers { get; set; }
		public string MessageToUsers { get; set; }
		public List<int> InstanceIds { get; set; }
		public MsShortcutFileFormat ShortcutFile { get; set; }

		public ShareViaEmail()
		{
			SendToUsers = new List<string>();
			InstanceIds = new List<int>();
		}

		/// <summary>
		/// This constructor leaves InstanceIds null, unlike the parameterless one.
		/// </summary>
		public ShareViaEmail(List<string> sendToUsers, string messageToUsers)
		{
			SendToUsers = sendToUsers;
			MessageToUsers = messageToUsers;
		}
	}
}
