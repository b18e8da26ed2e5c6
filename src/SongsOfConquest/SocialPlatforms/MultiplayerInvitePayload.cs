#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;

namespace SongsOfConquest.SocialPlatforms
{
	public class MultiplayerInvitePayload
	{
		private const string LobbyIdPrefix = "lbId";
		
		public string? LobbyId;

		/// <summary>Generate a string that represents the contents of this <see cref="MultiplayerInvitePayload"/>.</summary>
		public string ConvertToString()
		{
			return $"--{LobbyIdPrefix}={LobbyId}";
		}
		

		public static MultiplayerInvitePayload? ParseFromArgs(string[]? commandLineArguments, ILog log)
		{
			if (commandLineArguments == null)
			{
				return null;
			}

			string? lobbyId = null;
			foreach (var arg in commandLineArguments)
			{
				switch (arg)
				{
					// More than one '=' means the argument carries a whole connect string, e.g.
					// "--lbId=--lbId=abc --region=eu", so it is parsed in full and returned at once.
					case not null when (arg.StartsWith("--lbId=") && arg.Count(c => c == '=') > 1):
					{
						return ParseFromConnectString(arg, log);
					}
					case not null when (arg.StartsWith("--lbId=")):
					{
						log.Info("[HOTLINK] Got lobby id from key value pair");
						// A later key-value argument overwrites an earlier one; a value with no
						// '=' pair yields null.
						lobbyId = GetKeyValuePair(arg)?.Item2;
						break;
					}
				}
			}

			// An empty value, as in "--lbId=", counts as no invite.
			if (!string.IsNullOrEmpty(lobbyId))
			{
				var invitePayload = new MultiplayerInvitePayload();
				invitePayload.LobbyId = lobbyId;
				return invitePayload;
			}

			log.Info("[HOTLINK] Failed to parse MultiplayerInvitePayload");
			return null;
		}

		/// <summary>
		/// Collects every run of text after "--" up to the next space, then reads the lbId value
		/// from those runs.
		/// </summary>
		public static MultiplayerInvitePayload? ParseFromConnectString(string connectString, ILog log)
		{
			log.Info($"[HOTLINK] Parsing from connect string: {connectString}");
			var lastChar = '\0';
			var currentString = string.Empty;
			var parsingString = false;

			var connectStringParts = new List<string>();
			foreach (var character in connectString)
			{
				if (parsingString)
				{
					// We've hit a space, so set parsing to false, add the current string, and clear it for the next one
					if (character == ' ')
					{
						parsingString = false;
						connectStringParts.Add(currentString);
						currentString = string.Empty;
					}
					// A second "--" within a part begins the next part, as in "--lbId=--lbId=abc"
					else if (character == '-' && lastChar.Equals('-'))
					{
						connectStringParts.Add(currentString.TrimEnd('-'));
						currentString = string.Empty;
					}
					else
					{
						currentString += character.ToString();
					}
				}
				else
				{
					// We've hit a second '-' so we should begin parsing
					if (character == '-' && lastChar.Equals('-'))
					{
						// Text starts after the second dash, so "--lbId=x" yields "lbId=x".
						parsingString = true;
					}
				}

				// Save last character for string begin check
				lastChar = character;
			}

			// We had a valid parse, but it ended with no space
			if (parsingString && !string.IsNullOrEmpty(currentString))
			{
				connectStringParts.Add(currentString);
			}
			
			// Parse into a MultiplayerInvitePayload
			MultiplayerInvitePayload returnObj = new MultiplayerInvitePayload();
			if (connectStringParts.Count > 0)
			{
				foreach (var part in connectStringParts)
				{
					var kvp = GetKeyValuePair(part);
					if (kvp != null && kvp.Value.Item1 == LobbyIdPrefix)
					{
						// If several parts hold lbId, the last one wins.
						returnObj.LobbyId = kvp.Value.Item2.Trim();
					}
				}
			}

			// We didn't parse out any key/value pairs, just set the first param to lobby id
			else
			{
				// With no "--" in the input, the whole string is taken as the lobby id as is.
				returnObj.LobbyId = connectString;
			}

			return returnObj;
		}

		#nullable disable

		private static (string, string)? GetKeyValuePair(string kvp)
		{
			var split = kvp.Split('=');
			// Anything other than exactly one '=' is rejected, so values containing '=' are not
			// parsed.
			if (split.Length != 2)
			{
				return null;
			}

			return (split[0], split[1]);
		}

		#nullable enable
	}
}
