/*
 * Event data for one app notification: the source package name, title, text, ticker text, summary
 * text, MultiText and a timestamp. Every property has a private setter and is assigned only in the
 * constructor, so an instance does not change after it is created.
 */
using System;

namespace A
{
	public class AppMessageNotifyEventArgs : EventArgs
	{
		private string tickerText;

		private string title;

		private string text;

		private string packageName;

		private DateTime time;

		private string summaryText;

		private string multiText;

		public string TickerText
		{
			get
			{
				return tickerText;
			}
			private set
			{
				tickerText = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			private set
			{
				title = value;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			private set
			{
				text = value;
			}
		}

		public string PackageName
		{
			get
			{
				return packageName;
			}
			private set
			{
				packageName = value;
			}
		}

		public DateTime Time
		{
			get
			{
				return time;
			}
			private set
			{
				time = value;
			}
		}

		public string SummaryText
		{
			get
			{
				return summaryText;
			}
			private set
			{
				summaryText = value;
			}
		}

		public string MultiText
		{
			get
			{
				return multiText;
			}
			private set
			{
				multiText = value;
			}
		}

		/// <summary>
		/// The parameter order differs from the property order, with packageName first and time
		/// last. No argument is checked, so a null string reaches its property unchanged.
		/// </summary>
		public AppMessageNotifyEventArgs(string packageName, string title, string text, string tickerText, string summaryText, string multiText, DateTime time)
		{
			PackageName = packageName;
			Title = title;
			Text = text;
			TickerText = tickerText;
			SummaryText = summaryText;
			MultiText = multiText;
			Time = time;
		}
	}
}
