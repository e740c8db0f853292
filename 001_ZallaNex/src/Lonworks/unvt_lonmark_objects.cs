namespace ZallaNex.Lonworks
{
    /// <summary>
    /// LonMark object ids of the node, equal to LON.LonMarkObj. Ids at or above
    /// LAST_LONMARK_OBJECT are invalid in an object request.
    /// </summary>
    public enum UNVT_lonmark_objects
    {
        NODE = 0,
        ACCESS_CONTROL = 1,
        DIGITAL_INPUT = 2,
        DIGITAL_OUTPUT = 3,
        LAST_LONMARK_OBJECT = 4
    }
}
