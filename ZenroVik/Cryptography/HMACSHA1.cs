namespace ZenroVik.Cryptography
{
	/// <summary>
	/// HMAC-SHA1 used to sign the server URLs; the framework's implementation under the app's name.
	/// </summary>
	public class HMACSHA1 : System.Security.Cryptography.HMACSHA1
	{
		public HMACSHA1(byte[] key) : base(key)
		{
		}
	}
}
