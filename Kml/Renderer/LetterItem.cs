using Kml.Utilities;

namespace Kml.Renderer
{
    ///<summary>
    /// Contains information to display a letter of a song at a given moment.
    ///</summary>
    public class LetterItem : IDirtyable
    {
        ///<summary>
        /// Flag indicating if any child of this class was updated
        ///</summary>
        public bool IsDirty
        {
            // Only the tint changes during playback; Letter and TimeStamp are fixed at
            // construction.
            get { return Tint.IsDirty; }
        }

        ///<summary>
        /// The unicode-based text character.
        ///</summary>
        public char Letter { get; private set; }

        ///<summary>
        /// The time at which the letter should start to be displayed.
        ///</summary>
        public int TimeStamp { get; private set; }

        ///<summary>
        /// The tint of the letter to create a fade-in animation.
        ///</summary>
        public DirtyProperty<float> Tint { get; private set; }

        ///<summary>
        /// Constructor taking values as arguments.
        ///</summary>
        public LetterItem(char letter, int timeStamp)
        {
            Letter = letter;
            TimeStamp = timeStamp;
            Tint = new DirtyProperty<float>(0.0f);
        }

        ///<summary>
        /// Make this instance clean. Useful to initialize or discard all the modifications since the last
        /// reset.
        ///</summary>
        public void Reset()
        {
            Tint.Reset();
        }

        public override string ToString()
        {
            return "{Letter: " + Letter.ToString() + ", TimeStamp: " + TimeStamp + "}";
        }
    }
}
