namespace HackCheck.Model
{
    /// <summary>
    /// Enum for the border radius
    /// </summary>
    public enum CornerRadiusPosition
    {
        /// <summary>
        /// Both is 0, so it is the default position.
        /// </summary>
        Both,
        Left,
        Right
    }
}
