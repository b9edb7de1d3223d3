/*
 * Collision axis; Squirrel treats any non-Vertical value as horizontal.
 */
namespace GameJam {
  public enum CollisionType {
    Vertical,
    Horizontal,
  }
}
