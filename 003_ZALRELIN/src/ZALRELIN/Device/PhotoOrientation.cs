namespace ZALRELIN.Device
{
    public enum PhotoOrientation
    {
        /// <summary>
        /// Values are steps of 90 from 0 to 270; any other int cast here has no name.
        /// </summary>
        Down = 180,
        Left = 90,
        Right = 270,
        Up = 0,
        // Names other versions' files give the members above.
        Rotate0 = Up, ORIENT_0 = Up, Normal = Up, Landscape = Up,
        ORIENT_90 = Left,
        // Members only other versions' files name.
        Unknown = -1,
    }
}
