/*
 * Two logging contracts: ILogger takes one text with the object that sent it, and IMateLogger
 * takes messages by severity, each with or without an exception.
 */
using System;

namespace LorbeDex
{
    public interface ILogger
    {
        void PrintString(object sender, string message);
    }

    public interface IMateLogger
    {
        void Info(string message);
        void Info(string message, Exception exception);
        void Debug(string message);
        void Debug(string message, Exception exception);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
    }
}
