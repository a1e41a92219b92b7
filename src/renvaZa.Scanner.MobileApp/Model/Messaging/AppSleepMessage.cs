namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    /// <summary>
    /// Message emitted whenever the app is sent to background
    /// </summary>
    public class AppSleepMessage
    {
        /// <summary>
        /// Carries no data; receiving this message type is the signal.
        /// </summary>
        public AppSleepMessage()
        {
        }
    }
}
