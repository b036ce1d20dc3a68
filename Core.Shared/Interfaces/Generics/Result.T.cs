namespace Core.Shared.Interfaces.Generics
{
    /// <summary>
    /// Outcome of an operation that gives a value.
    /// </summary>
    public class Result<T>
    {
        #region Properties

        public bool Succeeded { get; }

        public T Value { get; }

        public string Message { get; }

        #endregion

        #region Constructors

        public Result(bool succeeded, T value, string message)
        {
            Succeeded = succeeded;
            Value = value;
            Message = message;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// A Result without value, typically Result.Failed(message), carries over with the default
        /// value.
        /// </summary>
        public static implicit operator Result<T>(Result result)
        {
            return new Result<T>(result.Succeeded, default, result.Message);
        }

        #endregion
    }
}
