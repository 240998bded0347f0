/*
 * An exception type for failed requests that adds no members, passing each constructor's arguments
 * unchanged to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace LiveNet
{
    [Serializable]
    public class LiveNetRequestException : Exception
    {
        public LiveNetRequestException()
        {
        }

        public LiveNetRequestException(String message)
            : base(message)
        {
        }

        public LiveNetRequestException(String message, Exception innerException) :
            base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, as runtime serialization of a Serializable
        /// exception requires.
        /// </summary>
        protected LiveNetRequestException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}
