// Stand-in for UniWebView's UniWebViewMessage: a "scheme://path?key=value&..." URL that a page sent to
// the game, split into its path and its arguments (the query pairs, unescaped).
using System;
using System.Collections.Generic;

public class UniWebViewMessage
{
	public string path;
	public Dictionary<string, string> args = new Dictionary<string, string>();

	public UniWebViewMessage(string rawMessage)
	{
		string rest = rawMessage ?? string.Empty;
		int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
		if (schemeEnd >= 0)
		{
			rest = rest.Substring(schemeEnd + 3);
		}

		int queryStart = rest.IndexOf('?');
		path = Unescape(queryStart >= 0 ? rest.Substring(0, queryStart) : rest);
		if (queryStart < 0)
		{
			return;
		}

		foreach (string pair in rest.Substring(queryStart + 1).Split('&'))
		{
			if (pair.Length == 0)
			{
				continue;
			}
			int eq = pair.IndexOf('=');
			string key = eq >= 0 ? pair.Substring(0, eq) : pair;
			string value = eq >= 0 ? pair.Substring(eq + 1) : string.Empty;
			// A key given twice keeps its last value.
			args[Unescape(key)] = Unescape(value);
		}
	}

	private static string Unescape(string text)
	{
		return Uri.UnescapeDataString(text.Replace('+', ' '));
	}
}
