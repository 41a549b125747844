namespace ZenroVik
{
	/// <summary>
	/// Where the main menu is scrolled. Saved as an int, so CategoryList must stay 0.
	/// </summary>
	public enum MenuState
	{
		/// <summary>
		/// The category carousel, at the top of the menu.
		/// </summary>
		CategoryList = 0,

		/// <summary>
		/// The songs of the chosen category, with the menu scrolled to the bottom.
		/// </summary>
		SongList
	}
}
