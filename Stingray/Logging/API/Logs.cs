using System;
using System.Collections.Generic;

namespace Stingray.Logging.API
{
    /// <summary>
    /// Log messages by channel. Each channel writes the messages at or above its own level (Info
    /// unless SetLevel says otherwise) to one writer, the console unless SetWriter replaces it.
    /// </summary>
    public static class Logs
    {
        #region Constants

        private const Level DEFAULT_LEVEL = Level.Info;

        #endregion

        #region Methods

        public static void Critical(string message, string channel)
        {
            Write(Level.Critical, message, channel);
        }

        public static void Debug(string message, string channel)
        {
            Write(Level.Debug, message, channel);
        }

        /// <summary>
        /// The message is built only when the channel writes Debug messages.
        /// </summary>
        public static void Debug(Func<string> message, string channel)
        {
            Write(Level.Debug, message, channel);
        }

        public static void Error(string message, string channel)
        {
            Write(Level.Error, message, channel);
        }

        public static void Info(string message, string channel)
        {
            Write(Level.Info, message, channel);
        }

        /// <summary>
        /// Sets the lowest level that the channel writes.
        /// </summary>
        public static void SetLevel(Level level, string channel)
        {
            lock (levels)
            {
                levels[channel] = level;
            }
        }

        /// <summary>
        /// Replaces the writer that receives every written line.
        /// </summary>
        public static void SetWriter(Action<string> logWriter)
        {
            writer = logWriter;
        }

        public static void Warning(string message, string channel)
        {
            Write(Level.Warning, message, channel);
        }

        /// <summary>
        /// The message is built only when the channel writes Warning messages.
        /// </summary>
        public static void Warning(Func<string> message, string channel)
        {
            Write(Level.Warning, message, channel);
        }

        private static bool IsEnabled(Level level, string channel)
        {
            Level channelLevel;
            lock (levels)
            {
                if (!levels.TryGetValue(channel, out channelLevel))
                {
                    channelLevel = DEFAULT_LEVEL;
                }
            }

            return level >= channelLevel;
        }

        private static void Write(Level level, string message, string channel)
        {
            if (IsEnabled(level, channel))
            {
                writer(level + " [" + channel + "] " + message);
            }
        }

        private static void Write(Level level, Func<string> message, string channel)
        {
            if (IsEnabled(level, channel))
            {
                writer(level + " [" + channel + "] " + message());
            }
        }

        #endregion

        private static readonly Dictionary<string, Level> levels = new Dictionary<string, Level>();
        private static volatile Action<string> writer = Console.WriteLine;
    }
}
