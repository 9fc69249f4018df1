namespace PSN
{
    /// <summary>
    /// A character source the tokenizer reads from. Both methods return -1 at the end.
    /// </summary>
    public interface ITokenizable
    {
        int ReadChar();
        int PeekChar();
    }
}
