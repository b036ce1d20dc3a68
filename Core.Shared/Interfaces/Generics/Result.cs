/*
 * Outcome without a value, built only through its static methods; OK<T> builds a valued Result<T>,
 * and any Result converts implicitly to Result<T> with the default value.
 */
namespace Core.Shared.Interfaces.Generics
{
    /// <summary>
    /// Outcome of an operation: succeeded, or failed with a message.
    /// </summary>
    public class Result
    {
        #region Properties

        public bool Succeeded { get; }

        public string Message { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so OK and Failed are the only ways to build one.
        /// </summary>
        private Result(bool succeeded, string message)
        {
            Succeeded = succeeded;
            Message = message;
        }

        #endregion

        #region Interface

        public static Result OK()
        {
            // A success carries an empty message rather than null.
            return new Result(true, string.Empty);
        }

        public static Result<T> OK<T>(T value)
        {
            return new Result<T>(true, value, string.Empty);
        }

        public static Result Failed(string message)
        {
            return new Result(false, message);
        }

        #endregion
    }
}
