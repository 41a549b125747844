namespace ZenroVik.Android
{
	/// <summary>
	/// A song category as the main menu shows it: its key, the drawable of its card and its
	/// weight, which orders the cards.
	/// </summary>
	public class UICategory
	{
		public string Key { get; set; }

		public int ResourceId { get; set; }

		public int Weight { get; set; }
	}
}
