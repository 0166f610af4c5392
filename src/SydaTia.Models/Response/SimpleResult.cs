/*
 * Holds a status plus one message in three forms. TryGetLanguageSpecificMessage picks among them
 * by the application's Culture setting.
 */
namespace SydaTia.Models.Response
{
    public class SimpleResult
    {
        #region Properties

        public string Status { get; set; }

        public string Message { set; get; }

        public string MessageEN { get; set; }

        public string MessageCH { get; set; }
        #endregion

        #region Functions
        public string TryGetLanguageSpecificMessage()
        {
            // Exact, case-sensitive match: "zh-CN" takes the English branch. Both branches fall
            // back to Message, which may itself be null.
            if (Properties.Settings.Default.Culture == "zh-cn")
            {
                if (!string.IsNullOrEmpty(MessageCH))
                {
                    return MessageCH;
                }
                return Message;
            }
            else
            {
                if (!string.IsNullOrEmpty(MessageEN))
                {
                    return MessageEN;
                }
                return Message;
            }        
        }
        #endregion Functions
    }
}
