/*
 * DataModel payload wrapping one free-text result message.
 */
namespace SydaTia.Models.Response
{
    public class ResultMessageModel : DataModel
    {
        #region Properties

        public string ResultMessage { get; set; }

        #endregion
    }
}
