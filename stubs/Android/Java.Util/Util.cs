// Stand-in for the Android platform (not Mono.Android): Java.Util locale and UUID.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language)
        {
            Language = language;
        }

        public string Language { get; }

        public override string ToString()
        {
            return Language;
        }
    }

    public sealed class UUID : Java.Lang.Object
    {
        private readonly byte[] bytes;

        private UUID(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// A name-based (version 3) UUID: the MD5 of the bytes with the version and variant bits
        /// set, as java.util.UUID does.
        /// </summary>
        public static UUID NameUUIDFromBytes(byte[] name)
        {
            byte[] hash = MD5.HashData(name);
            hash[6] &= 0x0f;
            hash[6] |= 0x30;
            hash[8] &= 0x3f;
            hash[8] |= 0x80;
            return new UUID(hash);
        }

        public override string ToString()
        {
            var hex = Convert.ToHexString(bytes).ToLowerInvariant();
            return new StringBuilder()
                .Append(hex, 0, 8).Append('-')
                .Append(hex, 8, 4).Append('-')
                .Append(hex, 12, 4).Append('-')
                .Append(hex, 16, 4).Append('-')
                .Append(hex, 20, 12).ToString();
        }
    }
}
