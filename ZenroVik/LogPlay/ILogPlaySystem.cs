using ZenroVik.Network.DataSources;

namespace ZenroVik.LogPlay
{
    /// <summary>
    /// Tracks the songs played.
    /// </summary>
    public interface ILogPlaySystem
    {
        /// <summary>
        /// App type written with each play that starts from now on
        /// </summary>
        AppType AppType { get; set; }

        void Init();

        /// <summary>
        /// Starts tracking a song; maxDuration caps the duration reported, in seconds.
        /// </summary>
        void StartLog(string songId, MixType mix, int maxDuration);

        /// <summary>
        /// Stops tracking the current song and reports it.
        /// </summary>
        void StopLog();
    }
}
