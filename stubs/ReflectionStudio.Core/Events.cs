// Stand-in for the host program's ReflectionStudio.Core assembly: its messages and error tracing.
using System;

namespace ReflectionStudio.Core.Events
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event EventHandler<MessageEventArgs> OnMessage;

        internal void Raise(string message)
        {
            OnMessage?.Invoke(this, new MessageEventArgs(message));
        }
    }

    public static class Tracer
    {
        /// <summary>
        /// Sends the error to every log that listens to EventDispatcher.Instance.OnMessage.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            EventDispatcher.Instance.Raise(exception.Message + Environment.NewLine + message);
        }
    }
}
