namespace PSN
{
    /// <summary>
    /// The callback of a built-in operator.
    /// </summary>
    public delegate void OperandDelegate(ExecutionContext ps);
}
