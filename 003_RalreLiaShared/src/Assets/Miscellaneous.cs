/*
 * Two plain data holders, one for a newsletter sign-up with three subscription toggles and one for
 * a positive or negative feedback note. Each constructor stamps Date with the local clock.
 */
using System;

namespace RalreLia.Shared.Assets.Miscellaneous;

		public class NewsletterSignUp
		{
			public string FirstName { get; set; }
			public string LastName { get; set; }
			public string Company { get; set; }
			public string EmailAddress1 { get; set; }
			public string EmailAddress2 { get; set; }
			public bool SubTipsTricks { get; set; }
			public bool SubNewsletter { get; set; }
			public bool SubEvents { get; set; }
			public string CustomerId { get; set; }
			public DateTime Date { get; set; }

			public NewsletterSignUp()
			{
				// DateTime.Now is local time, not UTC, and the public setter lets callers replace
				// it after construction.
				Date = DateTime.Now;
			}
		}

		public class FeedbackSuggestion
		{
			public bool IsPositive { get; set; }
			public string Feedback { get; set; }
			public string EmailAddress { get; set; }
			public string CustomerId { get; set; }
			public DateTime Date { get; set; }

			public FeedbackSuggestion()
			{
				Date = DateTime.Now;
			}
		}
