namespace RendalioRes
{
    /// <summary>
    /// Plain singleton: one instance of T, made on first use.
    /// </summary>
    public class RSSingleton<T> where T : class, new()
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
    }
}
