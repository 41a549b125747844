using ZenroVik.Network.DataSources;

namespace ZenroVik.LogPlay
{
    /// <summary>
    /// Where the plays tracked by LogPlaySystem go.
    /// </summary>
    public interface ILogStrategy
    {
        /// <summary>
        /// Device the plays are reported for
        /// </summary>
        string DeviceId { get; set; }

        /// <summary>
        /// Platform code, e.g. "android"
        /// </summary>
        string Platform { get; set; }

        void Init();

        /// <summary>
        /// A song starts; its duration is not known yet.
        /// </summary>
        void OnLogStart(LogPlayItemDs item);

        /// <summary>
        /// A song stopped after at least one second; the item holds the duration played.
        /// </summary>
        void OnLogStop(LogPlayItemDs item);
    }
}
