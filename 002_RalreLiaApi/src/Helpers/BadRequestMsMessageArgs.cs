/*
 * Event arguments carrying one MsMessage, set in the constructor and readable only through its
 * getter.
 */
using System;
using RalreLia.Shared.Project;

namespace RalreLia.Api.Helpers
{
    public class BadRequestMsMessageArgs : EventArgs
    {
        public MsMessage MsMessage { get; }

        public BadRequestMsMessageArgs(MsMessage msMessage)
        {
            MsMessage = msMessage;
        }
    }
}
