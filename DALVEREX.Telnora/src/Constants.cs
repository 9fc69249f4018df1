namespace DALVEREX.Telnora
{
    /// <summary>
    /// Multiples of π.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// π.
        /// </summary>
        public const double PI = System.Math.PI;
        /// <summary>
        /// Half π.
        /// </summary>
        public const double H_PI = PI / 2.0;
        /// <summary>
        /// Three halves of π.
        /// </summary>
        public const double PIh3 = PI * 1.5;
        /// <summary>
        /// Two π.
        /// </summary>
        public const double PIx2 = PI * 2.0;
    }
}
