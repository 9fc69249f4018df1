namespace PSN
{
    /// <summary>
    /// The PostScript error names. Stop prints the name as it stands here, so the names are
    /// written in PostScript's own spelling. "stopped" is raised by the stop operator.
    /// </summary>
    public enum PostScriptError
    {
        configurationerror,
        dictfull,
        dictstackoverflow,
        dictstackunderflow,
        execstackoverflow,
        handleerror,
        interrupt,
        invalidaccess,
        invalidexit,
        invalidfileaccess,
        invalidfont,
        invalidrestore,
        ioerror,
        limitcheck,
        nocurrentpoint,
        rangecheck,
        stackoverflow,
        stackunderflow,
        syntaxerror,
        timeout,
        typecheck,
        undefined,
        undefinedfilename,
        undefinedresource,
        undefinedresult,
        unmatchedmark,
        unregistered,
        VMerror,
        stopped
    }
}
