namespace ZallaNex
{
    /// <summary>
    /// HTTP status of a response; HTTPServer.GetStatusCode gives the text for each value.
    /// </summary>
    public enum StatusCode
    {
        Continue,
        OK,
        BadRequest,
        AccessDenied,
        Forbiden,
        FileNotFound,
        InternalServerError
    }
}
