namespace ExceptionForwarding
{
    using fJ1mvXjfihjHekYLcWX;
    using iVfOpMjbR2TgBR90qB0;
    using N4DAINjTF02cFuAlv7q;

    /// <summary>
    /// Passes error records unchanged to the default error sink.
    /// </summary>
    internal sealed class ExceptionForwarder : ErrorSinkBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Forward(ErrorInfo e)
        {
            ((ErrorSinkBase)new DefaultErrorSink()).Forward(e);
        }
    }
}
