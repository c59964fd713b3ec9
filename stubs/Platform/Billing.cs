// Stands in for the phone SDK's payment and carrier-billing part. No payment is made here: every
// payment answers unpaid (Failed) unless a test has replaced PayAnswer. Nothing is sent anywhere.
using System;

namespace Platform
{
	public enum PayResult
	{
		Paid,
		Failed,
		Cancelled
	}

	public static class Billing
	{
		// The answer to a payment, by product id. A test may replace it (and put it back).
		public static Func<string, PayResult> PayAnswer = DefaultPayAnswer;

		public static PayResult DefaultPayAnswer(string productId)
		{
			return PayResult.Failed;
		}

		public static PayResult Pay(string productId, string accountId, string token)
		{
			PayResult result = PayAnswer(productId);
			Log.Line("pay " + productId + " " + result.ToString().ToLowerInvariant());
			return result;
		}

		// Which carriers may bill by SMS in this build.
		public static void SetSmsEnabled(bool cmcc, bool unicom, bool tele)
		{
			Log.Line("sms cmcc=" + cmcc + " unicom=" + unicom + " tele=" + tele);
		}

		// The carrier's game-base setting for sound: on.
		public static bool IsMusicEnabled()
		{
			return true;
		}
	}
}
