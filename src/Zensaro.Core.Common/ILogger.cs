/*
 * Defines the logging contract: a message with an error or warning category and a severity.
 */
namespace Zensaro.Core.Common
{
    public enum Category
    {
        ERROR,
        WARN
    }

    public enum Severity
    {
        Info,
        Warning,
        High
    }

    public interface ILogger
    {
        void Write(string message, Category category, Severity severity);
    }
}
