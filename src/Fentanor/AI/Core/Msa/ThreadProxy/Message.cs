/*
 * Carries one request or answer between the host and the worker: a message type, a target id and
 * an optional feedback id. Message<T> adds a typed payload. Reset and the Set overloads let one
 * instance be reused as a pool item instead of allocating a new message.
 */
using System;
using Fentanor.Collections;
using Anomaly;

namespace Fentanor.AI.Core.Msa.ThreadProxy
{
    public class Message : IMessage, IPoolItem
    {
        public Enum.MessageType type
        {
            get
            {
                return _messageType;
            }
        }
        public uint targetId
        {
            get
            {
                return _targetId;
            }
        }
        public uint feedbackId
        {
            get
            {
                return _feedbackId;
            }
        }
        private Enum.MessageType _messageType = Enum.MessageType.NONE;
        private uint _targetId = 0;
        private uint _feedbackId = 0;

        //---- Ctor ----

        public Message(Message message)
        {
            // Keeps the type and target but sets feedbackId to 0, so a copy never carries the
            // source's feedback id.
            _messageType = message.type;
            _feedbackId = 0;
            _targetId = message.targetId;
        }

        /// <summary>
        /// feedbackId keeps its initial value of 0.
        /// </summary>
        public Message(Enum.MessageType type, uint targetId)
        {
            _targetId = targetId;
            _messageType = type;
        }

        public Message(Enum.MessageType type, uint targetId, uint feedbackId)
        {
            _targetId = targetId;
            _messageType = type;
            _feedbackId = feedbackId;
        }

        public Message() { }

        //---- IPoolItem Interface impl ----

        public void Reset()
        {
            // Returns the instance to NONE with both ids at 0.
            _targetId = 0;
            _messageType = Enum.MessageType.NONE;
            _feedbackId = 0;
        }

        /// <summary>
        /// Leaves feedbackId as it was. After Set(t, 1, 7) and then Set(t, 2), feedbackId is still
        /// 7 unless Reset ran in between.
        /// </summary>
        public void Set(Enum.MessageType type, uint targetId)
        {
            _targetId = targetId;
            _messageType = type;
        }

        public void Set(Enum.MessageType type, uint targetId, uint feedbackId)
        {
            _targetId = targetId;
            _messageType = type;
            _feedbackId = feedbackId;
        }
    }

    public class Message<T> : Message
    {
        public T content
        {
            get
            {
                return _content;
            }
        }
        private T _content = default(T);

        //---- Ctor ----
        public Message(Message<T> message) : base(message)
        {
            // The payload is copied by assignment, so a reference-type payload is shared with the
            // source. feedbackId is 0 through the base copy constructor.
            _content = message._content;
        }

        public Message(Enum.MessageType type, uint targetId, T content)
            : base(type, targetId)
        {
            _content = content;
        }
    }
}
