/*
 * Holds display text plus highlight strings, each paired by index with the action at the same
 * position.
 */
using System;

namespace Mobile.Core.Utilities
{
	public class LinkedText
	{
		public LinkedText (string text, string highlight, Action action) :
			this (text, new [] { highlight }, new [] { action })
		{
		}

		public LinkedText (string text, string[] highlights, Action[] actions)
		{
			highlights = highlights ?? Array.Empty<string> ();
			actions = actions ?? Array.Empty<Action> ();

			if (highlights.Length != actions.Length)
				throw new ArgumentException ("Unequal number of links and actions");

			// text is a composite format string filled with the highlights, e.g. "Read {0}" with
			// "terms" gives "Read terms".
			Text = string.Format (text, highlights);
			Highlights = highlights;
			Actions = actions;
		}

		public string Text { get; }

		public string[] Highlights { get; }

		public Action[] Actions { get; }

		public override string ToString () => Text;
	}
}
