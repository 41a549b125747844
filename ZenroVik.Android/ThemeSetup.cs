namespace ZenroVik.Android
{
	public static class ThemeSetup
	{
		/// <summary>
		/// The activity theme: full screen, without a title bar. A constant, because the Activity
		/// attribute takes it.
		/// </summary>
		public const string DefaultTheme = "@android:style/Theme.NoTitleBar.Fullscreen";
	}
}
