namespace ZenroVik.Unlock
{
	/// <summary>
	/// Why a promo code was not accepted.
	/// </summary>
	public enum ValidationError
	{
		/// <summary>
		/// An answer the app does not know, or no answer it can read.
		/// </summary>
		UnknownExeption,
		InvalidPromoCodeOrSku,
		PromoCodeExpired,
		PromoCodeMaxUse,
		/// <summary>
		/// No answer: the server time or the request itself failed.
		/// </summary>
		UnableToConctactServer
	}
}
