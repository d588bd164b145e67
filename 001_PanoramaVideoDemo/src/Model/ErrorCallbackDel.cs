/*
 * Error report passed up from loading and downloading: a code (100-299 are network and server
 * errors), a localized text for the user, a technical text and, where known, a stack trace.
 */
namespace PanoramaVideoDemo
{
    public delegate void ErrorCallbackDel(int errorCode, string userMsg, string techMsg, string stackTrace = null);
}
