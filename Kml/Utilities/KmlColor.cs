/*
 * An RGB colour with value equality, so two instances with equal channels match in dictionaries
 * and comparisons.
 */
namespace Kml.Utilities
{
    public class KmlColor
    {
        public int Blue { get; set; }
        public int Green { get; set; }
        public int Red { get; set; }

        public KmlColor()
        {
        }

        public KmlColor(int r, int g, int b)
        {
            Red = r;
            Green = g;
            Blue = b;
        }

        /// <summary>
        /// Each channel must be an integer string; int.Parse throws on empty or non-numeric text.
        /// </summary>
        public KmlColor(string r, string g, string b)
        {
            Red = int.Parse(r);
            Green = int.Parse(g);
            Blue = int.Parse(b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so an instance of a subclass never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((KmlColor) obj);
        }
        public override int GetHashCode()
        {
            // Mixes the channels with the multiplier 397 and lets overflow wrap; for Red 1, Green
            // 2, Blue 3: 397 ^ 2 = 399, 399 * 397 = 158403, 158403 ^ 3 = 158400.
            unchecked
            {
                var hashCode = Red;
                hashCode = (hashCode*397) ^ Green;
                hashCode = (hashCode*397) ^ Blue;
                return hashCode;
            }
        }

        protected bool Equals(KmlColor other)
        {
            return Red == other.Red && Green == other.Green && Blue == other.Blue;
        }
    }
}
