/*
 * Static delegate that buttons subscribe to, receiving a player's ColorChangeHandler.
 */
using System;

public static class Actions
{
  public static Action< Player.ColorChangeHandler > OnExtractedColor;
}
