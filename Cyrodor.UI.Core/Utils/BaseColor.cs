namespace Cyrodor.UI.Core.Utils
{
	/// <summary>
	/// A platform-neutral colour; each channel goes from 0 to 255, and an alpha of 255 is opaque.
	/// </summary>
	public class BaseColor
	{
		public BaseColor(int r, int g, int b, int a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		#region Properties

		public int A { get; }

		public int B { get; }

		public int G { get; }

		public int R { get; }

		#endregion
	}
}
