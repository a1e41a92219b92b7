namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    /// <summary>
    /// Message emitted after application resume
    /// </summary>
    public class AppResumeMessage
    {
        /// <summary>
        /// Carries no data; receiving this message type is the signal.
        /// </summary>
        public AppResumeMessage()
        {
        }
    }
}
