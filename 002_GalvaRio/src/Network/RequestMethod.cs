/*
 * Provides HTTP method names as string constants, for request APIs that take the method as text.
 */
namespace GalvaRio.Network
{
    /// <summary>
    /// HTTP request methods available
    /// 可用的Network funtion
    /// </summary>
    public static class RequestMethod
    {
        public const string GET = "GET";

        public const string POST = "POST";

        public const string PUT = "PUT";

        public const string HEAD = "HEAD";
    }
}
