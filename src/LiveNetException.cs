/*
 * An Exception subclass with no added members, offering the usual empty, message, inner-exception
 * and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace LiveNet
{
  [Serializable]
  public class LiveNetException : Exception
  {
    public LiveNetException()
    {
    }

    public LiveNetException(string message) : base(message)
    {
    }

    public LiveNetException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Used when a serialized instance is rebuilt; the base constructor restores the message and
    /// inner exception from the info.
    /// </summary>
    protected LiveNetException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
