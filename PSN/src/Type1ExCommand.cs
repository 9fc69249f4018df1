namespace PSN
{
    /// <summary>
    /// Type 1 charstring commands that follow the escape byte 12, by their second byte.
    /// </summary>
    public enum Type1ExCommand
    {
        DOTSECTION = 0,
        VSTEM3 = 1,
        HSTEM3 = 2,
        SEAC = 6,
        SBW = 7,
        DIV = 12,
        CALLOTHERSUBR = 16,
        POP = 17,
        SETCURRENTPOINT = 33
    }
}
