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
        Up = 0
    }
}
