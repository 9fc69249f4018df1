namespace DALVEREX.Telnora
{
    /// <summary>
    /// For objects that can report their 3D extents.
    /// </summary>
    public interface IExtents3d
    {
        Extents3d Extents { get; }
    }

    /// <summary>
    /// For objects with a 3D position.
    /// </summary>
    public interface IPosition3d
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    } 
}
