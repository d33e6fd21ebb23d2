using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa.Logging
{
    /// <summary>
    /// Logger which writes through UnityEngine.Debug with its tag in front of each message.
    /// </summary>
    public class TaggedLogger
    {
        #region Privates

        private static readonly Dictionary<string, TaggedLogger> m_Loggers = new Dictionary<string, TaggedLogger>();

        private readonly string m_Tag;

        #endregion

        private TaggedLogger(string aTag)
        {
            m_Tag = aTag;
        }

        /// <summary>
        /// Returns the logger of this tag, created on first use.
        /// </summary>
        public static TaggedLogger Get(string aTag)
        {
            TaggedLogger logger;
            if (!m_Loggers.TryGetValue(aTag, out logger))
            {
                logger = new TaggedLogger(aTag);
                m_Loggers[aTag] = logger;
            }
            return logger;
        }

        public void Log(string aMessage, Object aContext)
        {
            Debug.Log(string.Format("[{0}] {1}", m_Tag, aMessage), aContext);
        }

        public void LogError(string aMessage)
        {
            Debug.LogError(string.Format("[{0}] {1}", m_Tag, aMessage));
        }
    }
}
