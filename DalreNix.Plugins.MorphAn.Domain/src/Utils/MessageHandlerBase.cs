/*
 * Gives derived classes a way to report info, warning and error messages through callbacks that
 * callers assign. Each protected Handle method passes the message on only when the matching
 * callback is set, so a null callback silently drops that level of message. Any exception thrown
 * by a callback is caught and discarded, so reporting a message never interrupts the work that
 * produced it.
 */
using System;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    public abstract class MessageHandlerBase
    {
        public Action<string> InfoMessageHandler { get; set; }
        public Action<string> WarningMessageHandler { get; set; }
        public Action<string> ErrorMessageHandler { get; set; }

        /// <summary>
        /// Helper method for handling info messages
        /// </summary>
        protected void HandleInfoMessage(string message)
        {
            try
            {
                if (InfoMessageHandler != null)
                {
                    InfoMessageHandler(message);
                }
            }
            catch (Exception)
            {
                //SWALLOWED EXCEPTION
            }
        }

        /// <summary>
        /// Helper method for handling warning messages
        /// </summary>
        protected void HandleWarningMessage(string message)
        {
            try
            {
                if (WarningMessageHandler != null)
                {
                    WarningMessageHandler(message);
                }
            }
            catch (Exception)
            {
                //SWALLOWED EXCEPTION
            }
        }

        /// <summary>
        /// Helper method for handling error messages
        /// </summary>
        protected void HandleErrorMessage(string message)
        {
            try
            {
                if (ErrorMessageHandler != null)
                {
                    ErrorMessageHandler(message);
                }
            }
            catch (Exception)
            {
                //SWALLOWED EXCEPTION
            }
        }
    }
}
