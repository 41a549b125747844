namespace ZenroVik
{
	/// <summary>
	/// The splash page.
	/// </summary>
	public interface ISplashPage
	{
	}
}
