// Stand-in for the product's logging (Enterprise.Common.Logging and .Reactive): a logger
// writing a line an entry to a TextWriter, and a publisher handing events to subscribers.
using System;
using System.IO;

namespace Enterprise.Common.Logging
{
    public interface IComponentLogger<T>
    {
        void Write(string message, T eventType);
    }

    public sealed class TextWriterComponentLogger<T> : IComponentLogger<T>
    {
        private readonly TextWriter _writer;

        public TextWriterComponentLogger(TextWriter writer)
        {
            _writer = writer;
        }

        public void Write(string message, T eventType)
        {
            _writer.WriteLine("[{0}] {1}", eventType, message);
        }
    }
}

namespace Enterprise.Common.Logging.Reactive
{
    public interface IReactiveEventPublisher<T>
    {
        void Publish(T eventType, object payload);
    }

    public sealed class ReactiveEventPublisher<T> : IReactiveEventPublisher<T>
    {
        public event Action<T, object> Published = (_, __) => {};

        public void Publish(T eventType, object payload)
        {
            Published(eventType, payload);
        }
    }
}
