namespace Constants
{
  /// <summary>
  /// All tags refer to the tags we have set in the Unity editor.
  /// </summary>
  public static class Tag
  {
    /// <summary>
    /// The player tag.
    /// </summary>
    public const string Player = "Player";
    
    /// <summary>
    /// The ExtractedPaint tag.
    /// </summary>
    public const string ExtractedPaint = "ExtractedPaint";
    
    public const string Floor = "Floor";
    public const string Platform = "Platform";
    public const string Color = "Color";
    public const string Cube = "Cube";
    public const string Button = "Button";
    public const string Book = "Book";
  }
}
