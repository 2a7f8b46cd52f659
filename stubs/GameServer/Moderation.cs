// Stand-in for the chat-moderation service that the game asks through /api/crisp/rmf/check_content: a small
// list of blocked words and patterns for phone numbers and street addresses. Each match is masked with '*' in
// the filtered text, and a message with any match is refused (Result 1); a clean one passes (Result 0).
using System.Text.RegularExpressions;

namespace GameServer
{
	public static class Moderation
	{
		static readonly Regex Blocked = new Regex(
			@"\b(?:stupid|idiot|dumb|loser|shut\s+up|hate\s+you)\b" +
			// A phone number: 7 or more digits, in groups split by spaces, dots or dashes.
			@"|(?<!\w)(?:\+?\d[\s.-]?){6,}\d\b" +
			// A street address: a house number and a street's name and kind.
			@"|\b\d+\s+(?:[A-Za-z]+\s+){1,3}(?:street|st|avenue|ave|road|rd|lane|ln|drive|dr|boulevard|blvd|way|court|ct|place|pl)\b",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>The text with each blocked part masked, and the Result code: 0 clean, 1 refused.</summary>
		public static (string Filtered, int Result) Check(string content)
		{
			int found = 0;
			string filtered = Blocked.Replace(content, m =>
			{
				found++;
				return Regex.Replace(m.Value, @"\S", "*");
			});
			return (filtered, found == 0 ? 0 : 1);
		}
	}
}
