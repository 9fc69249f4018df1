namespace PSN
{
    /// <summary>
    /// What the tokenizer read.
    /// </summary>
    public enum TokenizerResult
    {
        EOF,
        NAME,
        NUMBER,
        STRING,
        PROCEDURE,
        PROCEDURE_END,
        IMMEDIATE
    }
}
