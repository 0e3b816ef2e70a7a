// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): request methods, response codes and content formats.
namespace CoAP
{
    /// <summary>
    /// Request method codes (RFC 7252 code class 0).
    /// </summary>
    public enum Method
    {
        GET = 1,
        PUT = 3
    }

    /// <summary>
    /// Response codes, valued class * 32 + detail as they travel in the header code byte.
    /// </summary>
    public enum StatusCode
    {
        Changed = 68,
        Content = 69,
        BadRequest = 128,
        NotFound = 132,
        MethodNotAllowed = 133,
        InternalServerError = 160
    }

    /// <summary>
    /// Content-Format numbers (RFC 7252 / RFC 7049 registry).
    /// </summary>
    public static class MediaType
    {
        public const int TextPlain = 0;
        public const int ApplicationLinkFormat = 40;
        public const int ApplicationCbor = 60;
    }
}
