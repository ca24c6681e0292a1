/*
 * Logs a caught exception under Log\Errors beside the program and, when asked, shows the user
 * its message or a message of the caller's own.
 */
using System;
using System.IO;
using System.Windows;
using PrileTro;

namespace BelroroUtils
{
    public static class ErrorHandler
    {
        public static void ErrorHandle(Exception ex, bool show = true)
        {
            Log(ex);
            if (show)
                Show(ex.Message);
        }

        public static void ErrorHandleCustomMessage(Exception ex, string message)
        {
            Log(ex);
            Show(message);
        }

        private static void Log(Exception ex)
        {
            cls_WriteToFile.WriteToFileError(ex.ToString(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Errors"));
        }

        private static void Show(string message)
        {
            MessageBox.Show(message, "خطا", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
        }
    }
}
