/*
 * Base message types for the bus. Every message holds its sender through a weak reference, so a
 * retained message never keeps the sender alive. GenericTinyMessage adds a typed payload; the
 * cancellable variant also carries an action that a subscriber can call to cancel.
 */
using System;

namespace Mobile.Core.Bus
{
    public abstract class TinyMessageBase : ITinyMessage
    {
        /// <summary>
        /// Sender reads back null once the original sender has been garbage collected.
        /// </summary>
        private readonly WeakReference _Sender;

        public object Sender
        {
            get { return _Sender != null ? _Sender.Target : null; }
        }

        public TinyMessageBase(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            _Sender = new WeakReference(sender);
        }
    }

    public class GenericTinyMessage<TContent> : TinyMessageBase
    {
        public TContent Content { get; protected set; }

        public GenericTinyMessage(object sender, TContent content)
            : base(sender)
        {
            Content = content;
        }
    }

    public class CancellableGenericTinyMessage<TContent> : TinyMessageBase
    {
        public System.Action Cancel { get; protected set; }
        public TContent Content { get; protected set; }

        public CancellableGenericTinyMessage(object sender, TContent content, System.Action cancelAction)
 : base(sender)
        {
            // Only the cancel action is required; a null content is accepted.
            if (cancelAction == null)
                throw new ArgumentNullException("cancelAction");

            Content = content;
            Cancel = cancelAction;
        }
    }
}
