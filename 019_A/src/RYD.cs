/*
 * Declares three named values, numbered 0, 1 and 2 by default.
 */
namespace A
{
  public enum RYD
  {
    I,
    Z,
    AB,
  }
}
