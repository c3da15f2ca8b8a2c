/*
 * Writes a message at Debug level to the given NLog logger.
 */
namespace SolriVex.LogProvider;

public static class LMLogger
{
    public static void WriteDebugLog(string message, NLog.Logger logger)
    {
        logger.Debug(message);
    }
}
