namespace ZenroVik.Network
{
	/// <summary>
	/// Legal document kind; its number is the last part of the document's URL.
	/// </summary>
	public enum LegalDocType
	{
		TermsAndConditions,
		PrivacyPolicy,
		Copyright
	}
}
