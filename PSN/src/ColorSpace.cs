namespace PSN
{
    /// <summary>
    /// The colour space of the current colour. CMYK colours are kept as their RGB equivalent.
    /// </summary>
    public enum ColorSpace
    {
        DeviceGray,
        DeviceRGB,
        DeviceCMYK
    }
}
