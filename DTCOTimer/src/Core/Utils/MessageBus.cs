using System;
using Xamarin.Forms;

namespace DTCOTimer.Core.Utils
{
    /// <summary>
    /// Every message goes out with the single private instance as sender. Subscribers therefore
    /// subscribe with MessageBus as the sender type.
    /// </summary>
    public class MessageBus
    {
        //The single instance of the event bus
        private static MessageBus Instance => LazyInstance.Value;

        //The constructor is private to protect against other instantiation
        private MessageBus()
        {
        }

        //Lazy load module instance (thread safety)
        private static readonly Lazy<MessageBus> LazyInstance = new Lazy<MessageBus>(() => new MessageBus());

        /// <summary>
        /// Send message to all subscribers
        /// </summary>
        /// <param name="message"></param>
        public static void SendMessage(string message)
        {
            // This delivers only to subscribers registered without an argument type.
            MessagingCenter.Send(Instance, message);
        }

        /// <summary>
        /// Send message to all subscribers but also sends arguments
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        /// <typeparam name="TArgs"></typeparam>
        public static void SendMessage<TArgs>(string message, TArgs args)
        {
            // Subscribers must use the same TArgs type. A different argument type is a separate
            // channel even when the message string is the same.
            MessagingCenter.Send(Instance, message, args);
        }
    }
}
