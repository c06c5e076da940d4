/*
 * Logging contract with info and debug levels, each optionally taking an exception.
 */
using System;
namespace com.brireto.api.log
{
    public interface ILogger
    {
        void info(String msg);
        void debug(String msg);
        void info(String msg, Exception ex);
        void debug(String msg, Exception ex);
    }
}
