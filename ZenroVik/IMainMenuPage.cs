namespace ZenroVik
{
	/// <summary>
	/// The main menu page.
	/// </summary>
	public interface IMainMenuPage
	{
		/// <summary>
		/// Setting it scrolls the menu to that state.
		/// </summary>
		MenuState State { get; set; }
	}
}
