/*
 * Logging contract with six levels: Info, Fatal, Error, Warning, Debug and Trace. Each level has
 * one overload that takes a message with params arguments and one that takes a single object.
 */
namespace MELROREN
{
    public interface ILogger
    {
        void Info(string message, params object[] theObjects);
        void Info(object message);
        void Fatal(string message, params object[] theObjects);
        void Fatal(object message);
        void Error(string message, params object[] theObjects);
        void Error(object message);
        void Warning(string message, params object[] theObjects);
        void Warning(object message);
        void Debug(string message, params object[] theObjects);
        void Debug(object message);
        void Trace(string message, params object[] theObjects);
        void Trace(object message);

    }
}
