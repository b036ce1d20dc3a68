namespace Core.Shared
{
    /// <summary>
    /// Base of the types that stand for "nothing found" with one shared instance instead of null.
    /// </summary>
    public class Empty
    {
        #region Properties

        /// <summary>
        /// True only for the instance given by Empty&lt;T&gt;.Instance.
        /// </summary>
        public bool IsEmpty { get; internal set; }

        #endregion
    }

    /// <summary>
    /// The one empty instance of T.
    /// </summary>
    public static class Empty<T> where T : Empty, new()
    {
        #region Properties

        public static T Instance { get; } = new T { IsEmpty = true };

        #endregion
    }
}
