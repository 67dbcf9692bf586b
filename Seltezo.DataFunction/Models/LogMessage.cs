namespace Seltezo.DataFunction.Models
{
    /// <summary>
    /// A message for the user: the status lines of the views show its Message in the colour of its
    /// type.
    /// </summary>
    public class LogMessage
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }

        public LogMessageType MessageType { get; set; }
    }
}
