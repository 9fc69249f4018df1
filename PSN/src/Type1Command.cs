namespace PSN
{
    /// <summary>
    /// Type 1 charstring commands, by their byte code in the Type 1 font format.
    /// </summary>
    public enum Type1Command
    {
        HSTEM = 1,
        VSTEM = 3,
        VMOVETO = 4,
        RLINETO = 5,
        HLINETO = 6,
        VLINETO = 7,
        RCURVETO = 8,
        CLOSEPATH = 9,
        CALLSUBR = 10,
        RETURN = 11,
        ESCAPE = 12,
        HSBW = 13,
        ENDCHAR = 14,
        RMOVETO = 21,
        HMOVETO = 22,
        VHCURVETO = 30,
        HVCURVETO = 31
    }
}
