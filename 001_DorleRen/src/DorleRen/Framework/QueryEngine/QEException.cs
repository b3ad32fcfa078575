namespace DorleRen.Framework.QueryEngine
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception raised by the <c>QueryEngine</c> library.
    /// </summary>
    public sealed class QEException : ApplicationException
    {
        /// <summary>
        /// Creates an empty <see cref="QEException"/> instance.
        /// </summary>
        public QEException() { }
        /// <summary>
        /// Creates an instance of <see cref="QEException"/> with the given error message.
        /// </summary>
        public QEException(string message) : base(message) { }
        /// <summary>
        /// Creates an instance of <see cref="QEException"/> with the given error message and the exception that caused it.
        /// </summary>
        public QEException(string message, Exception innerException) : base(message, innerException) { }
    	/// <summary>
        /// Initializes a new instance of the <see cref="QEException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is null.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="ApplicationException.HResult"/> is zero (0).</exception>
        protected QEException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
