/*
 * Defines an internal contract for acting on one Message, returning nothing.
 */
namespace App.Processing
{
    internal interface IProcessor
    {
        void Process(Message message);
    }
}
