/*
 * Holds a header and value of a selected cell, keeps the first line of the value trimmed and
 * builds a compact expression from them.
 */
using System.Linq;
using Core.Shared.Utilities;

namespace Core.Shared.Presentation.Models
{
    public class SelectedCellModel : Empty
    {
        #region Public properties
        public string Header { get; }
        public string Value { get; }
        public string SingleLineValue { get; }
        #endregion

        #region Construction
        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public SelectedCellModel()
        {
        }
        public SelectedCellModel(string header, string value)
        {
            Header = header;
            Value = value;

            // Example: "  abc \r\nxyz" splits into "  abc " and "xyz", so SingleLineValue is
            // "abc"; a null value throws here.
            var splitted = value.Split(new[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
            SingleLineValue = splitted.First().Trim();
        }
        #endregion

        #region Public methods

        public string ToExpression() => "["+Header.Left(2)+"]" +SingleLineValue.Encapsulate('"');
        #endregion

        #region Object overrides
        public override string ToString() => Header + ": '" + Value + "'";

        #endregion
    }
}
