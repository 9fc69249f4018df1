namespace PSN
{
    /// <summary>
    /// Access attribute of an object. The order matters: TAny.IsReadable allows everything up to
    /// ReadOnly and IsWriteable only Unlimited, and a new object starts at 0, i.e. Unlimited.
    /// </summary>
    public enum AccessType
    {
        Unlimited = 0,
        ReadOnly,
        ExecuteOnly,
        NoAccess
    }
}
